/*
 * Finds support and resistance zones in a footprint bar: for each side, runs of adjacent price
 * levels from a given table are grouped, and a run becomes a zone when it has enough levels and
 * volume. BarSRZonesBase rebuilds a bar's zones on each refresh, first asking the owner to end
 * older zones, then replacing its lists, caching them with the owner and, in realtime, alerting on
 * zones that overlap none of the bar's earlier ones. SRZoneBase holds one zone's levels, measures
 * overlap and distance between zones, and decides when a later bar ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Gui.Chart;
using SharpDX.Direct2D1;

namespace TelreVan
{
    public abstract class BarSRZonesBase : IBarSRZones
    {
        protected IIndicator Indicator;
        protected FootprintBarBase bar;

        public SRZoneType Type { get; protected set; }
        /// <summary>
        /// Indexed by (int)TradeSide, with lists for Ask and Bid only.
        /// </summary>
        public List<ISRZone>[] Zones { get; private set; }

        public BarSRZonesBase(IIndicator Indicator, FootprintBarBase bar, SRZoneType type)
        {
            Zones = new List<ISRZone>[2];

            this.Indicator = Indicator;
            this.bar = bar;
            Type = type;

            Zones[(int)TradeSide.Ask] = new List<ISRZone>();
            Zones[(int)TradeSide.Bid] = new List<ISRZone>();
        }

        public abstract SRZoneBase CreateSRZone(IIndicator Indicator, FootprintBarBase bar, TradeSide side);

        public bool HasZones()
        {
            return Zones[(int)TradeSide.Ask].Count > 0 || Zones[(int)TradeSide.Bid].Count > 0;
        }

        public void RefreshModel(RefreshModelArgs args, SortedDictionary<double, long>[] levels, int consecutiveLevels, long volumeFilter)
        {
            // Earlier zones may have been ended by this bar's new extreme, or by the close or POC
            // of a completed bar (this one, or the one before it while this one forms), so they
            // are checked before this bar's zones are replaced.
            FootprintBarsBase owner = (FootprintBarsBase)bar.Owner;
            if (SRZoneBase.GetEnding(Indicator, Type) != SRZoneEnding.ByBarHighLow)
            {
                // While this is the last bar it is still forming, so the bar before it is the
                // latest completed one; otherwise this bar itself is complete.
                IFootprintBar completed = bar == owner.Last ? owner.BeforeLast : bar;
                if (completed != null)
                    owner.CheckSRZonesEnding(completed, this.Type);
            }
            else if (args.Action.HasFlag(RefreshModelAction.BuildModel) || bar.IsNewHi || bar.IsNewLo)
            {
                // With high/low endings, older zones are checked only on a full rebuild or when
                // this bar has just made a new high or low.
                owner.CheckSRZonesEnding(bar, this.Type);
            }

            // Each call replaces one side's list through ref.
            __refreshModel(args, ref Zones[(int)TradeSide.Bid], TradeSide.Bid, levels[(int)TradeSide.Bid], consecutiveLevels, volumeFilter);
            __refreshModel(args, ref Zones[(int)TradeSide.Ask], TradeSide.Ask, levels[(int)TradeSide.Ask], consecutiveLevels, volumeFilter);
        }

        private void __refreshModel(RefreshModelArgs args, ref List<ISRZone> srzones, TradeSide tradeSide, SortedDictionary<double, long> levels, int requiredLevels, long volumeFilter)
        {
            List<ISRZone> current = new List<ISRZone>();

            SortedDictionary<double, long> consecutives = new SortedDictionary<double, long>();

            foreach (KeyValuePair<double, long> kv in levels)
            {
                // A gap of more than one cluster above the run's top level breaks the run; with a
                // cluster range of 0.5, levels 100, 100.5 and 101.5 give runs {100, 100.5} and
                // {101.5}.
                bool isDisjointZone = (consecutives.Count() > 0 && Indicator.RoundToTickSize(kv.Key - consecutives.Keys.Max()) > bar.GetClusterRange());
                if (isDisjointZone)
                {
                    __checkIfZoneIsValid(consecutives, current, tradeSide, requiredLevels, volumeFilter);
                    consecutives.Clear();
                }
                if (consecutives.Count() == 0 || !isDisjointZone)
                {
                    consecutives[kv.Key] = kv.Value;
                }
            }
            // Checks the last run, which the loop leaves open.
            __checkIfZoneIsValid(consecutives, current, tradeSide, requiredLevels, volumeFilter);

            if (args.Action.HasFlag(RefreshModelAction.Notify) && Indicator.IsRealtime)
            {
                if ((Type == SRZoneType.AskIsResistance && ((IFootprintIndicator)Indicator).AbsorptionSRZoneAlert) || (Type == SRZoneType.AskIsSupport && ((IFootprintIndicator)Indicator).ImbalanceSRZoneAlert))
                {
                    foreach (ISRZone zone in current)
                    {
                        // A zone that intersects any zone this bar had before the refresh is not
                        // alerted again.
                        bool overlapsOldZone = false;
                        foreach (ISRZone oldzone in srzones)
                        {
                            if (oldzone.Intersects(zone))
                            {
                                overlapsOldZone = true;
                            }
                        }
                        if (!overlapsOldZone)
                        {
                            ((SRZoneBase)zone).Alert(Type);
                        }
                    }
                }
            }

            ((FootprintBarsBase)bar.Owner).SetSRZonesCache(current.ToList(), tradeSide, bar.BarIdx, Type);
            // Replaces the caller's list, so the next refresh compares against these zones.
            srzones = current;
        }

        private void __checkIfZoneIsValid(SortedDictionary<double, long> levels, List<ISRZone> zones, TradeSide tradeSide, int requiredLevels, long volumeFilter)
        {
            // Both the run's total volume and its level count must reach their limits.
            if (levels.Sum(x => x.Value) >= volumeFilter && levels.Count() >= requiredLevels)
            {
                SRZoneBase srzone = CreateSRZone(Indicator, bar, tradeSide);
                zones.Add(srzone);
                // AssignLevels copies the run, which the caller then clears and reuses for the
                // next run.
                srzone.AssignLevels(levels);
            }
        }

        public void Render(RenderArgs args)
        {
            RenderZones(args, TradeSide.Bid);
            RenderZones(args, TradeSide.Ask);
        }

        protected abstract void RenderZones(RenderArgs args, TradeSide side);
    }

    public abstract class SRZoneBase : ISRZone
    {
        protected IIndicator Indicator;
        protected FootprintBarBase bar;
        private static long __srzone_id_counter = 0;

        public TradeSide Side { get; protected set; }
        /// <summary>
        /// Volume, Lo and Hi are computed from Levels on every read; Hi is the top of the highest
        /// level's cluster, so the zone covers that whole cluster.
        /// </summary>
        public long Volume => Levels.Sum(x => x.Value);
        public double Lo => Levels.Min(x => x.Key);
        public double Hi => bar.GetClusterHigh(Levels.Max(x => x.Key));
        public IFootprintBar BeginBar { get; private set; }
        public IFootprintBar EndBar { get; private set; }

        public SortedDictionary<double, long> Levels { get; private set; }

        public SRZoneBase(IIndicator Indicator, FootprintBarBase bar, TradeSide side)
        {
            this.Side = TradeSide.NA;
            this.Indicator = Indicator;
            this.bar = bar;
            this.Side = side;
            this.BeginBar = bar;
            this.EndBar = null;
        }

        public override string ToString()
        {
            string endbar = (EndBar != null) ? EndBar.BarIdx.ToString() : "...";
            return string.Format("S/R zone: {0} @{1}-{2} {3}-Lot Conseq:{4} Bars:{5}-{6}", Side, Lo, Hi, Volume, Levels.Count, BeginBar.BarIdx, endbar);
        }

        public void AssignLevels(SortedDictionary<double, long> levels)
        {
            Levels = new SortedDictionary<double, long>(levels);
        }

        public bool Intersects(ISRZone zone)
        {
            // Lo and Hi are both inside the zone, so a shared edge price counts as overlap.
            return Indicator.Compare(Hi, zone.Lo) >= 0 && Indicator.Compare(Lo, zone.Hi) <= 0;
        }

        /// <summary>
        /// Returns −1 for overlapping zones, otherwise the ticks between the upper zone's Lo and
        /// the lower zone's Hi, truncated to an int. Example: tick 0.25, zones 101–101.75 and
        /// 100–100.25 give (101 − 100.25) / 0.25 = 3.
        /// </summary>
        public int Distance(ISRZone zone)
        {
            if (Intersects(zone))
            {
                return -1;
            }

            ISRZone itop, ibottom;
            if (Indicator.Compare(Hi, zone.Hi) > 0)
            {
                itop = this;
                ibottom = zone;
            }
            else
            {
                itop = zone;
                ibottom = this;
            }
            return (int)((itop.Lo - ibottom.Hi) / Indicator.__TickSize);
        }

        /// <summary>
        /// AskIsResistance uses the absorption ending setting; every other type uses the imbalance
        /// one.
        /// </summary>
        public static SRZoneEnding GetEnding(IIndicator Indicator, SRZoneType type)
        {
            return type == SRZoneType.AskIsResistance ? ((IFootprintIndicator)Indicator).AbsoprtionSRZoneEnding : ((IFootprintIndicator)Indicator).ImbalanceSRZoneEnding;
        }

        /// <summary>
        /// A zone ends when a later bar's high/low, close or POC (the type's "S/R zone ending")
        /// goes beyond its far edge; which edge that is depends on the zone type and side.
        /// </summary>
        public bool CheckOnBarEnding(SRZoneType type, IFootprintBar __bar)
        {
            bool res = false;
            // Only a later bar ends a zone, and a bar without rows (POC 0) has no POC to end one.
            SRZoneEnding ending = GetEnding(Indicator, type);
            if (__bar.BarIdx <= BeginBar.BarIdx || (ending == SRZoneEnding.ByBarPOC && __bar.POC == 0))
                return false;
            // For close and POC endings barHi and barLo are the same price; only the high/low
            // ending uses two.
            double barHi = ending == SRZoneEnding.ByBarClose ? __bar.Close : ending == SRZoneEnding.ByBarPOC ? __bar.POC : __bar.Hi;
            double barLo = ending == SRZoneEnding.ByBarClose ? __bar.Close : ending == SRZoneEnding.ByBarPOC ? __bar.POC : __bar.Lo;
            // With AskIsSupport a bid zone ends when the price goes above its Hi and an ask zone
            // when it goes below its Lo; AskIsResistance reverses this.
            if (type == SRZoneType.AskIsSupport)
            {
                res = Side == TradeSide.Bid ? (Indicator.Compare(barHi, Hi) > 0) : (Indicator.Compare(barLo, Lo) < 0);
            }
            else
            {
                res = Side == TradeSide.Bid ? (Indicator.Compare(barLo, Lo) < 0) : (Indicator.Compare(barHi, Hi) > 0);
            }
            // EndBar records the bar that ended the zone; until then ToString shows "...".
            if (res)
            {
                EndBar = __bar;
            }
            return res;
        }

        public abstract void Render(RenderArgs args);
        public abstract void Alert(SRZoneType type);
    }
}
