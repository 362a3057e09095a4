/*
 * Keeps one volume/delta bar per chart bar index, built from incoming trades, and turns them into
 * drawing scales and value ranges for the chart. AddTrade either adds a trade to the current bar
 * or opens a new one whose starting delta chains from the bar at the previous index.
 * PrepareRenderArgs recomputes the volume and delta maxima under Indicator.Sync before Render
 * draws the bars in the requested range. OnCalculateMinMax derives the vertical range from the
 * indicator's mode settings, and RefreshModel passes each bar the previous bar's closing delta in
 * Delta mode.
 */
namespace TelreVan {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class VolumeDeltaBarsBase : VisualBase {
        // bar idx => VolumeDeltaBar
        private Dictionary<int, IVolumeDeltaBar> bars;
        private int maxVolume;
        private int maxAbsDelta;
        private int maxBidAskVolume;
        /// <summary>
        /// The bar last created by AddTrade; later trades with the same StopBarIdx go into it, and
        /// the current-bar properties below read from it.
        /// </summary>
        private VolumeDeltaBarBase currentBar;

        /// <summary>
        /// Subclasses build the concrete bar here; delta is its opening delta. In this class only
        /// AddTrade calls it.
        /// </summary>
        public abstract VolumeDeltaBarBase CreateVolumeDeltaBar(VolumeDeltaBarsBase owner, int delta, int barIdx);

        public Dictionary<int, IVolumeDeltaBar> Bars {
            get {
                return this.bars;
            }
            private set {
                this.bars = value;
            }
        }

        /// <summary>
        /// Highest key in Bars, found by scanning all keys on each call, or -1 when there are no
        /// bars.
        /// </summary>
        public int CurrentBarIdx {
            get {
                if (Enumerable.Count<KeyValuePair<int, IVolumeDeltaBar>>(this.Bars) <= 0) {
                    return -1;
                }
                return Enumerable.Max(this.Bars.Keys);
            }
        }

        public int MaxVolume {
            get {
                return this.maxVolume;
            }
            private set {
                this.maxVolume = value;
            }
        }

        public int MaxAbsDelta {
            get {
                return this.maxAbsDelta;
            }
            private set {
                this.maxAbsDelta = value;
            }
        }

        public int MaxBidAskVolume {
            get {
                return this.maxBidAskVolume;
            }
            private set {
                this.maxBidAskVolume = value;
            }
        }

        /// <summary>
        /// This and the current-bar readers below return 0 until the first trade creates
        /// currentBar.
        /// </summary>
        public int TotalVolume {
            get {
                if (this.currentBar == null) {
                    return 0;
                }
                return this.currentBar.Volume;
            }
        }

        public int IcebergVolume {
            get {
                if (this.currentBar == null) {
                    return 0;
                }
                return this.currentBar.IcebergVolume;
            }
        }

        public int Volume(TradeSide side) {
            if (this.currentBar == null) {
                return 0;
            }
            return this.currentBar.VolumeBySide(side);
        }

        public int Delta {
            get {
                if (this.currentBar != null) {
                    // In Cumulative mode the carried-in OpenDelta is added, e.g. Delta 40 on
                    // OpenDelta 100 gives 140; other modes show only the bar's own delta.
                    if (((IVolumeDeltaIndicator)this.Indicator).DeltaMode != DeltaMode.Cumulative) {
                        return this.currentBar.Delta;
                    }
                    return this.currentBar.Delta + this.currentBar.OpenDelta;
                }
                return 0;
            }
        }

        public int ChartDelta {
            get {
                if (((IVolumeDeltaIndicator)this.Indicator).DeltaMode != DeltaMode.Histogram) {
                    return this.Delta;
                }
                // Histogram mode shows delta as a height, so the sign is dropped.
                return Math.Abs(this.Delta);
            }
        }

        public VolumeDeltaBarsBase(IIndicator Indicator)
            : base(Indicator, null) {
            // Starts with no bars; CurrentBarIdx is -1 until AddTrade runs.
            this.Bars = new Dictionary<int, IVolumeDeltaBar>();
        }

        public void RefreshModel(RefreshModelArgs args) {
            foreach (KeyValuePair<int, IVolumeDeltaBar> keyValuePair in this.Bars) {
                // The mode check runs for each entry, so outside Delta mode the loop refreshes no
                // bar.
                if (((IVolumeDeltaIndicator)this.Indicator).VolumeDeltaMode == VolumeDeltaMode.Delta) {
                    IVolumeDeltaBar volumeDeltaBar;
                    // The previous index's closing delta is passed in as close; a missing bar at
                    // Key - 1 gives 0.
                    int close = this.Bars.TryGetValue(keyValuePair.Key - 1, out volumeDeltaBar) ? volumeDeltaBar.Delta + volumeDeltaBar.OpenDelta : 0;
                    ((VolumeDeltaBarBase)keyValuePair.Value).RefreshModel(args, close);
                }
            }
        }

        public override void Clear() {
            base.Clear();
            this.Bars.Clear();
            // The maxima go back to 0 here; PrepareRenderArgs recomputes them before the next
            // draw.
            this.MaxAbsDelta = 0;
            this.MaxBidAskVolume = 0;
            this.MaxVolume = 0;
        }

        public void AddTrade(Trade trade, bool endOfReconstructedTrade) {
            // A new bar is opened only when the trade's StopBarIdx differs from the current bar's
            // index.
            if (this.currentBar != null && this.currentBar.VolumeBar.BarIdx == trade.StopBarIdx) {
                this.currentBar.AddVolume(trade);
            }
            else {
                int delta;
                // With CumulateSession on, the first bar of a session starts at delta 0 instead of
                // carrying the previous bar's value.
                if (((IVolumeDeltaIndicator)this.Indicator).CumulateSession && this.Indicator.__IsFirstBarOfSession) {
                    delta = 0;
                }
                else {
                    IVolumeDeltaBar volumeDeltaBar;
                    // The new bar opens where the previous index closed (its Delta plus
                    // OpenDelta), which chains the running delta across bars; a gap at StopBarIdx
                    // - 1 restarts it at 0.
                    delta = this.Bars.TryGetValue(trade.StopBarIdx - 1, out volumeDeltaBar) ? volumeDeltaBar.Delta + volumeDeltaBar.OpenDelta : 0;
                }
                this.currentBar = this.CreateVolumeDeltaBar(this, delta, trade.StopBarIdx);
                this.currentBar.AddVolume(trade);
                // The indexer replaces any bar already stored at this index.
                this.Bars[trade.StopBarIdx] = this.currentBar;
            }
        }

        public override void Render(RenderArgs e) {
            base.Render(e);
            // The range is inclusive; indices with no bar are skipped.
            for (int index = e.FromIndex; index <= e.ToIndex; ++index) {
                IVolumeDeltaBar volumeDeltaBar;
                if (this.Bars.TryGetValue(index, out volumeDeltaBar)) {
                    // Only the bar at ToIndex renders while holding Indicator.Sync; earlier bars
                    // render without the lock.
                    if (index != e.ToIndex) {
                        ((VolumeDeltaBarBase)volumeDeltaBar).Render(e);
                    }
                    else {
                        lock (this.Indicator.Sync) {
                            ((VolumeDeltaBarBase)volumeDeltaBar).Render(e);
                        }
                    }
                }
            }
        }

        public override void PrepareRenderArgs(RenderArgs e) {
            base.PrepareRenderArgs(e);
            // The maxima scan runs while holding Indicator.Sync, the same lock Render takes for
            // the last bar.
            lock (this.Indicator.Sync)
                this.CalculateMaxValues(e);
            // Slots 0 and 1 of both arrays default to MaxVolume; outside Volume mode nothing else
            // changes.
            e.MaxValue[0] = e.MaxColorValue[0] = e.MaxValue[1] = e.MaxColorValue[1] = this.MaxVolume;
            if (((IVolumeDeltaIndicator)this.Indicator).VolumeDeltaMode != VolumeDeltaMode.Volume) {
                return;
            }
            if (((IVolumeDeltaIndicator)this.Indicator).VolumeColorCode == VolumeColorCode.UpDown) {
                // Total alignment scales color by total bar volume; other alignments draw bid and
                // ask apart, so they scale by the larger single side.
                e.MaxColorValue[(int)((IVolumeDeltaIndicator)this.Indicator).VolumeColorCode] = ((IVolumeDeltaIndicator)this.Indicator).VolumeAlign == VolumeAlign.Total ? this.MaxVolume : this.MaxBidAskVolume;
            }
            else if (((IVolumeDeltaIndicator)this.Indicator).VolumeColorCode == VolumeColorCode.Delta) {
                e.MaxColorValue[(int)((IVolumeDeltaIndicator)this.Indicator).VolumeColorCode] = this.MaxAbsDelta;
            }
            // The extreme value sits one above the color maximum, e.g. a MaxVolume of 500 in Total
            // alignment gives 501.
            e.ExtremeValue[(int)((IVolumeDeltaIndicator)this.Indicator).VolumeColorCode] = e.MaxColorValue[(int)((IVolumeDeltaIndicator)this.Indicator).VolumeColorCode] + 1L;
        }

        private void CalculateMaxValues(RenderArgs args) {
            Dictionary<int, IVolumeDeltaBar> scannedBars = null;
            // All scans every bar; in Delta mode every bar is scanned too, and only Chart (visible bars) in
            // Volume mode limits the scan to the adjusted visible range. Any other case leaves the
            // scannedBars null and all maxima 0.
            if (((IVolumeDeltaIndicator)this.Indicator).BarMaxValue != BarMaxValue.All) {
                if (((IVolumeDeltaIndicator)this.Indicator).VolumeDeltaMode == VolumeDeltaMode.Delta) {
                    scannedBars = this.Bars;
                }
                else if (((IVolumeDeltaIndicator)this.Indicator).BarMaxValue == BarMaxValue.Chart) {
                    scannedBars = Enumerable.ToDictionary<KeyValuePair<int,IVolumeDeltaBar>,int,IVolumeDeltaBar>(Enumerable.Where<KeyValuePair<int, IVolumeDeltaBar>>(this.Bars, x => {
                        if (x.Key >= args.FromIndexAdjusted)
                            return x.Key <= args.ToIndexAdjusted;
                        return false;
                    }), x => x.Key, x => x.Value);
                }
            }
            else {
                scannedBars = this.Bars;
            }
            // The maxima reset before scanning, so an empty or null selection leaves them all at
            // 0.
            this.MaxAbsDelta = 0;
            this.MaxBidAskVolume = 0;
            this.MaxVolume = 0;
            if (scannedBars == null || scannedBars.Count <= 0)
                return;
            List<IVolumeDeltaBar> list = Enumerable.ToList<IVolumeDeltaBar>(scannedBars.Values);
            // Sorting ascending and taking the last element yields the largest volume.
            this.MaxVolume = Enumerable.Last<IVolumeDeltaBar>(Enumerable.OrderBy<IVolumeDeltaBar,int>(list, x => x.Volume)).Volume;
            // Ask and bid maxima can come from different bars, e.g. ask 300/bid 100 and ask 50/bid
            // 400 give 400.
            this.MaxBidAskVolume = Math.Max(Enumerable.Last<IVolumeDeltaBar>(Enumerable.OrderBy<IVolumeDeltaBar,int>(list, x => x.VolumeBySide(TradeSide.Ask))).VolumeBySide(TradeSide.Ask), Enumerable.Last<IVolumeDeltaBar>(Enumerable.OrderBy<IVolumeDeltaBar,int>(list, x => x.VolumeBySide(TradeSide.Bid))).VolumeBySide(TradeSide.Bid));
            // Bars sort by absolute delta but the last bar's signed Delta is taken, so Abs is
            // applied again, e.g. deltas 50 and -80 give 80.
            this.MaxAbsDelta = Math.Abs(Enumerable.Last<IVolumeDeltaBar>(Enumerable.OrderBy<IVolumeDeltaBar,int>(list, x => Math.Abs(x.Delta))).Delta);
        }

        /// <summary>
        /// Walks the inclusive index range and writes the result to Indicator.__MinValue and
        /// __MaxValue. The bounds start at the opposite extremes, so the first matching bar sets
        /// them; a range with no bars, or settings that match no branch, leaves max at
        /// double.MinValue and min at double.MaxValue.
        /// </summary>
        public void OnCalculateMinMax(int fromIndex, int toIndex) {
            double max = double.MinValue;
            double min = double.MaxValue;
            for (int index = fromIndex; index <= toIndex; ++index) {
                IVolumeDeltaBar volumeDeltaBar;
                if (this.Bars.TryGetValue(index, out volumeDeltaBar)) {
                    if (((IVolumeDeltaIndicator)this.Indicator).VolumeDeltaMode == VolumeDeltaMode.Volume) {
                        // Total and Stacked both go to the else branch, which draws from zero up
                        // to total volume.
                        if (((IVolumeDeltaIndicator)this.Indicator).VolumeAlign != VolumeAlign.Total && ((IVolumeDeltaIndicator)this.Indicator).VolumeAlign != VolumeAlign.Stacked) {
                            // Opposite alignment draws ask above zero and bid below it, e.g. ask
                            // 200 and bid 150 give max 200 and min -150.
                            if (((IVolumeDeltaIndicator)this.Indicator).VolumeAlign == VolumeAlign.Opposite) {
                                if (((IVolumeDeltaIndicator)this.Indicator).VolumeMode == VolumeMode.Both || ((IVolumeDeltaIndicator)this.Indicator).VolumeMode == VolumeMode.Volume) {
                                    max = Math.Max(max, (double)volumeDeltaBar.VolumeBySide(TradeSide.Ask));
                                    min = Math.Min(min, (double)-volumeDeltaBar.VolumeBySide(TradeSide.Bid));
                                }
                                else if (((IVolumeDeltaIndicator)this.Indicator).VolumeMode == VolumeMode.Icebergs) {
                                    max = Math.Max(max, (double)volumeDeltaBar.IcebergVolumeBySide(TradeSide.Ask));
                                    min = Math.Min(min, (double)-volumeDeltaBar.IcebergVolumeBySide(TradeSide.Bid));
                                }
                            }
                        }
                        else {
                            max = Math.Max(max, (double)volumeDeltaBar.Volume);
                            // Forcing min to 0 keeps the baseline at zero however small the bars
                            // are.
                            min = 0.0;
                        }
                    }
                    else if (((IVolumeDeltaIndicator)this.Indicator).VolumeDeltaMode == VolumeDeltaMode.Delta) {
                        if (((IVolumeDeltaIndicator)this.Indicator).DeltaMode == DeltaMode.Histogram) {
                            // Histogram mode draws delta as a size, so the top is the larger magnitude
                            // of DeltaHi and DeltaLo, e.g. Hi 120 and Lo -300 give 300.
                            int absDelta = Math.Abs(volumeDeltaBar.DeltaHi);
                            int absDeltaLo = Math.Abs(volumeDeltaBar.DeltaLo);
                            if (absDelta < absDeltaLo)
                                absDelta = absDeltaLo;
                            max = Math.Max(max, (double)absDelta);
                            min = 0.0;
                        }
                        else if (((IVolumeDeltaIndicator)this.Indicator).DeltaMode == DeltaMode.Candles) {
                            // Candles mode uses the bar's own delta high and low, without
                            // OpenDelta.
                            max = Math.Max(max, (double)volumeDeltaBar.DeltaHi);
                            min = Math.Min(min, (double)volumeDeltaBar.DeltaLo);
                        }
                        else if (((IVolumeDeltaIndicator)this.Indicator).DeltaMode == DeltaMode.Cumulative) {
                            // Cumulative mode shifts the bar's high and low by OpenDelta, e.g.
                            // OpenDelta 100 with DeltaHi 30 and DeltaLo -50 gives max 130 and min
                            // 50.
                            max = Math.Max(max, (double)(volumeDeltaBar.OpenDelta + volumeDeltaBar.DeltaHi));
                            min = Math.Min(min, (double)(volumeDeltaBar.OpenDelta + volumeDeltaBar.DeltaLo));
                        }
                    }
                }
            }
            this.Indicator.__MinValue = min;
            this.Indicator.__MaxValue = max;
        }
    }
}
