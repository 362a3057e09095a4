using System;
using SharpDX;
using SharpDX.Direct2D1;

namespace TelreVan
{
    /// <summary>
    /// Contains volume and delta information
    /// </summary>
    public abstract class VolumeDeltaBarBase : IVolumeDeltaBar
    {
        public IVolumeDeltaIndicator Indicator
        {
            get
            {
                return this.ownerIndicator;
            }
        }

        public VolumeBarBase VolumeBar
        {
            get; protected set;
        }

        public int Volume
        {
            get { return this.VolumeBar.Volume; }
        }

        public int VolumeBySide(TradeSide side)
        {
            return this.VolumeBar.VolumeBySide(side);
        }

        public int IcebergVolume
        {
            get { return this.VolumeBar.IcebergVolume; }
        }

        public int IcebergVolumeBySide(TradeSide side)
        {
            return this.VolumeBar.IcebergVolumeBySide(side);
        }

        protected DeltaCandleBase deltaCandle;

        /// <summary>
        /// The delta candle's Close holds the running delta set through AddVolume, truncated to
        /// int.
        /// </summary>
        public int Delta
        {
            get { return (int)this.deltaCandle.Close; }
        }

        public int OpenDelta
        {
            get { return this.deltaCandle.OpenDelta; }
        }

        public int DeltaHi
        {
            get { return (int)this.deltaCandle.Hi; }
        }

        public int DeltaLo
        {
            get { return (int)this.deltaCandle.Lo; }
        }

        private readonly IVolumeDeltaIndicator ownerIndicator;

        protected bool isFirstBarOfSession;

        public VolumeDeltaBarBase(IVolumeDeltaIndicator Indicator)
        {
            this.ownerIndicator = Indicator;
            this.isFirstBarOfSession = Indicator.__IsFirstBarOfSession;
        }

        public void AddVolume(Trade trade)
        {
            this.VolumeBar.AddVolume(trade);

            // Passes the bar's ask-minus-bid volume to the candle after every trade. Example: ask
            // 12, bid 9 gives 3.
            this.deltaCandle.OnBarUpdate(Convert.ToDouble(this.VolumeBar.VolumeBySide(TradeSide.Ask) - this.VolumeBar.VolumeBySide(TradeSide.Bid)));
        }

        public void RefreshModel(RefreshModelArgs args, int openDelta)
        {
            // With session cumulation on, the first bar of a session restarts from 0 rather than
            // carrying openDelta over.
            this.deltaCandle.OpenDelta = this.Indicator.CumulateSession && this.isFirstBarOfSession ? 0 : openDelta;
        }

        /// <summary>
        /// Main rendering method for indvidual VolumeDeltaBar
        /// </summary>
        /// <param name="e"></param>
        public void Render(RenderArgs e)
        {
            // Modes other than Volume or Delta draw nothing.
            if (this.Indicator.VolumeDeltaMode == VolumeDeltaMode.Volume)
            {
                this.VolumeBar.Render(e);
            }
            else if (this.Indicator.VolumeDeltaMode == VolumeDeltaMode.Delta)
            {
                this.deltaCandle.Render(e);
            }
        }
    }

    /// <summary>
    /// Contains orderflow information for a bar
    /// </summary>
    public abstract class OrderflowBarBase
    {
        private readonly IIndicator indicator;
        private int barIdx;
        private double open;
        private double close;

        protected VolumeDeltaBarsBase owner;
        protected int[] volume;
        protected int[] iceberg;

        public IIndicator Indicator { get { return this.indicator; } }
        /// <summary>
        /// Bar index
        /// </summary>
        public int BarIdx { get { return this.barIdx; } private set { this.barIdx = value; } }
        /// <summary>
        /// Open price of bar
        /// </summary>
        public double Open { get { return this.open; } private set { this.open = value; } }
        /// <summary>
        /// Close price of bar
        /// </summary>
        public double Close { get { return this.close; } private set { this.close = value; } }
        /// <summary>
        /// Total volume
        /// </summary>
        public int Volume { get { return this.volume[(int)TradeSide.Ask] + this.volume[(int)TradeSide.Bid]; } }
        /// <summary>
        /// Volume of side
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        public int VolumeBySide(TradeSide side) { return this.volume[(int)side]; }

        /// <summary>
        /// Total volume of icebergs
        /// </summary>
        public int IcebergVolume { get { return this.iceberg[(int)TradeSide.Ask] + this.iceberg[(int)TradeSide.Bid]; } }
        /// <summary>
        /// Volume of icebergs by side
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        public int IcebergVolumeBySide(TradeSide side) { return this.iceberg[(int)side]; }

        /// <summary>
        /// Bar's delta
        /// </summary>
        public int Delta { get { return this.volume[(int)TradeSide.Ask] - this.volume[(int)TradeSide.Bid]; } }

        /// <summary>
        /// Default initialization
        /// </summary>
        /// <param name="Indicator"></param>
        /// <param name="owner"></param>
        /// <param name="barIdx"></param>
        public OrderflowBarBase(IIndicator Indicator, VolumeDeltaBarsBase owner, int barIdx)
        {
            // Indexed by (int)TradeSide, so Ask and Bid must map to 0 and 1. NA is skipped in
            // AddVolume.
            this.volume = new int[2] { 0, 0 };
            this.iceberg = new int[2] { 0, 0 };

            this.indicator = Indicator;
            this.owner = owner;

            this.BarIdx = barIdx;
        }

        /// <summary>
        /// Adds volume to the bar
        /// </summary>
        /// <param name="trade"></param>
        public virtual void AddVolume(Trade trade)
        {
            if (trade.Side != TradeSide.NA)
            {
                // On 1-tick charts with reconstruction, each trade already holds the running
                // totals, so it replaces the values instead of adding to them.
                if (((IVolumeDeltaIndicator)this.Indicator).ReconstructTape && this.Indicator.Is1TickChart)
                {
                    this.volume[(int)trade.Side] = trade.Volume;
                    this.iceberg[(int)trade.Side] = trade.IcebergVolume;
                }
                else
                {
                    this.volume[(int)trade.Side] += trade.Volume;
                    this.iceberg[(int)trade.Side] += trade.IcebergVolume;
                }

                // Zero means no open price yet, so a real open price of 0 would be overwritten by
                // the next trade.
                if (this.Open == 0)
                {
                    this.Open = trade.StartPrice;
                }
                // Close follows the stop price of the last trade added.
                this.Close = trade.StopPrice;
            }
        }
    }

    /// <summary>
    /// Contains visual information about delta bars
    /// </summary>
    public abstract class DeltaCandleBase : CandleBase
    {
        private int openDelta;
        /// <summary>
        /// Openning Delta
        /// </summary>
        public int OpenDelta { get { return this.openDelta; } set { this.openDelta = value; } }

        /// <summary>
        /// Builds DeltaCandle in common mode
        /// </summary>
        /// <param name="Indicator">Base indicator</param>
        public DeltaCandleBase(IIndicator Indicator, int delta, int barIdx) : base(Indicator, null) { this.OpenDelta = delta; this.BarIdx = barIdx; }

        /// <summary>
        /// Builds DeltaCandle in optimized render mode
        /// </summary>
        /// <param name="Indicator">Base indicator</param>
        /// <param name="owner">Owner visual object</param>
        public DeltaCandleBase(IIndicator Indicator, IVisual owner, int delta, int barIdx) : base(Indicator, owner) { this.OpenDelta = delta; this.BarIdx = barIdx; }

        /// <summary>
        /// Renders the DeltaCandle
        /// </summary>
        /// <param name="e">Render args</param>
        public override void Render(RenderArgs e)
        {
            if (((IVolumeDeltaIndicator)this.Indicator).DeltaMode == DeltaMode.Histogram)
            {
                this.RenderHistogram(e);
            }
            else if (((IVolumeDeltaIndicator)this.Indicator).DeltaMode == DeltaMode.Candles || ((IVolumeDeltaIndicator)this.Indicator).DeltaMode == DeltaMode.Cumulative)
            {
                // Bounds are computed before drawing a candle, but not before the histogram.
                this.CalcBounds(e);
                this.RenderCandle(e);
            }
        }

        /// <summary>
        /// Call to render bar histogram
        /// </summary>
        /// <param name="e"></param>
        public abstract void RenderHistogram(RenderArgs e);

        /// <summary>
        /// Call to render candlesticks histogram
        /// </summary>
        /// <param name="e"></param>
        public abstract void RenderCandle(RenderArgs e);
    }

    /// <summary>
    /// Contains visual information about volume bars
    /// </summary>
    public abstract class VolumeBarBase : OrderflowBarBase
    {
        /// <summary>
        /// Builds VolumeBar in common mode
        /// </summary>
        /// <param name="Indicator">Base indicator</param>
        /// <param name="owner">Owner bars</param>
        public VolumeBarBase(IIndicator Indicator, VolumeDeltaBarsBase owner, int barIdx)
            : base(Indicator, owner, barIdx)
        { }

        /// <summary>
        /// Renders the volume bar
        /// </summary>
        /// <param name="e">Render args</param>
        public void Render(RenderArgs e)
        {
            if (((IVolumeDeltaIndicator)this.Indicator).VolumeAlign == VolumeAlign.Total)
            {
                this.RenderTotal(e);
            }
            else if (((IVolumeDeltaIndicator)this.Indicator).VolumeAlign == VolumeAlign.Stacked)
            {
                this.RenderStacked(e);
            }
            else if (((IVolumeDeltaIndicator)this.Indicator).VolumeAlign == VolumeAlign.Opposite)
            {
                // Opposite alignment splits further by VolumeMode; Both draws volume first, then
                // icebergs over it.
                if (((IVolumeDeltaIndicator)this.Indicator).VolumeMode == VolumeMode.Both)
                {
                    this.RenderOpposite(e);
                    this.RenderIcebergsOpposite(e);
                }
                else if (((IVolumeDeltaIndicator)this.Indicator).VolumeMode == VolumeMode.Volume)
                {
                    this.RenderOpposite(e);
                }
                else if (((IVolumeDeltaIndicator)this.Indicator).VolumeMode == VolumeMode.Icebergs)
                {
                    this.RenderIcebergsOpposite(e);
                }
            }
        }

        /// <summary>
        /// Renders the bars as regular bars for side "Stacked"
        /// </summary>
        /// <param name="e"></param>
        public abstract void RenderStacked(RenderArgs e);

        /// <summary>
        /// Renders the bars as regular bars for side "Opposite"
        /// </summary>
        /// <param name="e"></param>
        public abstract void RenderOpposite(RenderArgs e);

        /// <summary>
        /// Renders the bars as regular bars for side "Total"
        /// </summary>
        /// <param name="e"></param>
        public abstract void RenderTotal(RenderArgs e);

        /// <summary>
        /// Renders the iceberg bars as regular bars for side "Opposite"
        /// </summary>
        /// <param name="e"></param>
        public abstract void RenderIcebergsOpposite(RenderArgs e);
    }
}
