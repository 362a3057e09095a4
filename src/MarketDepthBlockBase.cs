/*
 * Tracks one resting order-book volume at a price and side over a run of bars, chained to the
 * earlier block at that price through LeftBlock and RightBlock and registered with its owner per
 * bar. Each volume change goes through SetVolume, which either folds the block into an equal left
 * block on the same side or stores the volume and recomputes the Migration flags against the left
 * block and the opening volume.
 */
using System;
using System.Drawing;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;

namespace TelreVan
{
    public abstract class MarketDepthBlockBase : IMarketDepthBlock, IModelItem, ISimpleVisual
    {
        public static readonly int LC_MARKER_SIZE = 6;

        /// <summary>
        /// Shared by all blocks; each constructor increments it and takes the result as Id, so ids
        /// rise in creation order.
        /// </summary>
        protected static long PriorId = 0;

        protected IMarketDepthIndicator Indicator;
        protected MarketDepthBaseMVC owner;

        /// <summary>
        /// Highest volume SetVolume has stored; shown in the popup text.
        /// </summary>
        protected double maxVolume;
        /// <summary>
        /// Volume at creation, the base that Delta is measured from.
        /// </summary>
        protected double openVolume;
        private long renderIteration;

        public bool Refreshed { get; protected set; }
        public long Id { get; private set; }
        public MarketDepthBlockDescriptor Descriptor { get; protected set; }
        public IMarketDepthBlock LeftBlock { get; set; }
        public IMarketDepthBlock RightBlock { get; set; }
        public bool IsLive { get; set; }
        public long Volume => Descriptor.Volume;
        /// <summary>
        /// Change since creation, e.g. opened at 200 and now 150 gives −50.
        /// </summary>
        public int Delta => (int)(Volume - openVolume);
        public Migration Migration { get; protected set; }

        public object Bounds { get; protected set; }

        public long RenderIteration
        {
            get
            {
                return renderIteration;
            }
            protected set
            {
                renderIteration = value;
            }
        }

        public MarketDepthBlockBase(IMarketDepthIndicator Indicator, MarketDepthBaseMVC owner, QuoteEventArgs e, IMarketDepthBlock leftBlock)
        {
            PriorId += 1;
            Id = PriorId;
            this.Indicator = Indicator;
            this.owner = owner;
            Descriptor = new MarketDepthBlockDescriptor(e.Side, e.BarIdx, e.Price, e.Volume, e.Time);
            openVolume = Descriptor.Volume;
            IsLive = true;

            LeftBlock = leftBlock;
            // Links both ways so the left block can reach this one as its right neighbour.
            if (leftBlock != null)
            {
                leftBlock.RightBlock = this;
            }

            owner.AddBlock(this, e.BarIdx);

            // Called after registration, so an equal-volume left block on the same side can absorb
            // this new block at once.
            SetVolume(Descriptor.Volume, DateTime.MinValue);
        }

        protected abstract void CalcBounds(RenderArgs args);

        private void __CalcMigration()
        {
            Migration = Migration.None;

            // first check left block
            if (LeftBlock != null)
            {
                // On the same side only the difference counts; across sides the whole volume
                // counts as added. Example: left 100, this 150, AddedVolumeFilter 30: the delta of
                // 50 sets LeftAdded.
                long leftDelta = (Descriptor.Side == LeftBlock.Descriptor.Side) ? Volume - LeftBlock.Volume : Volume;
                if (leftDelta >= Indicator.AddedVolumeFilter)
                {
                    Migration |= Migration.LeftAdded;
                }
                // removed
                else if (leftDelta < 0 && Math.Abs(leftDelta) >= Indicator.RemovedVolumeFilter)
                {
                    Migration |= Migration.LeftRemoved;
                }
            }

            // update current state
            if (Delta >= Indicator.AddedVolumeFilter)
            {
                Migration |= Migration.Added; // added
            }
            else if (Delta < 0 && Math.Abs(Delta) >= Indicator.RemovedVolumeFilter)
            {
                Migration |= Migration.Removed; // removed
            }
        }

        public void SetVolume(long value, DateTime time)
        {
            // left block has the same volume and side: merge into it
            if (LeftBlock != null && LeftBlock.Volume == value && LeftBlock.Descriptor.Side == Descriptor.Side)
            {
                ((MarketDepthBlockBase)LeftBlock).IsLive = true;
                // The left block takes over this block's end bar and time, so it stretches over
                // the span this block would have covered.
                LeftBlock.Descriptor.StopBarIdx = Descriptor.StopBarIdx;
                LeftBlock.Descriptor.StopTime = Descriptor.StopTime;
                owner.RemoveBlock(this);
                // RemoveBlock drops a bar left empty, so AddBlock brings the slot back if needed.
                owner.AddBlock(LeftBlock, LeftBlock.Descriptor.StopBarIdx);
            }
            else
            {
                Descriptor.Volume = value;
                Descriptor.StopTime = time;

                if (value > maxVolume) maxVolume = value;

                __CalcMigration();
            }
        }

        /// <summary>
        /// With holdHigherVolume a drop is ignored, and an unchanged volume is always ignored, so
        /// only real changes reach SetVolume and can merge blocks.
        /// </summary>
        public void Update(long volume, DateTime time, bool holdHigherVolume)
        {
            if (volume < Volume && holdHigherVolume)
            { }
            else if (volume != Volume)
            {
                SetVolume(volume, time);
            }
        }

        public void RefreshModel(RefreshModelArgs args)
        {
            __CalcMigration();
            Refreshed = true;
        }

        public abstract void Render(MarketDepthBaseRenderArgs args);

        public bool IsVisible()
        {
            // Blocks below the minimum display value for the historical DOM slot are hidden.
            return Volume >= owner.RenderArgs.DisplayValueMin[MarketDepthBaseMVC.HISTORICAL_DOM];
        }

        public abstract Rectangle GetSystemDrawingRectangleBounds();
        public abstract RectangleF GetSystemDrawingRectangleFBounds();
        public abstract bool IsInside(float x, float y);

        public string ToPopupString()
        {
            return string.Format("{0}: {1} (max:{2} delta:{3}) @{4}", Descriptor.Side.ToString(), this.Volume, maxVolume, Delta, Descriptor.Price);
        }
    }
}
