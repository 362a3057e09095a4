/*
 * Keeps a chart's footprint bars keyed by bar index, groups them into sessions, tracks support and
 * resistance zones per trade side, and computes the maxima the drawing is scaled against. Incoming
 * ticks go through TryAddBar, which creates and stores a bar only the first time an index is seen.
 * RefreshModel then either rebuilds every session from the stored bars or updates only the newest
 * bar. Before each paint, PrepareRenderArgs copies the visible bars and fills the cluster,
 * autoscale and statistic-grid maxima; Render draws the bars and the statistics grid, and
 * VisualsAtPosition hit-tests the same range using the last render arguments. The Bars dictionary
 * is the lock object when it is written or copied, and the newest bar is drawn and hit-tested
 * inside the indicator's Sync lock.
 */
namespace TelreVan
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    /// <summary>
    /// Derived classes supply CreateFootprintBar and must set StatisticGrid through its protected
    /// setter before the first Render, which calls it unconditionally.
    /// </summary>
    public abstract class FootprintBarsBase : VisualBase, IScaledVisual
    {
        /// <summary>
        /// Highest Hi and lowest Lo among the visible bars, recomputed by CalculateScaledBounds on
        /// every Render; both are 0 when no bars are visible.
        /// </summary>
        private double topOnScale;
        private double bottomOnScale;
        private BaseMVC mvc;
        private List<ISession> sessions;
        private StatisticGridBase statisticGrid;
        /// <summary>
        /// Every stored bar keyed by its bar index; AddBar writes it under lock (bars), and the
        /// copying and walking code takes the same lock on the dictionary itself.
        /// </summary>
        private Dictionary<int, IFootprintBar> bars;
        /// <summary>
        /// Cluster maxima filled by CalculateClusterMaximums, two slots each; the slots are indexed
        /// by presentation index there and by LEFT_FOOTPRINT or RIGHT_FOOTPRINT in the constructor
        /// and GetMaximalVisibleValue.
        /// </summary>
        private long[] maxPOCVolume;
        private long maxBarVolume;
        /// <summary>
        /// Indexed [slot][side]: inner index 1 holds the largest bid POC volume and index 0 the
        /// largest ask POC volume.
        /// </summary>
        private long[][] maxSideVolume;
        private long[] maxAbsDelta;
        private int[] maxTradesNumber;
        private long[] maxVisibleValue;
        /// <summary>
        /// Autoscale maxima are taken from the visible bars only, and each value is written
        /// identically into both footprint slots.
        /// </summary>
        private long[] autoscaledMaxPOCVolume;
        private long autoscaledMaxBarVolume;
        private long[][] autoscaledMaxSideVolume;
        private long[] autoscaledMaxAbsDelta;
        private int[] autoscaledMaxTradesNumber;
        /// <summary>
        /// Statistic-grid maxima; the absolute-value ones keep only the magnitude, so a bar with
        /// delta -900 yields 900.
        /// </summary>
        private long statMaxBarVolume;
        private long[] statMaxSideVolume;
        private long statMaxAbsDelta;
        private long statMaxAbsCOTLow;
        private long statMaxAbsCOTHigh;
        private long statMaxTradesNumber;
        private long statMaxAbsDeltaAverage;
        private long statMaxAbsDeltaCumulative;
        private long statMaxAbsMinDelta;
        private long statMaxAbsMaxDelta;
        private long statMaxAbsDeltaChange;
        private double statMaxAbsDeltaPercentage;
        public static readonly float FOOTRPRINT_SIDE_MIN_WIDTH = 0f;
        public static readonly float INNER_MARGIN = 1f;
        public static readonly float RENDER_POC_MIN_WIDTH = 2f;
        public static readonly float RENDER_LADDERS_SIDE_MIN_WIDTH = 2f;
        public static readonly float MINIMAL_RENDER_SIDE_WIDTH = 3f;
        public static readonly float MINIMAL_RENDER_BAR_WIDTH = 2.4f;
        /// <summary>
        /// Equal to int.MaxValue; when SR zones are shown, PrepareRenderArgs subtracts it from
        /// FromIndex, which widens the draw range back to index 0.
        /// </summary>
        public static readonly int SRZONES_MAXBARSLOOKBACK = 0x7fffffff;
        /// <summary>
        /// Zones of type AskIsResistance go to absorptionZones and every other type to
        /// imbalanceZones; CheckSRZonesEnding and SetSRZonesCache both apply this rule.
        /// </summary>
        private SRZonesCache absorptionZones;
        private SRZonesCache imbalanceZones;
        /// <summary>
        /// Newest and second-newest stored bars, shifted by AddBar each time a bar is stored;
        /// RefreshModel refreshes Last and reads BeforeLast for its day comparison.
        /// </summary>
        private IFootprintBar last;
        private IFootprintBar beforeLast;

        /// <summary>
        /// Allocates every two-slot array up front, including the inner side arrays, so the maxima
        /// code can index [slot][side] without null checks. Bars and Sessions start empty, and Last
        /// stays null until the first AddBar.
        /// </summary>
        public FootprintBarsBase(IIndicator Indicator, IVisual Owner, BaseMVC mvc) : base(Indicator, Owner)
        {
            this.maxPOCVolume = new long[2];
            this.maxSideVolume = new long[2][];
            this.maxAbsDelta = new long[2];
            this.maxTradesNumber = new int[2];
            this.maxVisibleValue = new long[2];
            this.autoscaledMaxPOCVolume = new long[2];
            this.autoscaledMaxSideVolume = new long[2][];
            this.autoscaledMaxAbsDelta = new long[2];
            this.autoscaledMaxTradesNumber = new int[2];
            this.statMaxSideVolume = new long[2];
            this.Bars = new Dictionary<int, IFootprintBar>();
            this.MVC = mvc;
            this.Sessions = new List<ISession>();
            this.MaxSideVolume[FootprintBaseMVC.LEFT_FOOTPRINT] = new long[2];
            this.MaxSideVolume[FootprintBaseMVC.RIGHT_FOOTPRINT] = new long[2];
            this.AutoscaledMaxSideVolume[FootprintBaseMVC.LEFT_FOOTPRINT] = new long[2];
            this.AutoscaledMaxSideVolume[FootprintBaseMVC.RIGHT_FOOTPRINT] = new long[2];
            this.absorptionZones = new SRZonesCache();
            this.imbalanceZones = new SRZonesCache();
        }

        /// <summary>
        /// Stores a new bar for e.BarIdx, opening a session first when the bar starts one. Returns
        /// false without storing anything when Sessions is empty and this bar does not open a
        /// session; this can happen after Clear, which empties Sessions but leaves Last set.
        /// Dictionary.Add throws ArgumentException on an existing index, which TryAddBar prevents.
        /// </summary>
        public bool AddBar(ExecutionEventArgs e)
        {
            bool added = false;
            bool startsSession;
            if ((this.Indicator as IFootprintIndicator).SessionDailyProfileMode == SessionDailyProfileMode.Daily)
            {
                if (this.Last != null)
                {
                    DateTime time = this.Indicator.GetBarTime(this.Last.BarIdx);
                    // A session starts when the tick falls on a later day than the previous stored
                    // bar. Example: day-of-year 200 followed by 201 opens one; at a year change
                    // the day-of-year drops from 365 to 1, and the Year test still opens one.
                    startsSession = (time.DayOfYear < e.Time.DayOfYear) || (time.Year < e.Time.Year);
                }
                else
                {
                    startsSession = true;
                }
            }
            else
            {
                // Otherwise the indicator's own session flag decides, and the very first bar
                // always opens a session.
                startsSession = (this.Last == null) || this.Indicator.__IsFirstBarOfSession;
            }
            if (startsSession)
            {
                // The session is created before the bar, so the bar below is bound to it as the
                // newest entry in Sessions.
                this.Sessions.Add(new SessionBase(this.Indicator as IFootprintIndicator, this, e.BarIdx));
            }
            if (this.Sessions.Count > 0)
            {
                // BeforeLast must shift before Last is replaced; otherwise the previous bar is
                // lost and RefreshModel's daily comparison reads the wrong pair.
                this.BeforeLast = this.Last;
                this.Last = this.CreateFootprintBar(e.BarIdx, this.Sessions[this.Sessions.Count - 1]);
                lock (this.Bars)
                {
                    // Stored under the dictionary lock because PrepareRenderArgs, BuildModel and
                    // the All-scale maxima copy or walk Bars under the same lock; the indicator's
                    // OnNewBar runs only after the bar is in Bars.
                    this.Bars.Add(e.BarIdx, this.Last);
                }
                (this.Indicator as IFootprintIndicator).OnNewBar(e);
                added = true;
            }
            return added;
        }

        /// <summary>
        /// TopOnScale becomes the largest Hi and BottomOnScale the smallest Lo, each found by
        /// sorting the list. Null or empty input leaves both at 0. Example: bars with Hi/Lo of
        /// 105/100 and 108/103 give a top of 108 and a bottom of 100.
        /// </summary>
        public void CalculateScaledBounds(Dictionary<int, IFootprintBar> bars)
        {
            this.BottomOnScale = 0.0;
            this.TopOnScale = 0.0;
            if ((bars != null) && (bars.Count<KeyValuePair<int, IFootprintBar>>() > 0))
            {
                List<IFootprintBar> list = bars.Values.ToList<IFootprintBar>();
                this.TopOnScale = list.OrderBy<IFootprintBar, double>(delegate (IFootprintBar x) {
                    return x.Hi;
                }).Last<IFootprintBar>().Hi;
                this.BottomOnScale = list.OrderBy<IFootprintBar, double>(delegate (IFootprintBar x) {
                    return x.Lo;
                }).First<IFootprintBar>().Lo;
            }
        }

        /// <summary>
        /// Asks every active zone of both sides, in the cache that type selects, whether this bar
        /// ends it; ended zones move into that cache's EndedZones.
        /// </summary>
        public void CheckSRZonesEnding(IFootprintBar bar, SRZoneType type)
        {
            SRZonesCache cache = (type == SRZoneType.AskIsResistance) ? this.absorptionZones : this.imbalanceZones;
            this.EndSRZones(TradeSide.Bid, cache, type, bar);
            this.EndSRZones(TradeSide.Ask, cache, type, bar);
        }

        /// <summary>
        /// Empties Sessions and both zone caches after the base reset. The steps here leave Bars,
        /// Last and BeforeLast unchanged, which lets BuildModel rebuild the sessions from the
        /// stored bars right after calling it.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.Sessions.Clear();
            this.absorptionZones.Clear();
            this.imbalanceZones.Clear();
        }

        public abstract FootprintBarBase CreateFootprintBar(int barIdx, ISession session);
        /// <summary>
        /// Returns the larger of the two slots' visible maxima, as last set by
        /// CalculateClusterMaximums; a slot whose ladder maxima were never computed stays 0.
        /// </summary>
        public override long GetMaximalVisibleValue() => 
            Math.Max(this.MaxVisibleValue[FootprintBaseMVC.LEFT_FOOTPRINT], this.MaxVisibleValue[FootprintBaseMVC.RIGHT_FOOTPRINT]);

        /// <summary>
        /// Walks forward from the bar after bar until an index is missing or a bar opens a new
        /// session, so key - 1 is the last bar of bar's session. The result is true only when that
        /// bar is also Last. Example: with bars 10 to 14 and bar 13 opening a session, bar 10 stops
        /// at key 13, ends at bar 12 and returns false; bar 13 runs to the missing key 15, ends at
        /// bar 14 (Last) and returns true.
        /// </summary>
        public bool IsCurrentSession(IFootprintBar bar, out IFootprintBar endOfSessionBar)
        {
            int key = bar.BarIdx + 1;
            endOfSessionBar = null;
            while (this.Bars.ContainsKey(key) && !this.Bars[key].IsFirstBarOfSession)
            {
                key++;
            }
            // When bar is itself the highest stored index, the loop never runs and endOfSessionBar
            // is bar.
            this.Bars.TryGetValue(key - 1, out endOfSessionBar);
            return ((endOfSessionBar != null) && ((this.Last != null) && ((key - 1) == this.Last.BarIdx)));
        }

        /// <summary>
        /// Runs before Render: it sets the index range to draw, copies the visible bars into
        /// ChartBars and computes every maximum the bars and grid are scaled against. e must be a
        /// BaseFootprintRenderArgs, or the casts below throw InvalidCastException.
        /// </summary>
        public override void PrepareRenderArgs(RenderArgs e)
        {
            if ((this.Indicator as IFootprintIndicator).ShowImbalanceSRZones || (this.Indicator as IFootprintIndicator).ShowAbsorptionSRZones)
            {
                // SR zones can begin before the visible area, so the drawing range is widened
                // backwards. Because the lookback is int.MaxValue, FromIndex minus it is at most 0
                // for any non-negative FromIndex, so the start becomes 0.
                e.FromIndexAdjusted = Math.Max(0, e.FromIndex - SRZONES_MAXBARSLOOKBACK);
            }
            else
            {
                e.FromIndexAdjusted = e.FromIndex;
            }
            e.ToIndexAdjusted = e.ToIndex;
            // ChartBars is a new dictionary holding only FromIndex..ToIndex, not the widened
            // range, so the maxima and scaled bounds reflect what is on screen and can be read
            // later without the lock.
            lock (this.Bars)
            {
                ((BaseFootprintRenderArgs) e).ChartBars = this.Bars.Where(x => (x.Key >= e.FromIndex) && (x.Key <= e.ToIndex)).ToDictionary(x => x.Key, x => x.Value);
            }
            this.CalculateRenderStatistics((BaseFootprintRenderArgs) e);
        }

        /// <summary>
        /// Draws the bars from ToIndexAdjusted down to FromIndexAdjusted, skipping indexes with no
        /// stored bar, then draws the statistics grid. Each stored bar must be an
        /// AggregatedFootprintBarBase, or the cast throws.
        /// </summary>
        public override void Render(RenderArgs e)
        {
            base.Render(e);
            this.CalculateScaledBounds((e as BaseFootprintRenderArgs).ChartBars);
            for (int i = e.ToIndexAdjusted; i >= e.FromIndexAdjusted; i--)
            {
                IFootprintBar bar;
                if (Bars.TryGetValue(i, out bar))
                {
                    // Outside a full rebuild, RefreshModel changes only Last, so that bar alone is
                    // drawn inside Indicator.Sync; VisualsAtPosition hit-tests it under the same
                    // lock.
                    if (bar != Last)
                    {
                        ((AggregatedFootprintBarBase) bar).Render(e);
                    }
                    else
                    {
                        lock (Indicator.Sync)
                        {
                            ((AggregatedFootprintBarBase) bar).Render(e);
                        }
                    }
                }
            }
            // Drawn after all bars, so it needs the statistics that PrepareRenderArgs computed
            // before this call.
            this.StatisticGrid.Render(e);
        }

        /// <summary>
        /// Does a full rebuild when the BuildModel flag is set; otherwise it refreshes only the
        /// newest bar, after possibly opening a session for it. On that path Last must be non-null,
        /// so a bar must already have been stored.
        /// </summary>
        public void RefreshModel(RefreshModelArgs args)
        {
            bool startsSession;
            if (args.Action.HasFlag(RefreshModelAction.BuildModel))
            {
                this.BuildModel(args);
            }
            else
            {
                DateTime time;
                if ((this.Indicator as IFootprintIndicator).SessionDailyProfileMode == SessionDailyProfileMode.Daily)
                {
                    // The day test runs only on a bar's first tick and compares the day-of-year of
                    // the previous bar with that of the newest bar; with no previous bar, a
                    // session is always opened.
                    if (args.ExecutionEventArgs.FirstTickOfBar)
                    {
                        if (this.BeforeLast != null)
                        {
                            time = this.Indicator.GetBarTime(this.BeforeLast.BarIdx);
                            int previousDayOfYear = time.DayOfYear;
                            time = this.Indicator.GetBarTime(this.Last.BarIdx);
                            startsSession = previousDayOfYear < time.DayOfYear;
                        }
                        else
                        {
                            startsSession = true;
                        }
                    }
                    else
                    {
                        startsSession = false;
                    }
                }
                else
                {
                    // Otherwise the event's first-tick flag and first-bar-of-session flag must
                    // both be set.
                    startsSession = args.ExecutionEventArgs.FirstTickOfBar && args.ExecutionEventArgs.FirstBarOfSession;
                }
                if (startsSession)
                {
                    // The new session starts at the newest bar and receives it as its first bar
                    // before that bar is refreshed.
                    SessionBase sessionBase = new SessionBase(this.Indicator as IFootprintIndicator, this.Owner, this.Last.BarIdx);
                    this.Sessions.Add(sessionBase);
                    sessionBase.AddBar((FootprintBarBase) this.Last);
                }
                // Only the newest bar is refreshed here; earlier bars keep the data they already
                // have.
                this.Last.RefreshModel(args);
            }
        }

        /// <summary>
        /// Replaces, rather than appends to, the zone list stored for barIdx on the given side; the
        /// cache is chosen by the same AskIsResistance rule as in CheckSRZonesEnding.
        /// </summary>
        public void SetSRZonesCache(List<ISRZone> zones, TradeSide side, int barIdx, SRZoneType type)
        {
            if (type == SRZoneType.AskIsResistance)
            {
                this.absorptionZones.Zones[(int) side][barIdx] = zones;
            }
            else
            {
                this.imbalanceZones.Zones[(int) side][barIdx] = zones;
            }
        }

        /// <summary>
        /// Writes FirstTickOfBar onto e, so later users of e can tell whether this tick created the
        /// bar. Returns true when the bar already exists or was just stored; it returns false only
        /// when AddBar could not place the bar in a session.
        /// </summary>
        public bool TryAddBar(ExecutionEventArgs e)
        {
            bool hasBar = true;
            e.FirstTickOfBar = !this.Bars.ContainsKey(e.BarIdx);
            if (e.FirstTickOfBar)
            {
                hasBar = this.AddBar(e);
            }
            return hasBar;
        }

        /// <summary>
        /// Adds to visuals every stored bar in the last render's adjusted index range whose area
        /// contains pos. Nothing is added when MVC.RenderArgs is null, which holds before the first
        /// render, or when the range is empty.
        /// </summary>
        public void VisualsAtPosition(Point pos, List<IVisual> visuals)
        {
            if (this.MVC.RenderArgs != null)
            {
                int fromIndexAdjusted = this.MVC.RenderArgs.FromIndexAdjusted;
                int toIndexAdjusted = this.MVC.RenderArgs.ToIndexAdjusted;
                if (fromIndexAdjusted <= toIndexAdjusted)
                {
                    for (int i = fromIndexAdjusted; i <= toIndexAdjusted; i++)
                    {
                        IFootprintBar bar;
                        if (this.Bars.TryGetValue(i, out bar))
                        {
                            if (bar == this.Last)
                            {
                                lock (this.Indicator.Sync)
                                {
                                    if (((AggregatedFootprintBarBase) bar).IsInside(pos.X, pos.Y))
                                    {
                                        visuals.Add(bar as IVisual);
                                    }
                                    // continue releases the lock and skips the unlocked test
                                    // below, so Last is checked once, and only under
                                    // Indicator.Sync.
                                    continue;
                                }
                            }
                            if (((AggregatedFootprintBarBase) bar).IsInside(pos.X, pos.Y))
                            {
                                visuals.Add(bar as IVisual);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all sessions from the stored bars. After Clear empties Sessions and the zone
        /// caches, each bar either gets a new session or joins the most recent one, and is then
        /// refreshed. Bars are visited in the dictionary's enumeration order, and the whole pass
        /// holds the Bars lock, so AddBar cannot insert a bar in the middle of the walk.
        /// </summary>
        private void BuildModel(RefreshModelArgs args)
        {
            this.Clear();
            IFootprintBar previousBar = null;
            lock (this.Bars)
            {
                foreach (KeyValuePair<int, IFootprintBar> pair in this.Bars)
                {
                    IFootprintBar currentBar = pair.Value;
                    bool startsSession;
                    SessionBase session;
                    if ((this.Indicator as IFootprintIndicator).SessionDailyProfileMode == SessionDailyProfileMode.Daily)
                    {
                        // This is the same day-change rule as in AddBar, with its year check. The
                        // first bar (previousBar == null) always opens a session.
                        startsSession = (previousBar == null) || (this.Indicator.GetBarTime(previousBar.BarIdx).DayOfYear < this.Indicator.GetBarTime(currentBar.BarIdx).DayOfYear) || (this.Indicator.GetBarTime(previousBar.BarIdx).Year < this.Indicator.GetBarTime(currentBar.BarIdx).Year);
                    }
                    else
                    {
                        // The first bar visited always opens a session, which guarantees Sessions
                        // is non-empty before the Sessions.Count - 1 lookup below.
                        startsSession = (previousBar == null) || currentBar.IsFirstBarOfSession;
                    }
                    if (startsSession)
                    {
                        session = new SessionBase(this.Indicator as IFootprintIndicator, this.Owner, currentBar.BarIdx);
                        this.Sessions.Add(session);
                    }
                    else
                    {
                        session = (SessionBase) this.Sessions[this.Sessions.Count - 1];
                    }
                    session.AddBar((FootprintBarBase) currentBar);
                    currentBar.RefreshModel(args);
                    previousBar = currentBar;
                }
            }
        }

        /// <summary>
        /// Cluster maxima are always updated. Grid maxima are updated only when the grid is shown
        /// and its scale is Chart (the visible copy) or All (every stored bar); any other scale
        /// keeps the Stat values from the previous call.
        /// </summary>
        private void CalculateRenderStatistics(BaseFootprintRenderArgs e)
        {
            this.CalculateFootprintMaximums(e);
            if ((this.Indicator as IFootprintIndicator).StatisticGridShow)
            {
                if ((this.Indicator as IFootprintIndicator).StatisticGridCellScale == CellScale.Chart)
                {
                    this.CalculateStatisticGridMaximums(e.ChartBars);
                }
                else if ((this.Indicator as IFootprintIndicator).StatisticGridCellScale == CellScale.All)
                {
                    this.CalculateStatisticGridMaximums(this.Bars);
                }
            }
        }

        /// <summary>
        /// For each presentation slot, Chart scale uses the visible copy whatever the style, and
        /// All scale uses every stored bar only when the slot's style is not None. Any other
        /// combination keeps the slot's previous maxima. The maxima arrays have two slots, so a
        /// FootprintPresentation with more than two entries would index past them.
        /// </summary>
        private void CalculateFootprintMaximums(BaseFootprintRenderArgs e)
        {
            for (int i = 0; i < (this.Indicator as IFootprintIndicator).FootprintPresentation.Length; i++)
            {
                if ((this.Indicator as IFootprintIndicator).FootprintPresentation[i].ClusterScale == ClusterScale.Chart)
                {
                    this.CalculateClusterMaximums(e, i, e.ChartBars);
                }
                else if (((this.Indicator as IFootprintIndicator).FootprintPresentation[i].FootprintStyle != FootprintStyle.None) && ((this.Indicator as IFootprintIndicator).FootprintPresentation[i].ClusterScale == ClusterScale.All))
                {
                    this.CalculateClusterMaximums(e, i, this.Bars);
                }
            }
            // Both slots share one display filter value, whichever presentation scales were
            // computed.
            e.DisplayValueMin[FootprintBaseMVC.LEFT_FOOTPRINT] = e.DisplayValueMin[FootprintBaseMVC.RIGHT_FOOTPRINT] = (this.Indicator as IFootprintIndicator).DisplayValueFilter;
            // Autoscale maxima need both the setting and the BarStatistic render flag, and they
            // always come from the visible copy.
            if ((this.Indicator as IFootprintIndicator).AutoscaleValues && e.Flags.HasFlag(FootprintRenderFlags.BarStatistic))
            {
                this.CalculateAutoscaledMaximums(e.ChartBars);
            }
        }

        /// <summary>
        /// Without the Ladder flag nothing changes and the previous maxima stay. Otherwise the slot
        /// is reset to 0 and refilled from bars; each maximum is found by sorting by one key and
        /// taking the last element, so empty bars leave every value at 0.
        /// </summary>
        private void CalculateClusterMaximums(BaseFootprintRenderArgs e, int presentationIdx, Dictionary<int, IFootprintBar> bars)
        {
            if (e.Flags.HasFlag(FootprintRenderFlags.Ladder))
            {
                this.MaxBarVolume = 0L;
                // MaxBarVolume is one value shared by both slots, so the last presentation that
                // reaches this method sets it.
                this.MaxVisibleValue[presentationIdx] = this.MaxPOCVolume[presentationIdx] = (this.MaxSideVolume[presentationIdx][1] = (this.MaxSideVolume[presentationIdx][0] = (this.MaxAbsDelta[presentationIdx] = (long) (this.MaxTradesNumber[presentationIdx] = 0))));
                if (bars.Count > 0)
                {
                    List<IFootprintBar> list;
                    // The All scale passes Bars itself, which the data thread adds to under its lock.
                    lock (bars)
                    {
                        list = bars.Values.ToList<IFootprintBar>();
                    }
                    this.MaxBarVolume = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                        return x.Volume;
                    }).Last<IFootprintBar>().Volume;
                    this.MaxPOCVolume[presentationIdx] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                        return x.POCVolume;
                    }).Last<IFootprintBar>().POCVolume;
                    if ((this.Indicator as IFootprintIndicator).FootprintPresentation[presentationIdx].FootprintStyle != FootprintStyle.None)
                    {
                        // Side maxima are taken only when the slot has a footprint style; inner
                        // index 1 holds the bid POC volume and index 0 the ask POC volume.
                        this.MaxSideVolume[presentationIdx][1] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                            return x.GetPOCVolume(TradeSide.Bid);
                        }).Last<IFootprintBar>().GetPOCVolume(TradeSide.Bid);
                        this.MaxSideVolume[presentationIdx][0] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                            return x.GetPOCVolume(TradeSide.Ask);
                        }).Last<IFootprintBar>().GetPOCVolume(TradeSide.Ask);
                    }
                    this.MaxAbsDelta[presentationIdx] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                        return x.MaxAbsDelta;
                    }).Last<IFootprintBar>().MaxAbsDelta;
                    this.MaxTradesNumber[presentationIdx] = list.OrderBy<IFootprintBar, int>(delegate (IFootprintBar x) {
                        return x.MaxTradesNumber;
                    }).Last<IFootprintBar>().MaxTradesNumber;
                }
                // The slot's visible maximum is the largest of its five maxima. Example: POC 500,
                // bid 300, ask 280, delta 120 and 40 trades give 500.
                this.MaxVisibleValue[presentationIdx] = Math.Max(this.MaxPOCVolume[presentationIdx], Math.Max(this.MaxSideVolume[presentationIdx][1], Math.Max(this.MaxSideVolume[presentationIdx][0], Math.Max(this.MaxAbsDelta[presentationIdx], (long) this.MaxTradesNumber[presentationIdx]))));
            }
        }

        /// <summary>
        /// Every result is written to both footprint slots. ChartBars is a private copy made in
        /// PrepareRenderArgs, so no lock is taken here.
        /// </summary>
        private void CalculateAutoscaledMaximums(Dictionary<int, IFootprintBar> bars)
        {
            this.AutoscaledMaxBarVolume = 0L;
            for (int i = 0; i < this.AutoscaledMaxSideVolume.Length; i++)
            {
                this.AutoscaledMaxTradesNumber[i] = 0;
                this.AutoscaledMaxSideVolume[i][1] = this.AutoscaledMaxAbsDelta[i] = (this.AutoscaledMaxSideVolume[i][0] = 0L);
            }
            if (bars.Count > 0)
            {
                List<IFootprintBar> list = bars.Values.ToList<IFootprintBar>();
                this.AutoscaledMaxBarVolume = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.Volume;
                }).Last<IFootprintBar>().Volume;
                this.AutoscaledMaxPOCVolume[FootprintBaseMVC.LEFT_FOOTPRINT] = this.AutoscaledMaxPOCVolume[FootprintBaseMVC.RIGHT_FOOTPRINT] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.POCVolume;
                }).Last<IFootprintBar>().POCVolume;
                this.AutoscaledMaxSideVolume[FootprintBaseMVC.LEFT_FOOTPRINT][1] = this.AutoscaledMaxSideVolume[FootprintBaseMVC.RIGHT_FOOTPRINT][1] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.GetPOCVolume(TradeSide.Bid);
                }).Last<IFootprintBar>().GetPOCVolume(TradeSide.Bid);
                this.AutoscaledMaxSideVolume[FootprintBaseMVC.LEFT_FOOTPRINT][0] = this.AutoscaledMaxSideVolume[FootprintBaseMVC.RIGHT_FOOTPRINT][0] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.GetPOCVolume(TradeSide.Ask);
                }).Last<IFootprintBar>().GetPOCVolume(TradeSide.Ask);
                this.AutoscaledMaxAbsDelta[FootprintBaseMVC.LEFT_FOOTPRINT] = this.AutoscaledMaxAbsDelta[FootprintBaseMVC.RIGHT_FOOTPRINT] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.MaxAbsDelta;
                }).Last<IFootprintBar>().MaxAbsDelta;
                this.AutoscaledMaxTradesNumber[FootprintBaseMVC.LEFT_FOOTPRINT] = this.AutoscaledMaxTradesNumber[FootprintBaseMVC.RIGHT_FOOTPRINT] = list.OrderBy<IFootprintBar, int>(delegate (IFootprintBar x) {
                    return x.MaxTradesNumber;
                }).Last<IFootprintBar>().MaxTradesNumber;
            }
        }

        /// <summary>
        /// Refills the statistic-grid maxima from bars; the fields reset at the top stay 0 when
        /// bars is empty. Signed measures are ranked by absolute value and stored as magnitudes.
        /// Example: deltas of -900 and 400 sort as 400, 900, the last bar has -900, and
        /// StatMaxAbsDelta becomes 900.
        /// </summary>
        private void CalculateStatisticGridMaximums(Dictionary<int, IFootprintBar> bars)
        {
            this.StatMaxSideVolume[1] = this.StatMaxSideVolume[0] = (this.StatMaxAbsDelta = 0L);
            this.StatMaxTradesNumber = this.StatMaxBarVolume = 0L;
            this.StatMaxAbsDeltaPercentage = 0.0;
            this.StatMaxAbsCOTHigh = this.StatMaxAbsCOTLow = 0L;
            if (bars.Count > 0)
            {
                List<IFootprintBar> list;
                // The All scale passes Bars itself, which the data thread adds to under its lock.
                lock (bars)
                {
                    list = bars.Values.ToList<IFootprintBar>();
                }
                this.StatMaxBarVolume = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.Volume;
                }).Last<IFootprintBar>().Volume;
                // In StatMaxSideVolume, index 1 holds the largest sell volume and index 0 the
                // largest buy volume.
                this.StatMaxSideVolume[1] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.SellVolume;
                }).Last<IFootprintBar>().SellVolume;
                this.StatMaxSideVolume[0] = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.BuyVolume;
                }).Last<IFootprintBar>().BuyVolume;
                this.StatMaxAbsDelta = Math.Abs(list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return Math.Abs(x.Delta);
                }).Last<IFootprintBar>().Delta);
                this.StatMaxAbsDeltaPercentage = Math.Abs(list.OrderBy<IFootprintBar, double>(delegate (IFootprintBar x) {
                    return Math.Abs(x.DeltaPercentage);
                }).Last<IFootprintBar>().DeltaPercentage);
                this.StatMaxAbsDeltaAverage = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.AbsoluteDeltaAverage;
                }).Last<IFootprintBar>().AbsoluteDeltaAverage;
                this.StatMaxAbsDeltaCumulative = Math.Abs(list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return Math.Abs(x.DeltaCumulative);
                }).Last<IFootprintBar>().DeltaCumulative);
                this.StatMaxAbsMinDelta = Math.Abs(list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return Math.Abs(x.MinDelta);
                }).Last<IFootprintBar>().MinDelta);
                this.StatMaxAbsMaxDelta = Math.Abs(list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return Math.Abs(x.MaxDelta);
                }).Last<IFootprintBar>().MaxDelta);
                this.StatMaxAbsDeltaChange = Math.Abs(list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return Math.Abs(x.DeltaChange);
                }).Last<IFootprintBar>().DeltaChange);
                this.StatMaxTradesNumber = list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return x.TradesNumber;
                }).Last<IFootprintBar>().TradesNumber;
                this.StatMaxAbsCOTLow = Math.Abs(list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return Math.Abs(x.COTLow);
                }).Last<IFootprintBar>().COTLow);
                this.StatMaxAbsCOTHigh = Math.Abs(list.OrderBy<IFootprintBar, long>(delegate (IFootprintBar x) {
                    return Math.Abs(x.COTHigh);
                }).Last<IFootprintBar>().COTHigh);
            }
        }

        /// <summary>
        /// Moves every zone that this bar ends from one side's active lists into EndedZones,
        /// grouped by the index of the zone's beginning bar.
        /// </summary>
        private void EndSRZones(TradeSide side, SRZonesCache cache, SRZoneType type, IFootprintBar bar)
        {
            List<int> emptyKeys = new List<int>();
            foreach (KeyValuePair<int, List<ISRZone>> pair in cache.Zones[(int) side])
            {
                int index = 0;
                List<ISRZone> zones = pair.Value;
                // index advances only when a zone stays. After RemoveAt, the next zone shifts into
                // the same position and is checked without being skipped.
                while (index < zones.Count)
                {
                    SRZoneBase zone = (SRZoneBase) zones[index];
                    if (zone.CheckOnBarEnding(type, bar))
                    {
                        zones.RemoveAt(index);
                        if (zones.Count == 0)
                        {
                            // Emptied lists are removed only after the loop, because removing a
                            // key from the dictionary being enumerated makes foreach throw
                            // InvalidOperationException; changing a list that is a value is
                            // allowed.
                            emptyKeys.Add(pair.Key);
                        }
                        // The ended list for a beginning bar is created on first use and then
                        // appended to, so several zones that began on the same bar are collected
                        // together.
                        if (!cache.EndedZones[(int) side].ContainsKey(zone.BeginBar.BarIdx))
                        {
                            cache.EndedZones[(int) side][zone.BeginBar.BarIdx] = new List<ISRZone>();
                        }
                        cache.EndedZones[(int) side][zone.BeginBar.BarIdx].Add(zone);
                        continue;
                    }
                    index++;
                }
            }
            foreach (int key in emptyKeys)
            {
                cache.Zones[(int) side].Remove(key);
            }
        }

        public double TopOnScale
        {
            get { return this.topOnScale; }
            protected set { this.topOnScale = value; }
        }

        public double BottomOnScale
        {
            get { return this.bottomOnScale; }
            protected set { this.bottomOnScale = value; }
        }

        public BaseMVC MVC
        {
            get { return this.mvc; }
            private set { this.mvc = value; }
        }

        public List<ISession> Sessions
        {
            get { return this.sessions; }
            private set { this.sessions = value; }
        }

        public StatisticGridBase StatisticGrid
        {
            get { return this.statisticGrid; }
            protected set { this.statisticGrid = value; }
        }

        public Dictionary<int, IFootprintBar> Bars
        {
            get { return this.bars; }
            private set { this.bars = value; }
        }

        public long[] MaxPOCVolume
        {
            get { return this.maxPOCVolume; }
            private set { this.maxPOCVolume = value; }
        }

        public long MaxBarVolume
        {
            get { return this.maxBarVolume; }
            private set { this.maxBarVolume = value; }
        }

        public long[][] MaxSideVolume
        {
            get { return this.maxSideVolume; }
            private set { this.maxSideVolume = value; }
        }

        public long[] MaxAbsDelta
        {
            get { return this.maxAbsDelta; }
            private set { this.maxAbsDelta = value; }
        }

        public int[] MaxTradesNumber
        {
            get { return this.maxTradesNumber; }
            private set { this.maxTradesNumber = value; }
        }

        public long[] MaxVisibleValue
        {
            get { return this.maxVisibleValue; }
            private set { this.maxVisibleValue = value; }
        }

        public long[] AutoscaledMaxPOCVolume
        {
            get { return this.autoscaledMaxPOCVolume; }
            private set { this.autoscaledMaxPOCVolume = value; }
        }

        public long AutoscaledMaxBarVolume
        {
            get { return this.autoscaledMaxBarVolume; }
            private set { this.autoscaledMaxBarVolume = value; }
        }

        public long[][] AutoscaledMaxSideVolume
        {
            get { return this.autoscaledMaxSideVolume; }
            private set { this.autoscaledMaxSideVolume = value; }
        }

        public long[] AutoscaledMaxAbsDelta
        {
            get { return this.autoscaledMaxAbsDelta; }
            private set { this.autoscaledMaxAbsDelta = value; }
        }

        public int[] AutoscaledMaxTradesNumber
        {
            get { return this.autoscaledMaxTradesNumber; }
            private set { this.autoscaledMaxTradesNumber = value; }
        }

        public long StatMaxBarVolume
        {
            get { return this.statMaxBarVolume; }
            private set { this.statMaxBarVolume = value; }
        }

        public long[] StatMaxSideVolume
        {
            get { return this.statMaxSideVolume; }
            private set { this.statMaxSideVolume = value; }
        }

        public long StatMaxAbsDelta
        {
            get { return this.statMaxAbsDelta; }
            private set { this.statMaxAbsDelta = value; }
        }

        public long StatMaxAbsCOTLow
        {
            get { return this.statMaxAbsCOTLow; }
            private set { this.statMaxAbsCOTLow = value; }
        }

        public long StatMaxAbsCOTHigh
        {
            get { return this.statMaxAbsCOTHigh; }
            private set { this.statMaxAbsCOTHigh = value; }
        }

        public long StatMaxTradesNumber
        {
            get { return this.statMaxTradesNumber; }
            private set { this.statMaxTradesNumber = value; }
        }

        public long StatMaxAbsDeltaAverage
        {
            get { return this.statMaxAbsDeltaAverage; }
            private set { this.statMaxAbsDeltaAverage = value; }
        }

        public long StatMaxAbsDeltaCumulative
        {
            get { return this.statMaxAbsDeltaCumulative; }
            private set { this.statMaxAbsDeltaCumulative = value; }
        }

        public long StatMaxAbsMinDelta
        {
            get { return this.statMaxAbsMinDelta; }
            private set { this.statMaxAbsMinDelta = value; }
        }

        public long StatMaxAbsMaxDelta
        {
            get { return this.statMaxAbsMaxDelta; }
            private set { this.statMaxAbsMaxDelta = value; }
        }

        public long StatMaxAbsDeltaChange
        {
            get { return this.statMaxAbsDeltaChange; }
            private set { this.statMaxAbsDeltaChange = value; }
        }

        public double StatMaxAbsDeltaPercentage
        {
            get { return this.statMaxAbsDeltaPercentage; }
            private set { this.statMaxAbsDeltaPercentage = value; }
        }

        public IFootprintBar Last
        {
            get { return this.last; }
            private set { this.last = value; }
        }

        public IFootprintBar BeforeLast
        {
            get { return this.beforeLast; }
            private set { this.beforeLast = value; }
        }

        /// <summary>
        /// Per-side zone storage: each array holds one dictionary per side and is indexed with
        /// (int)side, so only TradeSide values 0 and 1 fit.
        /// </summary>
        private sealed class SRZonesCache
        {
            /// <summary>
            /// Active zones, keyed by the bar index passed to SetSRZonesCache.
            /// </summary>
            public Dictionary<int, List<ISRZone>>[] Zones;
            /// <summary>
            /// Zones that CheckOnBarEnding has ended, keyed by the index of each zone's beginning
            /// bar.
            /// </summary>
            public Dictionary<int, List<ISRZone>>[] EndedZones;

            public SRZonesCache()
            {
                this.Zones = new Dictionary<int, List<ISRZone>>[2];
                this.EndedZones = new Dictionary<int, List<ISRZone>>[2];
                this.Zones[1] = new Dictionary<int, List<ISRZone>>();
                this.Zones[0] = new Dictionary<int, List<ISRZone>>();
                this.EndedZones[1] = new Dictionary<int, List<ISRZone>>();
                this.EndedZones[0] = new Dictionary<int, List<ISRZone>>();
            }

            /// <summary>
            /// Empties all four dictionaries but keeps them allocated, so indexing by side stays
            /// valid after BuildModel calls Clear.
            /// </summary>
            public void Clear()
            {
                this.Zones[1].Clear();
                this.Zones[0].Clear();
                this.EndedZones[1].Clear();
                this.EndedZones[0].Clear();
            }
        }
    }
}
