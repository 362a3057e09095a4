/*
 * Builds a coarser footprint for a bar by merging its per-tick volume and trade-count tables into
 * clusters of TicksPerLevel ticks, each keyed by its low price. Cluster edges are counted from the
 * bar's current low, so a trade that sets a new low makes BuildModel regroup every tick row. Any
 * other trade is added straight into its cluster by the side-aware InsertTrade. The __get
 * accessors hand the merged tables to the base class whenever TicksPerLevel is not 1, so base
 * drawing, CalcVA and trade-count lookups work on clusters without knowing about them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NinjaTrader.Gui.Chart;
using SharpDX;
using SharpDX.Direct2D1;

namespace TelreVan
{
    public abstract class AggregatedFootprintBarBase : FootprintBarBase
    {
        /// <summary>
        /// Two tables, indexed by (int)TradeSide for Ask and Bid, of volume per cluster low price;
        /// a side with no volume in a cluster has no key there.
        /// </summary>
        protected SortedDictionary<double, long>[] AggregatedRows;
        /// <summary>
        /// Total volume per cluster low, including trades with no side, so a cluster can hold more
        /// than its bid plus ask volume.
        /// </summary>
        protected SortedDictionary<double, long> AggregatedRowsBidAsk;
        /// <summary>
        /// Trade count per cluster low, filled together with the volume tables.
        /// </summary>
        public SortedDictionary<double, int> AggregatedTradesNumbers { get; protected set; }

        /// <summary>
        /// Hides the base Indicator behind a cast to IFootprintIndicator so TicksPerLevel, tick
        /// size and the filters can be read; the cast throws if the indicator is of another type.
        /// </summary>
        private new IFootprintIndicator Indicator { get { return (IFootprintIndicator)base.Indicator; } }

        public AggregatedFootprintBarBase(IFootprintIndicator Indicator, IVisual Owner, int barIdx, ISession session, bool IsFirstBarOfSession)
            : base(Indicator, Owner, barIdx, session, IsFirstBarOfSession)
        {
            AggregatedRows = new SortedDictionary<double, long>[2];
            AggregatedRows[(int)TradeSide.Ask] = new SortedDictionary<double, long>();
            AggregatedRows[(int)TradeSide.Bid] = new SortedDictionary<double, long>();
            AggregatedRowsBidAsk = new SortedDictionary<double, long>();
            AggregatedTradesNumbers = new SortedDictionary<double, int>();
        }

        public override void OnBarUpdate(ExecutionEventArgs e)
        {
            // Taken before OnBarUpdate(e.Price) can lower Lo, because afterwards this test could
            // no longer see that the low moved.
            bool _isNewLo = e.Price < Lo;
            OnBarUpdate(e.Price);
            if (Indicator.TicksPerLevel > 1)
            {
                // A new low shifts every cluster edge, so the merged tables are rebuilt from the
                // tick tables and the maximum trade count and unfinished auction are recomputed;
                // the incremental insert below is skipped for this trade.
                if (_isNewLo)
                {
                    BuildModel();
                    MaxTradesNumber = __getTradesNumbers().Count > 0 ? __getTradesNumbers().Values.Max() : 0;
                    CalcUnfinishedAuction();
                    return;
                }
                // Trades under TradeVolumeFilter add nothing to the clusters, and each accepted
                // trade counts as one.
                if (e.TickVolume >= Indicator.TradeVolumeFilter)
                {
                    InsertTrade(e.Side, GetClusterLow(e.Price), e.TickVolume, 1);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the price has no entry, since TryGetValue leaves the count at its
        /// default.
        /// </summary>
        protected override int GetTradesNumber(double price)
        {
            SortedDictionary<double, int> tradeNumbers;
            if (Indicator.TicksPerLevel > 1)
            {
                tradeNumbers = AggregatedTradesNumbers;
                price = GetClusterLow(price);
            }
            else
            {
                tradeNumbers = TradesNumbers;
            }
            int tradesNumber;
            tradeNumbers.TryGetValue(price, out tradesNumber);
            return tradesNumber;
        }

        /// <summary>
        /// Walks the tick rows in ascending price, summing total, bid and ask volume and trade
        /// counts of all rows that map to the same cluster low, and writes each finished group with
        /// the five-argument InsertTrade. A group is written only when its trade count is above
        /// zero. With tick 0.25, two ticks per level and Lo 100, rows 100.00 (5), 100.25 (3) and
        /// 100.50 (7) give clusters 100.00 with 8 and 100.50 with 7.
        /// </summary>
        private void BuildModel()
        {
            AggregatedRows[(int)TradeSide.Ask].Clear();
            AggregatedRows[(int)TradeSide.Bid].Clear();
            AggregatedRowsBidAsk.Clear();
            AggregatedTradesNumbers.Clear();

            // sum_key starts at 0, so the first row with a positive cluster low opens the first
            // group; a cluster low at or below 0 would be summed into the group kept under 0.
            double sum_key = 0;
            long sum_volume = 0;
            long volume_bid = 0;
            long volume_ask = 0;
            long sum_vbid = 0;
            long sum_vask = 0;
            int sum_ftc = 0;
            int ftc;
            foreach (var item in RowsBidAsk.OrderBy(x => x.Key))
            {
                // TryGetValue writes 0 for a side or trade count the price lacks, so missing
                // entries add nothing.
                Rows[(int)TradeSide.Bid].TryGetValue(item.Key, out volume_bid);
                Rows[(int)TradeSide.Ask].TryGetValue(item.Key, out volume_ask);
                TradesNumbers.TryGetValue(item.Key, out ftc);
                double price = GetClusterLow(item.Key);
                // Rows arrive in ascending order, so a larger cluster low means the running group
                // is complete.
                if (price > sum_key)
                {
                    if (sum_ftc > 0)
                    {
                        InsertTrade(sum_key, sum_volume, sum_vbid, sum_vask, sum_ftc);
                    }
                    sum_key = price;
                    sum_volume = item.Value;
                    sum_vbid = volume_bid;
                    sum_vask = volume_ask;
                    sum_ftc = ftc;
                }
                else
                {
                    sum_volume += item.Value;
                    sum_vbid += volume_bid;
                    sum_vask += volume_ask;
                    sum_ftc += ftc;
                }
            }
            // Writes the last group, which the loop never closes.
            if (sum_ftc > 0)
            {
                InsertTrade(sum_key, sum_volume, sum_vbid, sum_vask, sum_ftc);
            }
        }

        /// <summary>
        /// Adds pre-summed total, bid and ask volume to one cluster; the total also holds
        /// side-less volume, and a side with zero volume gets no key in its side table.
        /// </summary>
        private void InsertTrade(double price, long volume, long vbid, long vask, int trades)
        {
            if (AggregatedRowsBidAsk.ContainsKey(price))
            {
                AggregatedRowsBidAsk[price] += volume;
            }
            else
            {
                AggregatedRowsBidAsk[price] = volume;
            }

            if (vbid > 0)
            {
                if (AggregatedRows[(int)TradeSide.Bid].ContainsKey(price))
                {
                    AggregatedRows[(int)TradeSide.Bid][price] += vbid;
                }
                else
                {
                    AggregatedRows[(int)TradeSide.Bid][price] = vbid;
                }
            }

            if (vask > 0)
            {
                if (AggregatedRows[(int)TradeSide.Ask].ContainsKey(price))
                {
                    AggregatedRows[(int)TradeSide.Ask][price] += vask;
                }
                else
                {
                    AggregatedRows[(int)TradeSide.Ask][price] = vask;
                }
            }

            if (AggregatedTradesNumbers.ContainsKey(price))
            {
                AggregatedTradesNumbers[price] += trades;
            }
            else
            {
                AggregatedTradesNumbers[price] = trades;
            }
        }

        /// <summary>
        /// Adds one trade to a cluster, creating any key the cluster lacks; used for trades that do
        /// not move the low.
        /// </summary>
        private void InsertTrade(TradeSide tradeSide, double price, long volume, int trades)
        {
            if (AggregatedRowsBidAsk.ContainsKey(price))
            {
                AggregatedRowsBidAsk[price] += volume;
            }
            else
            {
                AggregatedRowsBidAsk[price] = volume;
            }

            // Side-less volume only reaches the total row, as in AddVolumeToRows.
            if (tradeSide != TradeSide.NA)
            {
                if (AggregatedRows[(int)tradeSide].ContainsKey(price))
                {
                    AggregatedRows[(int)tradeSide][price] += volume;
                }
                else
                {
                    AggregatedRows[(int)tradeSide][price] = volume;
                }
            }

            if (AggregatedTradesNumbers.ContainsKey(price))
            {
                AggregatedTradesNumbers[price] += trades;
            }
            else
            {
                AggregatedTradesNumbers[price] = trades;
            }
        }

        /// <summary>
        /// Example: tick 0.25, TicksPerLevel 4, Lo 100, price 101.5: the 6-tick offset becomes
        /// cluster 1 by integer division, giving 100 + 1 × 1.0 = 101.0, and prices 101.0 to 101.75
        /// share that key.
        /// </summary>
        public override double GetClusterLow(double price)
        {
            double clusterRange = Indicator.RoundToTickSize(Indicator.__TickSize * Indicator.TicksPerLevel);

            return Indicator.RoundToTickSize(Lo + (int)Math.Round((price - Lo) / Indicator.__TickSize) / Indicator.TicksPerLevel * clusterRange);
        }

        /// <summary>
        /// The next cluster's start less one tick, capped at Hi: for the example above 100 + 2 ×
        /// 1.0 − 0.25 = 101.75, or Hi if the bar is lower, so a bar's top cluster can be shorter.
        /// </summary>
        public override double GetClusterHigh(double price)
        {
            double clusterRange = Indicator.RoundToTickSize(Indicator.__TickSize * Indicator.TicksPerLevel);

            return Math.Min(Indicator.RoundToTickSize(Lo + ((int)Math.Round((price - Lo) / Indicator.__TickSize) / Indicator.TicksPerLevel + 1) * clusterRange - Indicator.__TickSize), Hi);
        }

        public override double GetClusterRange()
        {
            return Indicator.RoundToTickSize(Indicator.__TickSize * Indicator.TicksPerLevel);
        }

        /// <summary>
        /// The merged tables are rebuilt only when TicksPerLevel is above 1; MaxTradesNumber is
        /// then taken from whichever table is in use, before the base refresh runs.
        /// </summary>
        public override void RefreshModel(RefreshModelArgs args)
        {
            if (args.Action.HasFlag(RefreshModelAction.BuildModel))
            {
                if (Indicator.TicksPerLevel > 1)
                {
                    BuildModel();
                }
                MaxTradesNumber = __getTradesNumbers().Count > 0 ? __getTradesNumbers().Values.Max() : 0;
            }
            base.RefreshModel(args);
        }

        /// <summary>
        /// Finds the value area: starting at the cluster with the most volume (POC), it adds the
        /// neighbouring cluster above or below with more volume until va percent of the bar's
        /// volume is covered. VAL is a cluster low and VAH the high of the top cluster taken.
        /// </summary>
        protected override void CalcVA(float va)
        {
            SortedDictionary<double, long> clusters = __getRowsBidAsk();

            if (clusters.Count > 0)
            {
                // va is a percentage: a total of 65 at va 70 gives Math.Round(45.5) = 46.
                long targetVolume = (long)Math.Round(clusters.Sum(kv => kv.Value) / 100.0 * va);

                // OrderByDescending is stable and the clusters come in ascending order, so among
                // equal volumes the lowest price becomes POC.
                POCLevels = clusters.OrderByDescending(x => x.Value).ToList();

                VAL = POCLevels[0].Key;
                POC = POCLevels[0].Key;
                VAH = this.GetClusterHigh(VAL);
                POCVolume = POCLevels[0].Value;

                var keys = clusters.Keys.ToList();
                long accumulatedVolume = POCVolume;
                keys.Sort();
                int lowerIndex;
                int upperIndex = lowerIndex = keys.IndexOf(POC);
                // Levels without volume are stepped over; the loop ends when no level is left on
                // either side.
                while (accumulatedVolume < targetVolume)
                {
                    long lowerVolume = 0;
                    long upperVolume = lowerVolume;
                    if (upperIndex < keys.Count - 1)
                    {
                        upperVolume = clusters[keys[upperIndex + 1]];
                    }
                    else
                    {
                        upperVolume = 0;
                    }
                    if (lowerIndex > 0)
                    {
                        lowerVolume = clusters[keys[lowerIndex - 1]];
                    }
                    else
                    {
                        lowerVolume = 0;
                    }
                    // On equal volume the lower level wins; the upper one is taken anyway once the
                    // lower side has run out. Example: clusters 100:10, 101:30, 102:20, 103:5 with
                    // target 46: POC 101 gives 30, 102 (20) beats 100 (10) and reaches 50, so VAL
                    // is 101 and VAH the high of 102.
                    if (upperVolume > lowerVolume || (lowerIndex == 0 && upperIndex < keys.Count - 1))
                    {
                        upperIndex++;
                        VAH = GetClusterHigh(keys[upperIndex]);
                        accumulatedVolume += upperVolume;
                    }
                    else if (lowerIndex > 0)
                    {
                        lowerIndex--;
                        VAL = keys[lowerIndex];
                        accumulatedVolume += lowerVolume;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Any TicksPerLevel other than 1 hands out the merged tables; the two accessors below
        /// follow the same rule.
        /// </summary>
        protected override SortedDictionary<double, long>[] __getRows()
        {
            if (Indicator.TicksPerLevel != 1)
            {
                return AggregatedRows;
            }
            return Rows;
        }

        protected override SortedDictionary<double, long> __getRowsBidAsk()
        {
            if (Indicator.TicksPerLevel != 1)
            {
                return AggregatedRowsBidAsk;
            }
            return RowsBidAsk;
        }

        protected override SortedDictionary<double, int> __getTradesNumbers()
        {
            if (Indicator.TicksPerLevel != 1)
            {
                return AggregatedTradesNumbers;
            }
            return TradesNumbers;
        }
    }

}
