/*
 * Builds and maintains a list of volume profiles over chart data, starting a new profile each time
 * the configured creation mode says a period, session, bar or size threshold has been crossed.
 * Historical items go through ProcessDataItem: a handler chosen by SetDataItemHandler decides
 * whether to start a profile, and then the item is appended to the newest one. Live events go
 * through ProcessDataEvent, which makes the same decision with a switch and returns the profiles
 * that should take the event. Settings are read from the indicator in ReadSettings and read again
 * on every property change. StackedProfileModel runs the same logic on shared external data,
 * keeping only a fixed number of recent profiles or merging the last N into one joined profile.
 */
using NinjaTrader.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace TelreVan
{
    public class ChartProfilesModel : Model
    {
        /// <summary>
        /// Passed to AddItem as its createView flag. Live events and ViewModel.AddViewModelItem
        /// pass it as is, while historical items pass its negation, so only the first two get a
        /// view item.
        /// </summary>
        public static bool CREATE_VIEW = true;
        public static readonly bool STACKED = true;

        /// <summary>
        /// Indexes the indicator's stacked settings arrays; -1 selects the main settings in
        /// GetShowProfileType.
        /// </summary>
        private int slot;
        public int Slot
        {
            get
            {
                return this.slot;
            }
            protected set
            {
                this.slot = value;
            }
        }

        /// <summary>
        /// Holds the profiles in creation order; the newest is normally also held in Last.
        /// </summary>
        private List<IModelItem2> profiles;
        public List<IModelItem2> Profiles 
        {
            get
            {
                return this.profiles;
            }
            protected set
            {
                this.profiles = value;
            }
        }

        private int ticksPerLevel;
        public int TicksPerLevel
        {
            get
            {
                return this.ticksPerLevel;
            }
            protected set
            {
                this.ticksPerLevel = value;
            }
        }
        private ProfileCreation creation;
        public ProfileCreation Creation 
        {
            get
            {
                return this.creation;
            }
            protected set
            {
                this.creation = value;
            }
        }
        private int creationValue;
        public int CreationValue 
        {
            get
            {
                return this.creationValue;
            }
            protected set
            {
                this.creationValue = value;
            }
        }
        private VWAPMode vwapMode;
        public VWAPMode VWAPMode 
        {
            get
            {
                return this.vwapMode;
            }
            protected set
            {
                this.vwapMode = value;
            }
        }

        public ChartProfilesModel(IIndicator indicator, ViewModel viewModel, int slot) : base(indicator, viewModel)
        {
            // The model owns its data, so IsExternalData is false; StackedProfileModel replaces
            // both after this constructor runs.
            this.Data = new ProfileData(this);
            this.IsExternalData = false;
            this.Profiles = new List<IModelItem2>();
            this.Slot = slot;
            // ReadSettings comes after Slot is set because the StackedProfileModel overrides it
            // calls index the stacked settings arrays by Slot.
            ReadSettings();
        }

        private void ReadSettings()
        {
            // The indicator is read through IVolumeProfileIndicator here and in every getter
            // below.
            this.TicksPerLevel = (this.Indicator as IVolumeProfileIndicator).TicksPerLevel;
            this.Creation = this.GetProfileCreation();
            this.CreationValue = this.GetProfileCreationValue();
            this.VWAPMode = this.GetVWAPMode();
        }

        public override IEnumerator<IModelItem2> GetEnumerator()
        {
            return this.Profiles.GetEnumerator();
        }

        public override IModelItem2 AddItem(IMarketDataEvent e, bool createView)
        {
            // e is null when ProcessDataItem starts a profile from a historical item.
            this.Last = new Profile2(this.Indicator, this, Profile2.HAS_VIEW, e);
            this.Profiles.Add(this.Last);
            if (createView)
                this.ViewModel.View.CreateAddViewItem(this.Last);
            return this.Last;
        }

        public override void RemoveItem(IModelItem2 modelItem)
        {
            // Removing a profile also drops it from the data-event subscribers, under the lock
            // that guards that list, so it stops getting events.
            this.Profiles.Remove(modelItem);
            lock (this.dataEventSubscribersLock)
                this.dataEventSubscribers.Remove(modelItem);
            // Profiles are matched by Id. When the removed one was Last, Last falls back to the
            // newest remaining profile or to null, so the next boundary test compares against the
            // right predecessor.
            if (this.Last != null && (this.Last as Profile2).Id == (modelItem as Profile2).Id)
                this.Last = this.Profiles.Count > 0 ? this.Profiles.Last() : null;
        }

        public override void Clear()
        {
            this.Profiles.Clear();
            base.Clear();
        }

        public override void Build()
        {
            // The handler is chosen before base.Build so that ProcessDataItem, which adds nothing
            // while the handler is null, follows the current creation mode.
            SetDataItemHandler(this.Creation);
            base.Build();
        }

        /// <summary>
        /// Empty here; StackedProfileModel overrides it to trim old profiles and record the last
        /// bar index.
        /// </summary>
        protected override void PostProcessDataItems()
        {
            
        }

        #region Create

        public virtual ProfileCreation GetProfileCreation()
        {
            return (this.Indicator as IVolumeProfileIndicator).ProfileCreation;
        }

        public virtual int GetProfileCreationValue()
        {
            return (this.Indicator as IVolumeProfileIndicator).CreationValue;
        }
        public virtual VWAPMode GetVWAPMode()
        {
            return (this.Indicator as IVolumeProfileIndicator).VWAPMode;
        }

        protected static int __monthToQuarter(int month)
        {
            // Maps months 1 to 12 onto quarters 1 to 4: month 2 gives 0 + 1 = 1, month 3 gives 1 +
            // 0 = 1, month 4 gives 1 + 1 = 2, and month 12 gives 4 + 0 = 4.
            return ((month / 3) + (month % 3 > 0 ? 1 : 0));
        }

        /// <summary>
        /// Weeks start on Monday; a new week starts when the Monday of the week changes, so a
        /// week running over New Year stays one week and the week after it starts a new one.
        /// </summary>
        protected static bool __isNewWeek(DateTime prior, DateTime current)
        {
            // (DayOfWeek + 6) % 7 counts the days since Monday: Sunday (0) gives 6 and Monday (1)
            // gives 0, so each date is moved back to its own Monday before the two are compared.
            return current.Date.AddDays(-(((int)current.DayOfWeek + 6) % 7)) != prior.Date.AddDays(-(((int)prior.DayOfWeek + 6) % 7));
        }
        
        /// <summary>
        /// Decides for a live event whether a new profile starts, and returns the profiles the
        /// event should update.
        /// </summary>
        protected override List<IModelItem2> ProcessDataEvent(IMarketDataEvent e)
        {
            bool newprofile = false;
            // Under one-minute bar-on-close processing, the first one-minute bar stands in for the
            // first tick of a bar in every boundary test below.
            bool first = e.OneMinuteBarOnClose ? e.FirstOneMinuteBar : e.FirstTickOfBar;
            
            List<IModelItem2> returnItems = new List<IModelItem2>();
            // A null here means no profile exists yet. Most modes then start one at once, but
            // Volume, Delta and Tick still wait for the first tick of a bar.
            Profile2 lastModel = (this.Last as Profile2);
            switch (this.Creation)
            {
                case ProfileCreation.Custom:
                    // Custom creation makes no profiles here; the event goes to a copy of the
                    // registered (developing) subscribers only, each once.
                    returnItems = new List<IModelItem2>(this.dataEventSubscribers);
                    break;
                case ProfileCreation.Composite:
                    newprofile = lastModel == null;
                    break;
                case ProfileCreation.Quarterly:
                    // A new quarter needs the first tick, but the year test does not. From a
                    // profile begun in November (quarter 4) to February (quarter 1), the quarter
                    // test 4 < 1 fails and the year test starts the profile.
                    newprofile = (lastModel == null
                        || (first
                            && ChartProfilesModel.__monthToQuarter(lastModel.Begin.Month) < ChartProfilesModel.__monthToQuarter(this.Data.Last.Begin.Month))
                        || lastModel.Begin.Year < this.Data.Last.Begin.Year);
                    break;
                case ProfileCreation.Yearly:
                    newprofile = (lastModel == null
                        || (first && lastModel.Begin.Year < this.Data.Last.Begin.Year));
                    break;
                case ProfileCreation.Session:
                case ProfileCreation.Sessions:
                    newprofile = (lastModel == null
                        || (first && this.Data.Last.IsFirstBarOfSession == true));
                    break;
                case ProfileCreation.Bar:
                case ProfileCreation.Bars:
                    newprofile = (first || lastModel == null);
                    break;
                case ProfileCreation.Daily:
                case ProfileCreation.Days:
                    // Dates are compared field by field. From Jan 31 to Feb 1 the day test 31 < 1
                    // fails, but the month test 1 < 2 holds, so a profile starts.
                    newprofile = (lastModel == null
                        || (first
                            && (lastModel.Begin.Day < this.Data.Last.Begin.Day
                            || lastModel.Begin.Month < this.Data.Last.Begin.Month
                            || lastModel.Begin.Year < this.Data.Last.Begin.Year)));
                    break;
                case ProfileCreation.Weekly:
                case ProfileCreation.Weeks:
                    // The week is judged between two consecutive data items, Prior and Last, not
                    // against the profile's begin date; with no Prior a profile starts.
                    newprofile = (lastModel == null
                        || this.Data.Last.Prior == null
                        || (first && __isNewWeek(this.Data.Last.Prior.Begin, this.Data.Last.Begin)));
                    break;
                case ProfileCreation.Monthly:
                case ProfileCreation.Months:
                    // As with quarters, a later year alone starts a profile without waiting for
                    // the first tick.
                    newprofile = (lastModel == null
                        || (first
                            && lastModel.Begin.Month < this.Data.Last.Begin.Month)
                        || lastModel.Begin.Year < this.Data.Last.Begin.Year);
                    break;
                case ProfileCreation.Volume:
                case ProfileCreation.Delta:
                case ProfileCreation.Tick:
                    // The current profile closes once its size reaches CreationValue, or at a new
                    // session when SessionBreak is set. With CreationValue 1000 and a profile at
                    // 1020, the next bar's first tick starts a new one.
                    newprofile = (first
                        && (this.GetProfileCreationAttribute(lastModel) >= this.CreationValue
                            || ((this.Indicator as IVolumeProfileIndicator).SessionBreak && this.Data.Last.IsFirstBarOfSession == true)
                            || lastModel == null));
                    break;
            }
            
            // At each new bar, the profile captured before any new one is added gets its per-bar
            // attributes computed.
            if (e.FirstTickOfBar)
                lastModel?.CalculatePerBarAttributes();

            // With None, no profile is made and the list stays empty; Custom keeps the subscriber
            // copy made in the switch.
            if (this.Creation != ProfileCreation.None && this.Creation != ProfileCreation.Custom)
            {
                if (newprofile)
                    AddItem(e, ChartProfilesModel.CREATE_VIEW);
                
                // Returning Last, new or existing, lets the newest profile take the event.
                if (this.Last != null)
                    returnItems.Add(this.Last);
            }

            return returnItems;
        }

        #region Create Profiles

        protected bool ProcessDataItem_Bar_Bars(IDataItem dataItem, Profile2 lastItem)
        {
            // A profile starts when the item begins after the bar on which the last profile ends.
            return (lastItem == null || dataItem.BeginBarIdx > lastItem.EndBarIdx);
        }

        protected bool ProcessDataItem_VolumeDeltaTick(IDataItem dataItem, Profile2 lastItem)
        {
            // Reads GetProfileCreationValue from the indicator each time instead of using the
            // cached CreationValue.
            return (lastItem == null
                || this.GetProfileCreationAttribute(lastItem) >= this.GetProfileCreationValue()
                || ((this.Indicator as IVolumeProfileIndicator).SessionBreak && dataItem.IsFirstBarOfSession));
        }

        protected bool ProcessDataItem_Session_Sessions(IDataItem dataItem, Profile2 lastItem)
        {
            // A gap of more than one bar also starts a profile: if the last profile ends at 10 and
            // the item begins at 12, then 12 - 10 = 2 > 1.
            return (lastItem == null
                    || (dataItem.IsFirstBarOfSession && dataItem.BeginBarIdx > lastItem.EndBarIdx)
                    || dataItem.BeginBarIdx - lastItem.EndBarIdx > 1);
        }

        protected bool ProcessDataItem_Composite(IDataItem dataItem, Profile2 lastItem)
        {
            return (lastItem == null); 
        }

        protected bool ProcessDataItem_Daily_Days(IDataItem dataItem, Profile2 lastItem)
        {
            // && binds tighter than ||, so when a previous profile exists, both a later date and a
            // bar index past that profile's first bar are needed.
            return (lastItem == null
                    || (lastItem.Begin.Day < dataItem.Begin.Day
                       || lastItem.Begin.Month < dataItem.Begin.Month
                       || lastItem.Begin.Year < dataItem.Begin.Year)
                    && dataItem.BeginBarIdx > lastItem.BeginBarIdx);
        }

        protected bool ProcessDataItem_Weekly_Weeks(IDataItem dataItem, Profile2 lastItem)
        {
            // By the same precedence, the week test between the item and its prior needs a bar
            // index past the last profile's first bar.
            return (lastItem == null || dataItem.Prior == null
                    || __isNewWeek(dataItem.Prior.Begin, dataItem.Begin)
                    && dataItem.BeginBarIdx > lastItem.BeginBarIdx);
        }

        protected bool ProcessDataItem_Monthly_Months(IDataItem dataItem, Profile2 lastItem)
        {
            return(lastItem == null
                    || (lastItem.Begin.Month < dataItem.Begin.Month
                       || lastItem.Begin.Year < dataItem.Begin.Year)
                    && dataItem.BeginBarIdx > lastItem.BeginBarIdx);
        }

        protected bool ProcessDataItem_Quarterly(IDataItem dataItem, Profile2 lastItem)
        {
            // Quarters are compared as in the live path, with the year test covering the step from
            // quarter 4 to quarter 1; there is no bar-index test here or in Yearly.
            return (lastItem == null                    
                    || (__monthToQuarter(lastItem.Begin.Month) < __monthToQuarter(dataItem.Begin.Month)
                        || lastItem.Begin.Year < dataItem.Begin.Year));
        }
        protected bool ProcessDataItem_Yearly(IDataItem dataItem, Profile2 lastItem)
        {
            return (lastItem == null
                    || lastItem.Begin.Year < dataItem.Begin.Year);
        }

        #endregion

        /// <summary>
        /// Asks the handler whether a profile starts (without a view item), then appends the item
        /// to Last. With no handler, as for None or Custom, nothing is added and the list is empty.
        /// </summary>
        protected override List<IModelItem2> ProcessDataItem(IDataItem dataItem)
        {
            List<IModelItem2> modelItems = new List<IModelItem2>();

            if (ProcessDataItemHandler != null)
            {
                if (ProcessDataItemHandler(dataItem, this.Last as Profile2) == true)
                    AddItem(null, !ChartProfilesModel.CREATE_VIEW);

                if (this.Last != null)
                {
                    this.Last.AddDataItem(dataItem);
                    modelItems.Add(this.Last);
                }
            }

            return modelItems;
        }

        public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReadSettings();
            // Profiles are built only when both a creation mode and a shown profile type are set;
            // otherwise data is only collected.
            this.State = this.Creation != ProfileCreation.None && this.GetShowProfileType() != ProfileType.None ? ModelState.ProcessingData : ModelState.CollectingData;

            // With no creation mode, or custom profiles, the existing profiles are kept, so a
            // level-size change must re-aggregate them in place.
            if (e.PropertyName.Equals("TicksPerLevel") && (this.Creation == ProfileCreation.None || this.Creation == ProfileCreation.Custom))
            {
                foreach (Profile2 profile in this)
                    profile.RebuildAggregatedLadders();
                this.ViewModel.View.OnModelItemsUpdate();
            }

            // The handler follows the mode just read, so the next build uses it.
            this.SetDataItemHandler(this.Creation);
        }

        protected delegate bool ProcessDataItemDelegate(IDataItem dataItem, Profile2 lastItem);

        /// <summary>
        /// Stays null for None, Custom and any mode not listed in SetDataItemHandler.
        /// </summary>
        protected ProcessDataItemDelegate ProcessDataItemHandler = null;
        protected void SetDataItemHandler(ProfileCreation creation)
        {
            switch (creation)
            {
                default:
                    this.ProcessDataItemHandler = null;
                    break;
                case ProfileCreation.Composite:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Composite;
                    break;
                case ProfileCreation.Quarterly:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Quarterly;
                    break;
                case ProfileCreation.Yearly:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Yearly;
                    break;
                case ProfileCreation.Session:
                case ProfileCreation.Sessions:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Session_Sessions;
                    break;
                case ProfileCreation.Bar:
                case ProfileCreation.Bars:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Bar_Bars;
                    break;
                case ProfileCreation.Daily:
                case ProfileCreation.Days:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Daily_Days;
                    break;
                case ProfileCreation.Weekly:
                case ProfileCreation.Weeks:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Weekly_Weeks;
                    break;
                case ProfileCreation.Monthly:
                case ProfileCreation.Months:
                    this.ProcessDataItemHandler = this.ProcessDataItem_Monthly_Months;
                    break;
                case ProfileCreation.Volume:
                case ProfileCreation.Delta:
                case ProfileCreation.Tick:
                    this.ProcessDataItemHandler = this.ProcessDataItem_VolumeDeltaTick;
                    break;
            }
        }

        /// <summary>
        /// Gives a profile's size in the unit of the creation mode, and 0 for a null profile. Delta
        /// is taken as an absolute value, so a delta of -1200 against a CreationValue of 1000
        /// counts as 1200 and ends the profile.
        /// </summary>
        protected Int64 GetProfileCreationAttribute(Profile2 profile)
        {
            if (profile == null)
                return 0;

            switch (this.Creation)
            {
                default:
                    return 0;
                case ProfileCreation.Volume: 
                    return profile.Volume;
                case ProfileCreation.Delta:
                    return Math.Abs(profile.Delta);
                case ProfileCreation.Tick:
                    return profile.TradesNumber;
            }
        }

        #endregion

        #region Get

        public ProfileType GetShowProfileType()
        {
            // Slot -1 reads the main setting; any other value indexes the stacked array.
            return (this.Slot == -1 ? (this.Indicator as IVolumeProfileIndicator).ShowProfileType
                                   : (this.Indicator as IVolumeProfileIndicator).StackedShowProfileType[this.Slot]);
        }

        #endregion

    }

    /// <summary>
    /// Profile model for one stacked slot. In the singular modes it keeps Ago + 1 recent profiles;
    /// in the plural modes it merges the newest LastN into Joined.
    /// </summary>
    public class StackedProfileModel : ChartProfilesModel
    {
        /// <summary>
        /// Merged view of the last LastN profiles. It is built with a view item and is registered
        /// as a data-event subscriber, unlike the single stacked profiles.
        /// </summary>
        private IModelItem2 joined;
        public IModelItem2 Joined
        {
            get
            {
                return this.joined;
            }
            protected set
            {
                this.joined = value;
            }
        }
        /// <summary>
        /// True until the first data event after construction or Clear; OnDataEvent uses it to trim
        /// a mid-bar profile once.
        /// </summary>
        private bool firstDataEvent;
        
        /// <summary>
        /// Equals CreationValue in the singular (Ago) modes, and 0 otherwise.
        /// </summary>
        private int ago;
        public int Ago
        {
            get
            {
                return this.ago;
            }
            private set
            {
                ago = value;
            }
        }

        /// <summary>
        /// Equals CreationValue, but at least 1, in the plural modes, and 0 otherwise.
        /// </summary>
        private int lastN;
        public int LastN
        {
            get
            {
                return this.lastN;
            }
            private set
            {
                lastN = value;
            }
        }

        public StackedProfileModel(IIndicator Indicator, ViewModel viewModel, Data data, int slot) : base(Indicator, viewModel, slot)
        {
            // Uses shared external data in place of the ProfileData made by the base constructor.
            this.Data = data;
            this.IsExternalData = true;
            this.Slot = slot;
            this.Creation = this.GetProfileCreation();
            this.CreationValue = this.GetProfileCreationValue();
            this.Ago = GetAgo();
            this.LastN = GetLastN();
            this.firstDataEvent = true;
            // Starting at -1 lets the first closed bar in Ago mode pass the BeginBarIdx >
            // lastProcessedBarIdx test.
            this.lastProcessedBarIdx = -1;
        }

        public override void Clear()
        {
            base.Clear();
            // Drops the joined profile and re-arms the one-time trim done on the first data event.
            this.Joined = null;
            this.firstDataEvent = true;
        }

        #region Create
        public override ProfileCreation GetProfileCreation()
        {
            return (this.Indicator as IVolumeProfileIndicator).StackedProfileCreation[this.Slot];
        }

        public override int GetProfileCreationValue()
        {
            return (this.Indicator as IVolumeProfileIndicator).StackedCreationValue[this.Slot];
        }
        public override VWAPMode GetVWAPMode()
        {
            // Stacked profiles never compute VWAP.
            return VWAPMode.None;
        }
        public override IModelItem2 AddItem(IMarketDataEvent e, bool notifyView)
        {
            // Single stacked profiles get no view item of their own; notifyView is not read.
            this.Last = new Profile2(this.Indicator, this, !Profile2.HAS_VIEW, e);
            this.Profiles.Add(this.Last);
            // With Ago 2, three profiles are kept: the current one and two before it. With LastN
            // 3, a fourth profile rebuilds Joined from the newest three, and then the oldest is
            // removed.
            var lastProfilesCount = 1;
            if (this.IsAgo())
                lastProfilesCount = (this.Ago + 1);
            else if (this.LastN > 0)
            {
                lastProfilesCount = this.LastN;
                JoinLastProfiles();
            }

            if (this.Count() > lastProfilesCount)
                RemoveOldestItems(lastProfilesCount);

            // The whole view is rebuilt for each new profile, but only while processing data.
            if (this.State == ModelState.ProcessingData)
                this.ViewModel.View.Build();
            return this.Last;
        }

        public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            ModelAttribute attribute = GetModelAttribute(sender.GetType(), e.PropertyName);
            // Only settings flagged Stacked reset Ago, LastN and Last; with Last null, the next
            // boundary test starts a fresh profile.
            if (attribute != null && (attribute.Profile).HasFlag(ProfileModelAttribute.Stacked))
            {
                this.Ago = GetAgo();
                this.LastN = GetLastN();
                this.Last = null;
            }
        }

        /// <summary>
        /// On the first event after a rebuild in Ago mode mid-bar, the last profile drops its
        /// final, still forming bar, or is dropped itself when it holds only that bar.
        /// </summary>
        public override void OnDataEvent(IMarketDataEvent e)
        {
            base.OnDataEvent(e);
            // Runs while processing, or while collecting under historical-plus-realtime
            // incremental refresh.
            if (this.State == ModelState.ProcessingData
               || (this.State == ModelState.CollectingData && this.Indicator.ModelIncrementRefresh == ModelIncrementRefresh.HistoricalRealtime))
            {
                if (this.firstDataEvent == true)
                {
                    // The dropped bar is no longer processed, so it is added once it closes.
                    if (this.Ago > 0 && e.FirstTickOfBar == false && this.Last != null)
                    {
                        Profile2 last = this.Last as Profile2;
                        this.lastProcessedBarIdx = last.EndBarIdx - 1;
                        if (!last.AssignRange(last.BeginBarIdx, last.EndBarIdx - 1))
                            RemoveItem(last);
                    }
                    firstDataEvent = false;
                }
            }
           
        }

        /// <summary>
        /// Begin bar index of the newest data item already added in Ago mode, so that no closed bar
        /// is added twice.
        /// </summary>
        private int lastProcessedBarIdx;  // Temporary var to store last processed data item.
        /// <summary>
        /// In Ago mode the returned list is empty, so no profile is updated tick by tick; profiles
        /// grow one closed bar at a time.
        /// </summary>
        protected override List<IModelItem2> ProcessDataEvent(IMarketDataEvent e)
        {
            /* Ago == stacked profile with creation of a constant number of ago profiles */
            if (Ago > 0)
            {
                if (e.FirstTickOfBar && this.Data.Count() > 1)
                {
                    // At the first tick of a bar, the newest data item is the forming bar, so the
                    // item at Count - 2 is the bar that just closed; with 50 items, that is index
                    // 48.
                    ProfileBase dataItem = this.Data.ElementAt(this.Data.Count() - 2) as ProfileBase;
                    if (dataItem.BeginBarIdx > lastProcessedBarIdx)
                    {
                        foreach (Profile2 profile in base.ProcessDataItem(dataItem))
                            profile.CalculateOverallAttributes();
                        lastProcessedBarIdx = dataItem.BeginBarIdx;
                    }
                    // The base call runs only for its side effects: per-bar attributes, and
                    // starting a profile through the overridden AddItem, which also trims old
                    // ones. Its returned list is ignored.
                    base.ProcessDataEvent(e);                  
                }

                return new List<IModelItem2>();
            }

            
            List<IModelItem2> items = base.ProcessDataEvent(e);
            // Joined is not in Profiles, so it is added to the result to receive the event too.
            if(Joined != null)
                items.Add(Joined);
            return items;
        }

        public override void Build()
        {
            // After the base build, overall attributes are computed for one profile: Joined, or
            // the oldest in Ago mode, or Last. With Ago 2 and three profiles, First is the one two
            // periods back.
            base.Build();

            IModelItem2 lastItem = null;
            if (LastN > 0) {
                JoinLastProfiles();
                lastItem = Joined;
            }
            else if(Ago > 0) {
                if(this.Count() > Ago)
                    lastItem = this.First();
            } else {
                lastItem = this.Last;
            }
            if (lastItem != null)
                lastItem.CalculateOverallAttributes();
        }

        protected override void PostProcessDataItems()
        {
            // After a historical build, trims to Ago + 1 profiles and records the last data item's
            // bar index, so the live path does not add that bar again.
            if (this.IsAgo())
                RemoveOldestItems(Ago + 1);

            if(Data.Count() > 0)
                this.lastProcessedBarIdx = this.Data.Last.BeginBarIdx;
        }

        #endregion

        #region Functions

        private void RemoveOldestItems(int count)
        {
            // Removes oldest first through RemoveItem, so Last and the subscriber list stay
            // consistent.
            while (this.Count() > count)
                RemoveItem(this.First());
        }

        private void JoinLastProfiles()
        {
            if (this.Count() > 0)
            {
                // The old Joined is unsubscribed before being replaced, so events stop reaching
                // the discarded profile.
                if (Joined != null)
                    RemoveDataEventSubscriber(Joined);
                Joined = new Profile2(this.Indicator, this, Profile2.HAS_VIEW);

                // Adds the last LastN profiles, oldest first, and skips missing ones: with LastN 3
                // and two profiles, i = 3 is skipped, and i = 2 and i = 1 add both.
                for (int i = LastN; i > 0; --i)
                    if (this.Count() >= i)
                        Joined.AddModelItem(this.ElementAt(this.Count() - i));
                AddDataEventSubscriber(Joined);
            }
        }
        private int GetAgo()
        {
            return IsAgo() == true ? CreationValue : 0;
        }
        private int GetLastN()
        {
            // Math.Max makes a creation value of 0 still join the newest profile.
            return (Creation == ProfileCreation.Sessions 
                || Creation == ProfileCreation.Bars 
                || Creation == ProfileCreation.Days 
                || Creation == ProfileCreation.Weeks 
                || Creation == ProfileCreation.Months) ? Math.Max(GetProfileCreationValue(), 1) : 0;
        }

        public bool IsAgo()
        {
            // The singular modes are the ones that keep a fixed count of recent profiles instead
            // of joining them.
            return Creation == ProfileCreation.Session
                || Creation == ProfileCreation.Bar
                || Creation == ProfileCreation.Daily
                || Creation == ProfileCreation.Weekly
                || Creation == ProfileCreation.Monthly
                || Creation == ProfileCreation.Quarterly
                || Creation == ProfileCreation.Yearly;
        }
        #endregion
    }
}
