/*
 * Builds one session's volume-at-price rows in two ways: from live executions through AddVolume,
 * or from whole bars through AddBar. It keeps four series keyed by bar index: POC, VAH, VAL and
 * cumulative delta. Both add paths create a bar's slots and set the three price series to 0.
 * RefreshModel computes the value area over all rows and writes it only into the slot with the
 * highest bar index, so earlier slots keep what they held while they were latest. An add call must
 * come before RefreshModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreVan {
    /// <summary>
    /// Session that stores Volume at price rows
    /// </summary>
    public class SessionBase : FootprintBarBase, ISession  {
        /// <summary>
        /// Each series is keyed by bar index, and SortedDictionary keeps the keys ascending.
        /// </summary>
        private SortedDictionary<int, double> pocs;
        private SortedDictionary<int, double> vahs;
        private SortedDictionary<int, double> vals;
        private SortedDictionary<int, Int64> deltasCumulative;

        public SortedDictionary<int, double> POCs 
        {
            get { return pocs; }
            protected set { pocs = value; }
        }

        public SortedDictionary<int, double> VAHs
        {
            get { return vahs; }
            protected set { vahs = value; }
        }

        public SortedDictionary<int, double> VALs
        {
            get { return vals; }
            protected set { vals = value; }
        }

        public SortedDictionary<int, long> DeltasCumulative
        {
            get { return deltasCumulative; }
            protected set { deltasCumulative = value; }
        }

        public SessionBase(IFootprintIndicator Indicator, IVisual Owner, int barIdx) : 
            base(Indicator, Owner,barIdx,null, false)
        {
            pocs = new SortedDictionary<int, double>();
            vahs = new SortedDictionary<int, double>();
            vals = new SortedDictionary<int, double>();
            deltasCumulative = new SortedDictionary<int, Int64>();
        }

        public override object GetBoundsDx()
        {
            return null;
        }

        public override void RefreshModel(RefreshModelArgs args)
        {
            CalcVA(((IFootprintIndicator) Indicator).SessionVAPercentage);
            
            // Keys.Max() throws InvalidOperationException on an empty dictionary. POCs, VAHs and
            // VALs share their keys because both add paths set all three together.
            int max = POCs.Keys.Max();
            POCs[max] = POC;
            VAHs[max] = VAH;
            VALs[max] = VAL;
        }

        public void AddVolume(ExecutionEventArgs e, int barIdx)
        {
            OnBarUpdate(e.Price);
            AddVolumeToRows(e);
            // Bid-side volume is subtracted and volume on any other side is added, so a bid of 15
            // gives -15.
            Int64 order_delta = (e.Side == TradeSide.Bid ? -e.TickVolume : e.TickVolume);
            
            // A new bar index starts from the cumulative value at the highest existing key. For
            // example, 200 at bar 6 seeds bar 7 with 200, and an ask of 15 then makes it 215.
            if (!DeltasCumulative.ContainsKey(barIdx))
                DeltasCumulative[barIdx] = (DeltasCumulative.Count > 0 ? DeltasCumulative[DeltasCumulative.Keys.Max()] : 0);
            
            DeltasCumulative[barIdx] += order_delta;

            // Existing slots are left alone so a later execution in the same bar doesn't zero
            // values that RefreshModel wrote.
            if (POCs.ContainsKey(barIdx))
                return;

            POCs[barIdx] = 0;
            VAHs[barIdx] = 0;
            VALs[barIdx] = 0;
        }

        public void AddBar(FootprintBarBase bar)
        {
            OnBarUpdate(bar.Hi);
            OnBarUpdate(bar.Lo);

            if (bar.SellVolumes.Count <= 0 && bar.BuyVolumes.Count <= 0)
            {
                //Case where - for some reason - sellvolumes & buyvolumes are not tracked
                foreach (KeyValuePair<double, long> kvp in bar.Volumes)
                {
                    // Without side dictionaries, totals go straight into RowsBidAsk and are summed
                    // with any volume already at that price.
                    if (RowsBidAsk.ContainsKey(kvp.Key))
                        RowsBidAsk[kvp.Key] += kvp.Value;
                    else
                        RowsBidAsk[kvp.Key] = kvp.Value;
                }
            }
            else
            {
                foreach (KeyValuePair<double, long> kvp in bar.SellVolumes)
                    AddVolumeToRows(new ExecutionEventArgs
                    {
                        BarIdx = bar.BarIdx,
                        Price = kvp.Key,
                        TickVolume = kvp.Value,
                        Side = TradeSide.Bid
                    });

                foreach (KeyValuePair<double, long> kvp in bar.BuyVolumes)
                    AddVolumeToRows(new ExecutionEventArgs
                    {
                        BarIdx = bar.BarIdx,
                        Price = kvp.Key,
                        TickVolume = kvp.Value,
                        Side = TradeSide.Ask
                    });

                // Side-less volume at a price is what the bar's total row holds beyond its bid and
                // ask, and is added without a side, as AddVolume does live.
                foreach (KeyValuePair<double, long> kvp in bar.Volumes)
                {
                    bar.SellVolumes.TryGetValue(kvp.Key, out long bidVolume);
                    bar.BuyVolumes.TryGetValue(kvp.Key, out long askVolume);
                    // For example, a total of 100 with sell 40 and buy 50 adds a side-less 10.
                    // When the sides add up to the total, nothing is added.
                    if (kvp.Value != bidVolume + askVolume)
                        AddVolumeToRows(new ExecutionEventArgs
                        {
                            BarIdx = bar.BarIdx,
                            Price = kvp.Key,
                            TickVolume = kvp.Value - bidVolume - askVolume
                        });
                }
            }

            // Add throws ArgumentException if the bar index is already present, so each bar can be
            // added only once. The running total comes only from bar index minus one, or 0 if that
            // key is absent. For example, 120 at bar 4 plus a delta of -30 gives 90 at bar 5.
            DeltasCumulative.Add(bar.BarIdx, (DeltasCumulative.ContainsKey(bar.BarIdx - 1) ? DeltasCumulative[bar.BarIdx - 1] : 0) + bar.Delta);

            POCs[bar.BarIdx] = 0;
            VAHs[bar.BarIdx] = 0;
            VALs[bar.BarIdx] = 0;

            bar.AssignSession(this);
        }


        /// <summary>
        /// CalcBounds does nothing, the popup text is empty, and IsInside always returns false.
        /// </summary>
        public override void CalcBounds(RenderArgs e)
        {
        }

        public override string ToPopupString()
        {
            return string.Empty;
        }

        public override bool IsInside(int x, int y)
        {
            return false;
        }

    }

}
