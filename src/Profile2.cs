/*
 * Builds a price-by-volume and TPO profile over a span of bars. It keeps per-price total, bid/ask
 * and delta ladders, plus coarser copies grouped into bands of TicksPerLevel ticks counted up from
 * the profile low. Data arrives trade by trade through OnDataEvent and the overridden ladder
 * hooks, or bar by bar through AddDataItem; AssignRange uses AddDataItem after Clear to rebuild a
 * profile from the model's per-bar profiles. After each update the Calculate methods derive the
 * largest absolute delta, POC volume, value area, VWAP and its deviation, and record several of
 * them per bar index; CalcPOCVolume must run before CalcVA. TPO letters collected in TPOPeriods
 * are turned into a ladder or into per-period splits, and the TPO value area is taken from that
 * ladder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.NinjaScript;
namespace TelreVan
{
    /// <summary>
    /// Ladder, LadderBidAsk, Volume, High, Low and Begin come from ProfileBase; this class adds
    /// band ladders, deltas, value areas, VWAP and TPO state on top and keeps them in step through
    /// the overridden hooks.
    /// </summary>
    public class Profile2 : ProfileBase, IModelItem2, IVolumeProfile
    {
        private double poc;

        private double vah;

        private double val;

        private double tpoPoc;

        private double tpoVah;

        private double tpoVal;

        private double vwap;

        private double deviation;

        private double ibHigh;

        private double ibLow;

        private int id;

        private bool isDeveloping;

        private bool hasView;

        /// <summary>
        /// Filled by the first TPO rebuild while it is zero, then raised by one for each letter
        /// callback; it is the base of the TPO value-area target.
        /// </summary>
        private int tpoLettersCount;

        /// <summary>
        /// Highest volume on any one level of the effective ladder; CalcVA finds the POC by looking
        /// for a level with exactly this value.
        /// </summary>
        private long pocVolume;

        /// <summary>
        /// CalcPOCVolume sets each side to its own largest level, which may sit at another price
        /// than the POC, while ProcessDataEvent sets both to the side volumes at the new POC level.
        /// </summary>
        private long sellPocVolume;

        private long buyPocVolume;

        private long maxAbsDelta;

        private List<TPOPeriod> tpoSplits;

        /// <summary>
        /// Bar index of the latest data, -1 before any arrives; POCs, VAHs, VALs, VWAPs,
        /// Deviations, mean and sqsums are each written under it.
        /// </summary>
        private int endBarIdx;

        /// <summary>
        /// Created once in the constructor, so every ProcessTPOEvent passes the same callback to
        /// TPOPeriods.
        /// </summary>
        private OnTPOLetter onTPOLetter;

        /// <summary>
        /// One representative price per bar index: the last trade price in live updates, or the
        /// average of the bar's body and range midpoints when the bar is added as a data item; the
        /// deviation measures VWAP against it.
        /// </summary>
        protected SortedDictionary<int, double> mean;

        /// <summary>
        /// Running sum of squared VWAP-minus-mean gaps per bar index, each entry built on the
        /// previous bar's entry.
        /// </summary>
        private Dictionary<int, double> sqsums;

        /// <summary>
        /// Static, so it is shared by all instances; each constructor pre-increments it, so ids
        /// start at 1 and grow by one per profile created.
        /// </summary>
        private static int lastId;

        public static bool HAS_VIEW = true;

        /// <summary>
        /// Set once by the constructor. Many methods cast it to ChartProfilesModel, and
        /// AddModelItem casts its Data to ProfileData, so another model type makes those casts
        /// throw InvalidCastException.
        /// </summary>
        public Model Model
        {
            get;
        }

        /// <summary>
        /// OnDataEvent recalculates derived values only while this is non-null.
        /// </summary>
        public IViewItem ViewItem { get; set; }

        public bool HasView
        {
            get
            {
                return hasView;
            }
            set
            {
                hasView = value;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
            private set
            {
                id = value;
            }
        }

        public TPOPeriods TPOPeriods
        {
            get;
            private set;
        }

        public List<TPOPeriod> TPOSplits
        {
            get
            {
                return tpoSplits;
            }
            private set
            {
                tpoSplits = value;
            }
        }

        /// <summary>
        /// Maps each price, or band low when grouped, to the periods that printed there; the list
        /// sizes drive the TPO value area.
        /// </summary>
        public SortedDictionary<double, List<TPOPeriod>> TPOLadder
        {
            get;
            private set;
        }

        /// <summary>
        /// Band-level copy of the ladder keyed by band low, maintained only while TicksPerLevel is
        /// above 1; the bid/ask and delta band maps below follow the same rule.
        /// </summary>
        public SortedDictionary<double, long> AggregatedLadder
        {
            get;
            private set;
        }

        public SortedDictionary<double, long>[] AggregatedLadderBidAsk
        {
            get;
            private set;
        }

        public SortedDictionary<double, long> AggregatedDeltas
        {
            get;
            private set;
        }

        public SortedDictionary<double, long> Deltas
        {
            get;
            private set;
        }

        /// <summary>
        /// The per-bar series here hold, under each bar index, the value as of the last update in
        /// that bar.
        /// </summary>
        public SortedDictionary<int, double> VWAPs
        {
            get;
            private set;
        }

        public SortedDictionary<int, double> Deviations
        {
            get;
            private set;
        }

        public SortedDictionary<int, double> POCs
        {
            get;
            private set;
        }

        public SortedDictionary<int, double> VAHs
        {
            get;
            private set;
        }

        public SortedDictionary<int, double> VALs
        {
            get;
            private set;
        }

        /// <summary>
        /// Net buy minus sell volume of the whole profile; for example, 600 bought and 450 sold
        /// gives 150.
        /// </summary>
        public long Delta
        {
            get
            {
                return BuyVolume - SellVolume;
            }
        }

        /// <summary>
        /// Reads the raw or band delta map chosen by TicksPerLevel. With bands, the price must be a
        /// band low to match a key; a missing key yields 0.
        /// </summary>
        public long GetDelta(double price)
        {
            if (!EffectiveDeltas().ContainsKey(price))
            {
                return 0L;
            }
            return EffectiveDeltas()[price];
        }

        /// <summary>
        /// Delta as a share of total volume: a delta of 150 on 1000 gives 15. Volume also counts
        /// side-less trades, and with Volume 0 the double division gives NaN or infinity instead of
        /// an exception.
        /// </summary>
        public double DeltaPercentage
        {
            get
            {
                return Delta / (double)Volume * 100.0;
            }
        }

        public double POC
        {
            get
            {
                return poc;
            }
            protected set
            {
                poc = value;
            }
        }

        public double VAH
        {
            get
            {
                return vah;
            }
            protected set
            {
                vah = value;
            }
        }

        public double VAL
        {
            get
            {
                return val;
            }
            protected set
            {
                val = value;
            }
        }

        public double TPO_POC
        {
            get
            {
                return tpoPoc;
            }
            protected set
            {
                tpoPoc = value;
            }
        }

        public double TPO_VAH
        {
            get
            {
                return tpoVah;
            }
            protected set
            {
                tpoVah = value;
            }
        }

        public double TPO_VAL
        {
            get
            {
                return tpoVal;
            }
            protected set
            {
                tpoVal = value;
            }
        }

        public int TPOLettersCount
        {
            get
            {
                return tpoLettersCount;
            }
            private set
            {
                tpoLettersCount = value;
            }
        }

        public long POCVolume
        {
            get
            {
                return pocVolume;
            }
            private set
            {
                pocVolume = value;
            }
        }

        public long SellPOCVolume
        {
            get
            {
                return sellPocVolume;
            }
            private set
            {
                sellPocVolume = value;
            }
        }

        public long BuyPOCVolume
        {
            get
            {
                return buyPocVolume;
            }
            private set
            {
                buyPocVolume = value;
            }
        }

        public double VWAP
        {
            get
            {
                return vwap;
            }
            private set
            {
                vwap = value;
            }
        }

        public double Deviation
        {
            get
            {
                return deviation;
            }
            private set
            {
                deviation = value;
            }
        }

        public double IBHigh
        {
            get
            {
                return ibHigh;
            }
            private set
            {
                ibHigh = value;
            }
        }

        public double IBLow
        {
            get
            {
                return ibLow;
            }
            private set
            {
                ibLow = value;
            }
        }

        public int EndBarIdx
        {
            get
            {
                return endBarIdx;
            }
            private set
            {
                endBarIdx = value;
            }
        }

        /// <summary>
        /// Setting true subscribes the profile to the model's live data events and false
        /// unsubscribes it; assigning the value already held makes no call.
        /// </summary>
        public bool IsDeveloping
        {
            get
            {
                return isDeveloping;
            }
            set
            {
                if (isDeveloping != value)
                {
                    isDeveloping = value;
                    if (value)
                    {
                        Model.AddDataEventSubscriber(this);
                    }
                    else
                    {
                        Model.RemoveDataEventSubscriber(this);
                    }
                }
            }
        }

        /// <summary>
        /// Height of the price range in ticks: High 101.75, Low 100 and tick 0.25 give 7. This form
        /// snaps the range to the tick grid before dividing, while RangeTicksSafe divides the raw
        /// difference.
        /// </summary>
        public int RangeTicks
        {
            get
            {
                return (int)Math.Round(Indicator.RoundToTickSize(High - Low) / Indicator.__TickSize);
            }
        }

        public int RangeTicksSafe
        {
            get
            {
                return (int)Math.Round((High - Low) / Indicator.__TickSize);
            }
        }

        public long MaxAbsDelta
        {
            get
            {
                return maxAbsDelta;
            }
            private set
            {
                maxAbsDelta = value;
            }
        }

        /// <summary>
        /// The IVolumeProfile views map onto the Effective methods, so consumers see bands whenever
        /// TicksPerLevel is not 1; slot 0 of the bid/ask pair is buy volume and slot 1 is sell
        /// volume.
        /// </summary>
        SortedDictionary<double, long> IVolumeProfile.Volumes
        {
            get
            {
                return EffectiveLadder();
            }
        }

        SortedDictionary<double, long> IVolumeProfile.BuyVolumes
        {
            get
            {
                return EffectiveLadderBidAsk()[0];
            }
        }

        SortedDictionary<double, long> IVolumeProfile.SellVolumes
        {
            get
            {
                return EffectiveLadderBidAsk()[1];
            }
        }

        SortedDictionary<double, long> IVolumeProfile.Deltas
        {
            get
            {
                return EffectiveDeltas();
            }
        }

        /// <summary>
        /// Sums the levels whose key lies within VAL to VAH inclusive; with bands, VAL and VAH are
        /// band lows, so the band at VAH is counted whole.
        /// </summary>
        long IVolumeProfile.VAVolume
        {
            get
            {
                return EffectiveLadder().Where((KeyValuePair<double, long> kv) => kv.Key <= VAH && kv.Key >= VAL).Sum((KeyValuePair<double, long> kv) => kv.Value);
            }
        }

        IViewItem IVolumeProfile.View
        {
            get
            {
                return Model.ViewModel.View.GetViewItem(this);
            }
        }

        /// <summary>
        /// IB high and low start at the opposite extremes so that the first Min or Max replaces
        /// them, and EndBarIdx starts at -1. Every ladder and series starts empty; slot 0 of
        /// AggregatedLadderBidAsk takes ask (buy) volume and slot 1 bid (sell) volume, matching
        /// AddDataItem.
        /// </summary>
        public Profile2(IIndicator indicator, Model model, bool hasView)
            : base(indicator, null)
        {
            ibHigh = double.MinValue;
            ibLow = double.MaxValue;
            endBarIdx = -1;
            sqsums = new Dictionary<int, double>();
            Model = model;
            Id = ++lastId;
            TPOPeriods = new TPOPeriods(Indicator);
            TPOSplits = new List<TPOPeriod>();
            TPOLadder = new SortedDictionary<double, List<TPOPeriod>>();
            onTPOLetter = new OnTPOLetter(OnTPOLetterAdded);
            Deltas = new SortedDictionary<double, long>();
            VWAPs = new SortedDictionary<int, double>();
            Deviations = new SortedDictionary<int, double>();
            POCs = new SortedDictionary<int, double>();
            VAHs = new SortedDictionary<int, double>();
            VALs = new SortedDictionary<int, double>();
            mean = new SortedDictionary<int, double>();
            HasView = hasView;
            AggregatedLadder = new SortedDictionary<double, long>();
            AggregatedDeltas = new SortedDictionary<double, long>();
            AggregatedLadderBidAsk = new SortedDictionary<double, long>[2];
            AggregatedLadderBidAsk[1] = new SortedDictionary<double, long>();
            AggregatedLadderBidAsk[0] = new SortedDictionary<double, long>();
        }

        /// <summary>
        /// Starts the time and bar span at the given event; with null, Begin and BeginBarIdx stay
        /// as the base leaves them and EndBarIdx stays at -1.
        /// </summary>
        public Profile2(IIndicator indicator, Model model, bool hasView, IMarketDataEvent e)
            : this(indicator, model, hasView)
        {
            if (e != null)
            {
                Begin = (End = e.Time);
                BeginBarIdx = (EndBarIdx = e.BarIdx);
            }
        }

        public override string ToString()
        {
            return $"Id:{Id} Total:{Volume} Delta:{Delta} POC:{POC}, VAH/VAL:{VAH}/{VAL} Begin/End:{Begin}-{End}, Range:{High}-{Low} Bars:{BeginBarIdx}-{EndBarIdx}";
        }

        /// <summary>
        /// Resets the values and series this class adds, on top of the base reset, and puts IB high
        /// and low back to their sentinels; AssignDataItems relies on this before refilling.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EndBarIdx = -1;
            Deltas.Clear();
            VWAPs.Clear();
            sqsums.Clear();
            Deviations.Clear();
            POCs.Clear();
            VAHs.Clear();
            VALs.Clear();
            mean.Clear();
            BuyPOCVolume = 0L;
            SellPOCVolume = 0L;
            POCVolume = 0L;
            VWAP = 0d;
            VAL = 0d;
            VAH = 0d;
            POC = 0d;
            IBHigh = double.MinValue;
            IBLow = double.MaxValue;
            TPOPeriods.Clear();
            TPOSplits.Clear();
            TPOLadder.Clear();
            TPOLettersCount = 0;
            TPO_VAL = 0d;
            TPO_VAH = 0d;
            TPO_POC = 0d;
        }

        /// <summary>
        /// Largest absolute delta over the effective delta map, or 0 when it is empty; deltas of
        /// +5, -12 and +3 give 12.
        /// </summary>
        public void CalcMaxAbsDelta()
        {
            MaxAbsDelta = (EffectiveDeltas().Count <= 0) ? 0 : EffectiveDeltas().Max((KeyValuePair<double, long> x) => Math.Abs(x.Value));
        }

        /// <summary>
        /// The side's integer value indexes the bid/ask pair directly; a price with no entry
        /// returns 0.
        /// </summary>
        public long GetVolume(TradeSide side, double price)
        {
            if (!EffectiveLadderBidAsk()[(int)side].ContainsKey(price))
            {
                return 0L;
            }
            return EffectiveLadderBidAsk()[(int)side][price];
        }

        /// <summary>
        /// The three maxima are taken independently, so the buy and sell figures can come from
        /// other prices than the POC; an empty ladder gives 0.
        /// </summary>
        public void CalcPOCVolume()
        {
            POCVolume = ((EffectiveLadder().Count <= 0) ? 0 : EffectiveLadder().Max((KeyValuePair<double, long> x) => x.Value));
            SellPOCVolume = ((EffectiveLadderBidAsk()[1].Count <= 0) ? 0 : EffectiveLadderBidAsk()[1].Max((KeyValuePair<double, long> x) => x.Value));
            BuyPOCVolume = ((EffectiveLadderBidAsk()[0].Count <= 0) ? 0 : EffectiveLadderBidAsk()[0].Max((KeyValuePair<double, long> x) => x.Value));
        }

        /// <summary>
        /// A TicksPerLevel of 1 selects the raw per-tick ladder; any other value selects the band
        /// ladder kept by AddVolumeToLadders, RemoveVolumeFromLadders and RebuildAggregatedLadders.
        /// </summary>
        public SortedDictionary<double, long> EffectiveLadder()
        {
            if (((ChartProfilesModel)Model).TicksPerLevel == 1)
            {
                return Ladder;
            }
            return AggregatedLadder;
        }

        public SortedDictionary<double, long>[] EffectiveLadderBidAsk()
        {
            if (((ChartProfilesModel)Model).TicksPerLevel == 1)
            {
                return LadderBidAsk;
            }
            return AggregatedLadderBidAsk;
        }

        public SortedDictionary<double, long> EffectiveDeltas()
        {
            if (((ChartProfilesModel)Model).TicksPerLevel == 1)
            {
                return Deltas;
            }
            return AggregatedDeltas;
        }

        /// <summary>
        /// Maps a price to the low of its band, counted up from Low. Example: Low 100.00, tick 0.25
        /// and 4 ticks per level give a band of 1.00; 101.75 is 7 ticks up and 7 / 4 = 1, so the
        /// result is 101.00. Because bands start from Low, any change of Low moves every band
        /// boundary.
        /// </summary>
        public double GetClusterLow(double price)
        {
            if (((ChartProfilesModel)Model).TicksPerLevel == 1)
            {
                return price;
            }
            double clusterRange = Indicator.RoundToTickSize(Indicator.__TickSize * ((ChartProfilesModel)Model).TicksPerLevel);
            // Whole ticks above Low are counted (rounding absorbs floating-point noise), then
            // integer-divided into the band number.
            return Indicator.RoundToTickSize(Low + (int)Math.Round((price - Low) / Indicator.__TickSize) / ((ChartProfilesModel)Model).TicksPerLevel * clusterRange);
        }

        /// <summary>
        /// Top tick of the same band, capped at High. With the figures above, 101.75 lies in band
        /// 1, so 100 + 2 × 1.00 - 0.25 = 101.75; if High were 101.50, the result would be 101.50.
        /// </summary>
        public double GetClusterHigh(double price)
        {
            if (((ChartProfilesModel)Model).TicksPerLevel == 1)
            {
                return price;
            }
            double clusterRange = Indicator.RoundToTickSize(Indicator.__TickSize * ((ChartProfilesModel)Model).TicksPerLevel);
            return Math.Min(Indicator.RoundToTickSize(Low + ((int)Math.Round((price - Low) / Indicator.__TickSize) / ((ChartProfilesModel)Model).TicksPerLevel + 1) * clusterRange - Indicator.__TickSize), High);
        }

        /// <summary>
        /// Band height in price, or one tick when levels are not grouped.
        /// </summary>
        public double GetClusterRange()
        {
            if (((ChartProfilesModel)Model).TicksPerLevel != 1)
            {
                return Indicator.RoundToTickSize(Indicator.__TickSize * ((ChartProfilesModel)Model).TicksPerLevel);
            }
            return Indicator.__TickSize;
        }

        protected override void ProcessDataEvent(IMarketDataEvent e)
        {
            double price = e.Price;
            base.ProcessDataEvent(e);
            // The base call has already credited this price and written its level key (the band
            // low when levels are aggregated) onto the event; after a new low the rebuilt bands
            // leave out a band holding only side-less volume, so the key may be missing.
            EffectiveLadder().TryGetValue(e.Price, out long levelVolume);
            // Adding volume can only raise a level, so the POC volume is only raised here. The
            // side volumes then follow that level rather than each side's own maximum.
            if (levelVolume > POCVolume)
            {
                POCVolume = levelVolume;
                // A side-less trade may leave either side without an entry at this level.
                EffectiveLadderBidAsk()[1].TryGetValue(e.Price, out long sellVolume);
                SellPOCVolume = sellVolume;
                EffectiveLadderBidAsk()[0].TryGetValue(e.Price, out long buyVolume);
                BuyPOCVolume = buyVolume;
            }
            // The band lookups are done: the event gets its trade price back for VWAP, mean, IB
            // and the next receivers.
            e.Price = price;
            // mean keeps the last trade price seen in the bar; each event overwrites it.
            EndBarIdx = e.BarIdx;
            mean[e.BarIdx] = e.Price;
            // Trades within the first TPOInitialBalancePeriod minutes after Begin define the opening range.
            // Minutes are rounded, so a trade at 29.6 minutes counts as 30.
            if (Math.Round(e.Time.Subtract(Begin).TotalMinutes) < (double)((IVolumeProfileIndicator)Indicator).TPOInitialBalancePeriod)
            {
                IBLow = Math.Min(IBLow, e.Price);
                IBHigh = Math.Max(IBHigh, e.Price);
            }
        }

        /// <summary>
        /// TPO events go to TPOPeriods together with the cached delegate, through which it can call
        /// back OnTPOLetterAdded.
        /// </summary>
        public override void ProcessTPOEvent(IMarketDataEvent e)
        {
            TPOPeriods.OnDataEvent(e, onTPOLetter);
        }

        /// <summary>
        /// The new-low test must run before the base call, which updates Low. Derived values
        /// refresh only while a view item exists and the model is either processing data or
        /// collecting it with historical-and-realtime refresh. A new low also rebuilds TPO data,
        /// because band keys are measured from Low.
        /// </summary>
        public override void OnDataEvent(IMarketDataEvent e)
        {
            bool hasNewLow = e.Price < Low;
            base.OnDataEvent(e);
            if ((Model.State == ModelState.ProcessingData || (Model.State == ModelState.CollectingData && Indicator.ModelIncrementRefresh == ModelIncrementRefresh.HistoricalRealtime)) && ViewItem != null)
            {
                CalculatePerDataEventAttributes(e);
                if (hasNewLow)
                {
                    CalculateTPOAttributes();
                }
            }
        }

        /// <summary>
        /// The order matters. POC volume comes before the value area, which looks up the level
        /// holding that volume, and VWAP comes before deviation, which reads the VWAP just stored
        /// for EndBarIdx. VWAP runs only when a VWAP mode is set, and deviation only for the two
        /// dynamic standard-deviation modes.
        /// </summary>
        public void CalculatePerDataEventAttributes(IMarketDataEvent e)
        {
            CalcMaxAbsDelta();
            CalcPOCVolume();
            CalcVA();
            if (((ChartProfilesModel)Model).VWAPMode != VWAPMode.None)
            {
                CalcVWAPIncrementally(e);
                if (((ChartProfilesModel)Model).VWAPMode == VWAPMode.DynamicStdDev1 || ((ChartProfilesModel)Model).VWAPMode == VWAPMode.DynamicStdDev2)
                {
                    CalcDeviationIncrementally();
                }
            }
        }

        /// <summary>
        /// Same sequence as the per-event version, except that the VWAP folds in the added item's
        /// whole ladder.
        /// </summary>
        public void CalculatePerDataItemAttributes(IDataItem dataItem)
        {
            CalcMaxAbsDelta();
            CalcPOCVolume();
            CalcVA();
            if (((ChartProfilesModel)Model).VWAPMode != VWAPMode.None)
            {
                CalcVWAPIncrementally(dataItem);
                if (((ChartProfilesModel)Model).VWAPMode == VWAPMode.DynamicStdDev1 || ((ChartProfilesModel)Model).VWAPMode == VWAPMode.DynamicStdDev2)
                {
                    CalcDeviationIncrementally();
                }
            }
        }

        /// <summary>
        /// Splits apply only when the model's Slot is -1 and the indicator's TPOSplit setting is
        /// on.
        /// </summary>
        private bool IsTPOSplit()
        {
            if (((ChartProfilesModel)Model).Slot != -1)
            {
                return false;
            }
            return ((IVolumeProfileIndicator)Indicator).TPOSplit;
        }

        public void CalculateOverallAttributes()
        {
            CalculateTPOAttributes();
        }

        /// <summary>
        /// Split mode rebuilds TPOSplits and the other mode rebuilds TPOLadder; in both cases
        /// CalcTPO_VA then works from TPOLadder.
        /// </summary>
        private void CalculateTPOAttributes()
        {
            // TPO data is rebuilt only for the TPO and All profile types.
            switch (((ChartProfilesModel)Model).GetShowProfileType())
            {
                default:
                    return;
                case ProfileType.All:
                case ProfileType.TPO:
                    break;
            }
            if (IsTPOSplit())
            {
                RebuildTPOSplits();
            }
            else
            {
                RebuildTPOLadder();
            }
            CalcTPO_VA();
        }

        /// <summary>
        /// Lighter refresh with no VWAP, deviation or TPO work.
        /// </summary>
        public void CalculateOptimizedAttributes()
        {
            CalcMaxAbsDelta();
            CalcPOCVolume();
            CalcVA();
        }

        /// <summary>
        /// POC volume and value area only, in the order CalcVA needs.
        /// </summary>
        public void CalculatePerBarAttributes()
        {
            CalcPOCVolume();
            CalcVA();
        }

        /// <summary>
        /// Counts the new letter and rebuilds the TPO data; after this the count is nonzero, so the
        /// rebuilds stop counting letters themselves.
        /// </summary>
        protected void OnTPOLetterAdded(IMarketDataEvent e, TPOPeriod period)
        {
            TPOLettersCount++;
            CalculateTPOAttributes();
        }

        /// <summary>
        /// On success, recalculates the TPO data and marks the profile developing only when the
        /// range ends at the indicator's current bar, which subscribes it to live events; any other
        /// end unsubscribes it.
        /// </summary>
        public bool AssignRangeUI(int beginBarIdx, int endBarIdx)
        {
            if (AssignRange(beginBarIdx, endBarIdx))
            {
                CalculateOverallAttributes();
                IsDeveloping = (endBarIdx == Indicator.__CurrentBar);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects model items whose BeginBarIdx lies in the inclusive range, in the model's order;
        /// each must be a ProfileBase or the cast throws. With no match it returns false and leaves
        /// the profile as it was; otherwise the profile is cleared and rebuilt from the matches.
        /// </summary>
        public bool AssignRange(int beginBarIdx, int endBarIdx)
        {
            List<IDataItem> source = (from x in Model.Data
                                      where ((ProfileBase)x).BeginBarIdx >= beginBarIdx && ((ProfileBase)x).BeginBarIdx <= endBarIdx
                                      select x).ToList();
            if (source.Count > 0)
            {
                AssignDataItems(source);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts both times to bar indices through the indicator, then delegates to the index
        /// overload.
        /// </summary>
        public bool AssignRange(DateTime begin, DateTime end)
        {
            return AssignRange(Indicator.GetBarIdXByTime(begin), Indicator.GetBarIdXByTime(end));
        }

        /// <summary>
        /// True when both the price ranges and the bar ranges overlap, with inclusive bounds, so
        /// touching at one price and one bar counts.
        /// </summary>
        public bool Intersects(IVolumeProfile profile)
        {
            return High >= profile.Low && Low <= profile.High && BeginBarIdx <= profile.EndBarIdx && EndBarIdx >= profile.BeginBarIdx;
        }

        /// <summary>
        /// Clears first, so the profile reflects only the given items.
        /// </summary>
        private void AssignDataItems(IEnumerable<IDataItem> dataItems)
        {
            Clear();
            foreach (IDataItem item in dataItems)
            {
                AddDataItem(item);
            }
        }

        /// <summary>
        /// Merges one bar-level profile into this one and ignores other item types. Begin comes
        /// from the first item, detected by an empty Ladder, while End and EndBarIdx come from each
        /// item in turn, so items are meant to arrive in time order.
        /// </summary>
        public void AddDataItem(IDataItem dataItem)
        {
            if (dataItem is ProfileBase profileBase)
            {
                if (Ladder.Count == 0)
                {
                    Begin = profileBase.Begin;
                    BeginBarIdx = profileBase.BeginBarIdx;
                }
                End = profileBase.End;
                EndBarIdx = profileBase.BeginBarIdx;
                // Without any side data, all of the item's volume is added side-less. Otherwise
                // bid and ask are copied and any leftover is added side-less: 10 at a price with 4
                // bid and 5 ask adds 1 side-less.
                if (profileBase.LadderBidAsk[1].Count <= 0 && profileBase.LadderBidAsk[0].Count <= 0)
                {
                    foreach (KeyValuePair<double, long> priceVolume in profileBase.Ladder)
                    {
                        AddVolumeToLadders(priceVolume.Key, priceVolume.Value, TradeSide.NA);
                    }
                }
                else
                {
                    foreach (KeyValuePair<double, long> priceVolume in profileBase.LadderBidAsk[1])
                    {
                        AddVolumeToLadders(priceVolume.Key, priceVolume.Value, TradeSide.Bid);
                    }
                    foreach (KeyValuePair<double, long> priceVolume in profileBase.LadderBidAsk[0])
                    {
                        AddVolumeToLadders(priceVolume.Key, priceVolume.Value, TradeSide.Ask);
                    }
                    // Side-less volume at a price is what the net ladder holds beyond its bid and ask.
                    foreach (KeyValuePair<double, long> priceVolume in profileBase.Ladder)
                    {
                        profileBase.LadderBidAsk[1].TryGetValue(priceVolume.Key, out long bidVolume);
                        profileBase.LadderBidAsk[0].TryGetValue(priceVolume.Key, out long askVolume);
                        if (priceVolume.Value != bidVolume + askVolume)
                        {
                            AddVolumeToLadders(priceVolume.Key, priceVolume.Value - bidVolume - askVolume, TradeSide.NA);
                        }
                    }
                }
                // Bar mean is the average of the body midpoint and the range midpoint: Open 10,
                // Close 12, High 13 and Low 9 give (11 + 11) / 2 = 11.
                mean[EndBarIdx] = ((profileBase.Open + profileBase.Close) * 0.5 + (profileBase.High + profileBase.Low) * 0.5) * 0.5;
                TPOPeriods.Add(profileBase.TPOEvents);
                // Stops at the first TPO time at or past the initial-balance period, so only
                // entries before it widen IBLow and IBHigh.
                foreach (KeyValuePair<DateTime, Dictionary<double, int>> timePriceSet in profileBase.TPOEvents)
                {
                    if (Math.Round(timePriceSet.Key.Subtract(Begin).TotalMinutes) >= (double)((IVolumeProfileIndicator)Indicator).TPOInitialBalancePeriod)
                    {
                        break;
                    }
                    IBLow = Math.Min(IBLow, timePriceSet.Value.Min((KeyValuePair<double, int> x) => x.Key));
                    IBHigh = Math.Max(IBHigh, timePriceSet.Value.Max((KeyValuePair<double, int> x) => x.Key));
                }
                TradesNumber += profileBase.TradesNumber;
                CalculatePerDataItemAttributes(dataItem);
            }
        }

        /// <summary>
        /// For each bar index in the other profile's span, adds the per-bar profile held in the
        /// model's ProfileData and skips indices that have none; item types other than Profile2 are
        /// ignored.
        /// </summary>
        public void AddModelItem(IModelItem2 modelItem)
        {
            if (modelItem is Profile2 profile)
            {
                for (int i = profile.BeginBarIdx; i <= profile.EndBarIdx; i++)
                {
                    if (((ProfileData)Model.Data).Profiles.ContainsKey(i))
                    {
                        AddDataItem(((ProfileData)Model.Data).Profiles[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The new-low test is taken before the base call moves Low, and raw deltas are kept per
        /// tick under a lock on the map. With grouping, a new low shifts every band, so all bands
        /// are rebuilt from the raw ladders, which already hold this volume, and the trade price is
        /// returned; otherwise the volume goes into its band and the band low is returned.
        /// </summary>
        protected override double AddVolumeToLadders(double price, long volume, TradeSide side)
        {
            bool hasNewLow = price < Low;
            base.AddVolumeToLadders(price, volume, side);
            // Ask adds to delta and Bid subtracts, so delta is buy minus sell volume; NA trades
            // add nothing.
            long value = side == TradeSide.Ask ? volume : side == TradeSide.Bid ? -volume : 0;
            lock (Deltas)
            {
                if (Deltas.ContainsKey(price))
                {
                    Deltas[price] += value;
                }
                else
                {
                    Deltas[price] = value;
                }
            }
            double result = price;
            if (((ChartProfilesModel)Model).TicksPerLevel <= 1)
            {
                return result;
            }
            if (hasNewLow)
            {
                RebuildAggregatedLadders();
                return result;
            }
            result = GetClusterLow(price);
            if (AggregatedLadder.ContainsKey(result))
            {
                AggregatedLadder[result] += volume;
            }
            else
            {
                AggregatedLadder[result] = volume;
            }
            // Side-less volume only reaches the net band ladder, as in ProfileBase.
            if (side != TradeSide.NA)
            {
                AggregatedLadderBidAsk[(int)side].TryGetValue(result, out long sideVolume);
                AggregatedLadderBidAsk[(int)side][result] = sideVolume + volume;
            }
            lock (AggregatedDeltas)
            {
                if (AggregatedDeltas.ContainsKey(result))
                {
                    AggregatedDeltas[result] += value;
                }
                else
                {
                    AggregatedDeltas[result] = value;
                }
            }

            return result;
        }

        /// <summary>
        /// Entries that reach zero are removed, so the maps hold only nonzero levels. If Low has
        /// risen after the removal, every band boundary has moved, hence the full rebuild.
        /// </summary>
        protected override void RemoveVolumeFromLadders(double price, long volume, TradeSide side)
        {
            double low = Low;
            base.RemoveVolumeFromLadders(price, volume, side);
            long delta = (side != TradeSide.Ask) ? (-volume) : volume;
            lock (Deltas)
            {
                if (Deltas.ContainsKey(price))
                {
                    Deltas[price] -= delta;
                    if (Deltas[price] == 0L)
                    {
                        Deltas.Remove(price);
                    }
                }
            }
            if (((ChartProfilesModel)Model).TicksPerLevel <= 1)
            {
                return;
            }
            if (low < Low)
            {
                RebuildAggregatedLadders();
                return;
            }
            double key = GetClusterLow(price);
            if (AggregatedLadder.ContainsKey(key))
            {
                AggregatedLadder[key] -= volume;
                if (AggregatedLadder[key] == 0L)
                {
                    AggregatedLadder.Remove(key);
                }
            }
            if (AggregatedLadderBidAsk[(int)side].ContainsKey(key))
            {
                AggregatedLadderBidAsk[(int)side][key] -= volume;
                if (AggregatedLadderBidAsk[(int)side][key] == 0L)
                {
                    AggregatedLadderBidAsk[(int)side].Remove(key);
                }
            }
            lock (AggregatedDeltas)
            {
                if (AggregatedDeltas.ContainsKey(key))
                {
                    AggregatedDeltas[key] -= delta;
                    if (AggregatedDeltas[key] == 0L)
                    {
                        AggregatedDeltas.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the raw ladder in ascending price, so band lows never fall and a higher band low
        /// closes the previous band. Example: Low 100.00, tick 0.25, 4 ticks per level and levels
        /// 100.00:3, 100.50:2, 101.25:4 give band 100.00 with 5 and band 101.00 with 4. A band with
        /// no net volume is not written, and POC volume is recomputed for the new bands.
        /// </summary>
        public void RebuildAggregatedLadders()
        {
            AggregatedLadder.Clear();
            AggregatedLadderBidAsk[0].Clear();
            AggregatedLadderBidAsk[1].Clear();
            AggregatedDeltas.Clear();
            double key = 0.0;
            long bidVolume = 0L;
            long askVolume = 0L;
            long bandVolume = 0L;
            long bandBidVolume = 0L;
            long bandAskVolume = 0L;
            foreach (KeyValuePair<double, long> priceVolume in Ladder)
            {
                LadderBidAsk[1].TryGetValue(priceVolume.Key, out bidVolume);
                LadderBidAsk[0].TryGetValue(priceVolume.Key, out askVolume);
                double clusterLow = GetClusterLow(priceVolume.Key);
                if (clusterLow > key)
                {
                    // The band's net volume is taken from Ladder, so side-less volume stays in it
                    // as it does in the live update.
                    if (bandVolume > 0)
                    {
                        AddToAggregatedLadders(key, bandVolume, bandBidVolume, bandAskVolume);
                    }
                    key = clusterLow;
                    bandVolume = priceVolume.Value;
                    bandBidVolume = bidVolume;
                    bandAskVolume = askVolume;
                }
                else
                {
                    bandVolume += priceVolume.Value;
                    bandBidVolume += bidVolume;
                    bandAskVolume += askVolume;
                }
            }
            if (bandVolume > 0)
            {
                AddToAggregatedLadders(key, bandVolume, bandBidVolume, bandAskVolume);
            }
            CalcPOCVolume();
        }

        /// <summary>
        /// Side volumes are written only when positive; the band delta is ask minus bid, the same
        /// rule as for single trades.
        /// </summary>
        private void AddToAggregatedLadders(double price, long volume, long bidVolume, long askVolume)
        {
            if (AggregatedLadder.ContainsKey(price))
            {
                AggregatedLadder[price] += volume;
            }
            else
            {
                AggregatedLadder[price] = volume;
            }
            if (bidVolume > 0)
            {
                if (AggregatedLadderBidAsk[1].ContainsKey(price))
                {
                    AggregatedLadderBidAsk[1][price] += bidVolume;
                }
                else
                {
                    AggregatedLadderBidAsk[1][price] = bidVolume;
                }
            }
            if (askVolume > 0)
            {
                if (AggregatedLadderBidAsk[0].ContainsKey(price))
                {
                    AggregatedLadderBidAsk[0][price] += askVolume;
                }
                else
                {
                    AggregatedLadderBidAsk[0][price] = askVolume;
                }
            }
            if (AggregatedDeltas.ContainsKey(price))
            {
                AggregatedDeltas[price] += askVolume - bidVolume;
            }
            else
            {
                AggregatedDeltas[price] = askVolume - bidVolume;
            }
        }

        /// <summary>
        /// Copies each period, re-keying its blocks to band lows and keeping the first block time
        /// per band. Letters are counted only while the count is zero, that is on the first build;
        /// later letters arrive through OnTPOLetterAdded.
        /// </summary>
        protected void RebuildTPOSplits()
        {
            bool countLetters = TPOLettersCount == 0;
            TPOSplits.Clear();
            foreach (TPOPeriod period in TPOPeriods)
            {
                TPOPeriod split = new TPOPeriod(period.Index, period.Open);
                TPOSplits.Add(split);
                foreach (KeyValuePair<double, DateTime> block in period.Blocks)
                {
                    double key = (((ChartProfilesModel)Model).TicksPerLevel != 1) ? GetClusterLow(block.Key) : block.Key;
                    if (!split.Blocks.ContainsKey(key))
                    {
                        split.Blocks[key] = block.Value;
                        if (countLetters)
                        {
                            TPOLettersCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists, for each price or band, the periods with a block there. With grouping, a period's
        /// letter appears at most once per band, so several ticks of one period inside a band count
        /// once.
        /// </summary>
        protected void RebuildTPOLadder()
        {
            bool countLetters = TPOLettersCount == 0;
            TPOLadder.Clear();
            foreach (TPOPeriod period in TPOPeriods)
            {
                foreach (KeyValuePair<double, DateTime> block in period.Blocks)
                {
                    double key = (((ChartProfilesModel)Model).TicksPerLevel != 1) ? GetClusterLow(block.Key) : block.Key;
                    if (!TPOLadder.ContainsKey(key))
                    {
                        TPOLadder[key] = new List<TPOPeriod>();
                    }
                    if (((ChartProfilesModel)Model).TicksPerLevel != 1 && TPOLadder[key].Exists((TPOPeriod x) => x.Letter == period.Letter))
                    {
                        continue;
                    }
                    TPOLadder[key].Add(period);
                    if (countLetters)
                    {
                        TPOLettersCount++;
                    }
                }
            }
        }

        /// <summary>
        /// The target is the rounded share of letters: 40 letters at 70 percent gives 28. The POC
        /// is the lowest level with the most letters, since First scans in ascending price. The
        /// area then grows one level at a time toward the side with more letters, ties going down,
        /// until it reaches the target or both sides run out.
        /// </summary>
        protected void CalcTPO_VA()
        {
            if (TPOLadder.Count > 0)
            {
                int vaLettersCount = (int)Math.Round((double)(TPOLettersCount * ((IVolumeProfileIndicator)Indicator).TPO_VAPercentage / 100f));
                int lettersCount = TPOLadder.Max((KeyValuePair<double, List<TPOPeriod>> x) => x.Value.Count);
                TPO_VAL = (TPO_POC = TPOLadder.First((KeyValuePair<double, List<TPOPeriod>> y) => y.Value.Count == lettersCount).Key);
                TPO_VAH = TPO_VAL;
                List<double> list = TPOLadder.Keys.ToList();
                int lower = list.IndexOf(TPO_POC);
                int upper = lower;
                while (lettersCount < vaLettersCount)
                {
                    int upperLettersCount = (upper >= TPOLadder.Count - 1) ? 0 : TPOLadder[list[upper + 1]].Count;
                    int lowerLettersCount = (lower <= 0) ? 0 : TPOLadder[list[lower - 1]].Count;
                    if (upperLettersCount > lowerLettersCount && upperLettersCount > 0)
                    {
                        upper++;
                        TPO_VAH = list[upper];
                        lettersCount += upperLettersCount;
                    }
                    else
                    {
                        if (lowerLettersCount <= 0)
                        {
                            break;
                        }
                        lower--;
                        TPO_VAL = list[lower];
                        lettersCount += lowerLettersCount;
                    }
                }
            }
        }

        /// <summary>
        /// Volume counterpart of the TPO area. Example: levels 100.00:50, 100.25:120, 100.50:200,
        /// 100.75:90 and 101.00:40 total 500, and 70 percent gives 350. Starting from 200 at
        /// 100.50, the area takes 120 below (320), then 90 above (410) and stops, so VAL is 100.25
        /// and VAH is 100.75. The results are also recorded under EndBarIdx.
        /// </summary>
        protected void CalcVA()
        {
            SortedDictionary<double, long> ladder = EffectiveLadder();
            if (ladder.Count != 0)
            {
                long vaVolume = (long)Math.Round((double)(Volume * ((IVolumeProfileIndicator)Indicator).VAPercentage / 100f));
                // POCVolume has to be current, by calling CalcPOCVolume first, or First finds no
                // level with that volume and throws.
                VAL = (POC = ladder.Where((KeyValuePair<double, long> kv) => kv.Value == POCVolume).First().Key);
                VAH = VAL;
                List<double> list = ladder.Keys.ToList();
                int lower = list.IndexOf(POC);
                int upper = lower;
                long sum = POCVolume;
                while (sum < vaVolume)
                {
                    long upperVolume = (upper >= ladder.Count - 1) ? 0 : ladder[list[upper + 1]];
                    long lowerVolume = (lower <= 0) ? 0 : ladder[list[lower - 1]];
                    if (upperVolume > lowerVolume && upperVolume > 0)
                    {
                        upper++;
                        VAH = list[upper];
                        sum += upperVolume;
                    }
                    else
                    {
                        if (lowerVolume <= 0)
                        {
                            break;
                        }
                        lower--;
                        VAL = list[lower];
                        sum += lowerVolume;
                    }
                }
                POCs[EndBarIdx] = POC;
                VAHs[EndBarIdx] = VAH;
                VALs[EndBarIdx] = VAL;
            }
        }

        /// <summary>
        /// The formula treats Volume as already including this trade, so the old VWAP times the
        /// earlier volume recovers the earlier price-volume sum. Example: VWAP 100 over 10, then 5
        /// at 103 with Volume 15, gives (1000 + 515) / 15 = 101. With no stored VWAP yet, the
        /// earlier sum is taken as 0.
        /// </summary>
        protected void CalcVWAPIncrementally(IMarketDataEvent e)
        {
            double volumeWeightedSum = (VWAPs.Count <= 0) ? 0.0 : (VWAP * (Volume - e.EffectiveVolume));
            VWAP = (VWAPs[EndBarIdx] = (volumeWeightedSum + e.EffectiveVolume * e.Price) / Volume);
        }

        /// <summary>
        /// Starts from the latest stored VWAP times the volume before this item, then adds each raw
        /// level of the item as price times volume, side-less volume included.
        /// </summary>
        protected void CalcVWAPIncrementally(IDataItem dataItem)
        {
            double volumeWeightedSum = 0;
            if (VWAPs.Count > 0)
            {
                volumeWeightedSum = VWAPs[VWAPs.Max((KeyValuePair<int, double> x) => x.Key)] * (Volume - dataItem.Volume);
            }

            foreach (KeyValuePair<double, long> priceVolume in ((ProfileBase)dataItem).Ladder)
            {
                volumeWeightedSum += priceVolume.Key * priceVolume.Value;
            }
            VWAP = (VWAPs[EndBarIdx] = volumeWeightedSum / Volume);
        }

        /// <summary>
        /// Each bar's squared gap between its VWAP and its mean is added to the previous bar's
        /// running sum. Repeated calls within one bar therefore replace that bar's term instead of
        /// adding to it, and a gap in bar indices restarts the sum at 0. Example: a prior sum of 4,
        /// VWAP 101 and mean 100 give 5, and with 5 VWAP entries the deviation is 1. Without a VWAP
        /// at EndBarIdx, the deviation stored is 0.
        /// </summary>
        protected void CalcDeviationIncrementally()
        {
            int count = VWAPs.Count;
            if (count > 0)
            {
                double stdDev = 0.0;
                if (VWAPs.ContainsKey(EndBarIdx))
                {
                    double sqsum;
                    sqsums.TryGetValue(EndBarIdx - 1, out sqsum);
                    sqsums[EndBarIdx] = (sqsum += Math.Pow(VWAPs[EndBarIdx] - mean[EndBarIdx], 2.0));
                    stdDev = Math.Sqrt(sqsum / count);
                }
                Deviation = (Deviations[EndBarIdx] = stdDev);
            }
        }
    }
}
