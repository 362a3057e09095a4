/*
 * Abstract chart view of one trade: the constructor registers it with its owner view, and Render
 * turns the trade's prices and bar indices into pixel coordinates through the owner's indicator.
 * Render then picks an anchor point, sizes bubbles or boxes by volume relative to the owner's
 * largest volume, and hands drawing to the subclass's DrawLine or DrawShape. The coordinates,
 * extent and bounds left by the last Render are what IsInside uses for hit testing. ToPopupString
 * builds the hover text from the trade's volumes, price range and time.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Tools;
using NinjaTrader.Core.FloatingPoint;


namespace TelreVan
{
	public abstract class BigTradeViewItemBase : Trade, ISimpleVisual
	{
		/// <summary>
		/// Back reference to the collection this item belongs to; every indicator setting and the
		/// MaxVolume used for sizing are read through it.
		/// </summary>
		private BigTradesViewBase owner;
		private bool visible;
		private Rectangle shapeBounds;
		private Rectangle lineBounds;
		private RectangleF volumeBounds;
		private RectangleF icebergVolumeBounds;
		/// <summary>
		/// Pixel anchor of the marker, recomputed on every Render and reset to 0 by RefreshView.
		/// </summary>
		protected int x;
		protected int y;
		/// <summary>
		/// Side length of a box or diameter of a bubble in pixels; only the Bubble and Box paths
		/// set it, and IsInside reads it as the bubble's hit radius times two.
		/// </summary>
		protected float extent;
		/// <summary>
		/// Bubbles or boxes smaller than this many pixels are not drawn and are taken back out of
		/// the rendered count.
		/// </summary>
		protected static readonly int MIN_RENDERED_SHAPE_EXTENT = 4;
		/// <summary>
		/// Upper limit on a box's side; bubbles use half of it (125 after integer division) as
		/// their radius limit.
		/// </summary>
		protected static readonly int MAX_EXTENT = 250;
		protected static int VOLUME_MARGIN = 4;
		protected static readonly float MIN_FONT_SIZE = 8f;
		protected static readonly float MAX_FONT_SIZE = 28f;
		protected static readonly float FONT_SIZE_STEP = 0.5f;
		protected static readonly float STAT_H_PLACEHOLDER = 400f;
		public abstract void DrawLine(RenderArgs args, VolumesPosition position, bool poc);
		public abstract void DrawShape(RenderArgs args, VolumesPosition position, bool showTradePOC);
		protected abstract void DrawVolumeForShape(RenderArgs args, VolumesPosition position);
		public BigTradesViewBase Owner
		{
			get
			{
				return this.owner;
			}
			private set
			{
				this.owner = value;
			}
		}
		public bool Visible
		{
			get
			{
				return this.visible;
			}
			protected set
			{
				this.visible = value;
			}
		}
		public Rectangle ShapeBounds
		{
			get
			{
				return this.shapeBounds;
			}
			protected set
			{
				this.shapeBounds = value;
			}
		}
		public Rectangle LineBounds
		{
			get
			{
				return this.lineBounds;
			}
			protected set
			{
				this.lineBounds = value;
			}
		}
		public RectangleF VolumeBounds
		{
			get
			{
				return this.volumeBounds;
			}
			protected set
			{
				this.volumeBounds = value;
			}
		}
		public RectangleF IcebergVolumeBounds
		{
			get
			{
				return this.icebergVolumeBounds;
			}
			protected set
			{
				this.icebergVolumeBounds = value;
			}
		}
		public bool IsVisible()
		{
			return this.Visible;
		}
		/// <summary>
		/// Owner must be set before Add and RefreshView, because RefreshView reads Owner.Indicator.
		/// </summary>
		public BigTradeViewItemBase(Trade trade, BigTradesViewBase owner) : base(trade)
		{
			this.Owner = owner;
			this.Owner.Add(this);
			this.RefreshView();
		}
		/// <summary>
		/// Without an indicator, or outside chart mode, nothing changes and Visible keeps its
		/// earlier value; inside the branch Visible always ends up true.
		/// </summary>
		public override void RefreshView()
		{
			if (this.Owner.Indicator != null && this.Owner.Indicator.UsageMode == IndicatorMode.Chart)
			{
				this.ShapeBounds = default(Rectangle);
				this.LineBounds = default(Rectangle);
				this.y = 0;
				this.x = 0;
				this.Visible = (this.Owner.Indicator.UsageMode == IndicatorMode.Chart);
			}
		}
		public void Render(RenderArgs args)
		{
			// Cleared first so an item that draws nothing this pass leaves no hit area from an
			// earlier pass.
			this.ShapeBounds = default(Rectangle);
			// Counted before drawing; only the too-small bubble or box path takes the count back.
			args.RenderedViewsCount++;
			if (this.Owner.Indicator.MarkerType != TradeMarkerType.Bar) {
				double price = 0.0;
				int barIdx = 0;
				switch (this.Owner.Indicator.MarkerPosition) {
					case TradeMarkerPosition.First:
						price = base.StartPrice;
						barIdx = base.StartBarIdx;
						break;
					case TradeMarkerPosition.Last:
						price = base.StopPrice;
						barIdx = base.StopBarIdx;
						break;
					case TradeMarkerPosition.Hi:
						price = base.Hi;
						barIdx = base.HiBarIdx;
						break;
					case TradeMarkerPosition.Lo:
						price = base.Lo;
						barIdx = base.LoBarIdx;
						break;
					case TradeMarkerPosition.POC:
						price = base.POC;
						// The POC anchor uses the trade's first bar for x and the POC price for y.
						barIdx = base.StartBarIdx;
						break;
				}
				this.x = (int)this.Owner.Indicator.GetXByBarIdx(barIdx);
				// Markers in the right margin are drawn only when DrawOnRightMargin is on.
				if (this.Owner.Indicator.DrawOnRightMargin || this.x <= this.Owner.Indicator.GetChartRight()) {
					this.y = (int)this.Owner.Indicator.GetYByPrice(price);
					if (this.Owner.Indicator.MarkerType == TradeMarkerType.Line) {
						this.DrawLine(args, this.Owner.Indicator.VolumesPosition, this.Owner.Indicator.ShowTradePOC);
						return;
					} else if (this.Owner.Indicator.MarkerType == TradeMarkerType.Bubble || this.Owner.Indicator.MarkerType == TradeMarkerType.Box) {
						this.extent = this.GetExtent(this.Owner.Indicator.GetBarSpace(), this.Owner.MaxVolume);
						// Centred on the anchor, for example x 100, y 50 and extent 20 give a
						// square at (90, 40) with width and height 20.
						this.ShapeBounds = new Rectangle((int)((float)this.x - this.extent / 2f), (int)((float)this.y - this.extent / 2f), (int)this.extent, (int)this.extent);
						if (this.extent >= (float)BigTradeViewItemBase.MIN_RENDERED_SHAPE_EXTENT) {
							this.DrawShape(args, this.Owner.Indicator.VolumesPosition, this.Owner.Indicator.ShowTradePOC);
							return;
						}
						args.RenderedViewsCount--;
						return;
					}
					return;
				}
				return;
			}
			if (this.Owner.Indicator.MarkerType == TradeMarkerType.Bar) {
				float barSpace = this.Owner.Indicator.GetBarSpace();
				// A Bar marker spans from half a bar before the first bar to half a bar after the
				// last one.
				float left = this.Owner.Indicator.GetXByBarIdx(base.StartBarIdx) - barSpace / 2f;
				float right = this.Owner.Indicator.GetXByBarIdx(base.StopBarIdx) + barSpace / 2f;
				this.x = (int)this.Owner.Indicator.GetXByBarIdx(base.StopBarIdx);
				this.y = (int)this.Owner.Indicator.GetYByPrice(base.POC);
				float top;
				float bottom;
				this.Owner.Indicator.GetYsByPricePerTick(base.Hi, out top, out bottom);
				float tickHeight = bottom - top;
				// Height covers RangeTicks ticks starting half a tick above the Hi tick's top; for
				// example top 100, tick height 4 and 3 ticks give y 98 and height 13.
				this.ShapeBounds = new Rectangle((int)left, (int)(top - tickHeight / 2f), (int)(right - left), (int)(tickHeight * (float)base.RangeTicks + 1f));
				// Drawn only when its left edge is left of the chart's right edge and it overlaps
				// the area being rendered; this path never takes back the rendered count.
				if (left < this.Owner.Indicator.GetChartRight() && args.Bounds.IntersectsWith(this.ShapeBounds)) {
					this.DrawShape(args, this.Owner.Indicator.VolumesPosition, this.Owner.Indicator.ShowTradePOC);
				}
			}
		}
		/// <summary>
		/// Interpolates area, not length, linearly with Volume / maxVolume, so a marker's area
		/// grows in proportion to volume. Box example: bar space 10, MaxShapeExtent 3,
		/// MinShapeExtent 1 give sides 30 and 10, areas 900 and 100, and a ratio of 0.5 gives
		/// sqrt(500), about 22.4 pixels.
		/// </summary>
		private float GetExtent(float barSpace, long maxVolume)
		{
			double ratio = (double)base.Volume / (double)maxVolume;
			TradeMarkerType markerType = this.Owner.Indicator.MarkerType;
			if (markerType != TradeMarkerType.Bubble) {
				if (markerType != TradeMarkerType.Box) {
					return 0f;
				}
				double maxExtent = this.Owner.Indicator.MaxShapeExtent * (double)barSpace;
				double minExtent = this.Owner.Indicator.MinShapeExtent * (double)barSpace;
				// When capped, the minimum is scaled by the same factor to keep the min/max
				// proportion; for example 400 with a 1:4 setting becomes 250 and 62.5.
				if (maxExtent > (double)BigTradeViewItemBase.MAX_EXTENT) {
					maxExtent = (double)BigTradeViewItemBase.MAX_EXTENT;
					minExtent = maxExtent * this.Owner.Indicator.MinShapeExtent / this.Owner.Indicator.MaxShapeExtent;
				}
				double maxArea = System.Math.Pow(maxExtent, 2.0);
				double minArea = System.Math.Pow(minExtent, 2.0);
				// If the minimum setting exceeds the maximum, both areas are equal and every
				// marker gets the maximum size.
				if (minArea > maxArea) {
					minArea = maxArea;
				}
				return (float)System.Math.Sqrt(minArea + (maxArea - minArea) * ratio);
			} else {
				// Works with radii, so the same settings as the box example give radii 15 and 5
				// and, at ratio 0.5, a diameter of sqrt(125) times 2, about 22.4 pixels.
				double maxExtent = this.Owner.Indicator.MaxShapeExtent / 2.0 * (double)barSpace;
				double minExtent = this.Owner.Indicator.MinShapeExtent / 2.0 * (double)barSpace;
				if (maxExtent > (double)(BigTradeViewItemBase.MAX_EXTENT / 2)) {
					maxExtent = (double)(BigTradeViewItemBase.MAX_EXTENT / 2);
					minExtent = maxExtent * this.Owner.Indicator.MinShapeExtent / this.Owner.Indicator.MaxShapeExtent;
				}
				double maxArea = Helper.PI * System.Math.Pow(maxExtent, 2.0);
				double minArea = Helper.PI * System.Math.Pow(minExtent, 2.0);
				if (minArea > maxArea) {
					minArea = maxArea;
				}
				return (float)System.Math.Sqrt((minArea + (maxArea - minArea) * ratio) / Helper.PI) * 2f;
			}
		}
		public bool IsInside(int x, int y)
		{
			// With ShowTradePOC on, a point on the POC line also counts as a hit for Bubble, Box
			// and Bar markers.
			bool insidePoc = this.Owner.Indicator.ShowTradePOC && this.LineBounds.Contains(x, y);
			switch (this.Owner.Indicator.MarkerType)
			{
				case TradeMarkerType.Line:
					// Line markers hit on the line or on either volume label and ignore
					// ShowTradePOC.
					return this.LineBounds.Contains(x, y) || this.VolumeBounds.Contains((float)x, (float)y) || this.IcebergVolumeBounds.Contains((float)x, (float)y);
				case TradeMarkerType.Bubble:
					// Bubble hits are tested by distance from the centre of ShapeBounds, so the
					// rectangle's corners do not count.
					double dx = System.Math.Pow((double)(this.ShapeBounds.X + this.ShapeBounds.Width / 2 - x), 2.0);
					double dy = System.Math.Pow((double)(this.ShapeBounds.Y + this.ShapeBounds.Height / 2 - y), 2.0);
					return System.Math.Sqrt(dx + dy) <= this.extent / 2f || insidePoc;
				case TradeMarkerType.Box:
					return this.ShapeBounds.Contains(x, y) || insidePoc;
				case TradeMarkerType.Bar:
					return this.ShapeBounds.Contains(x, y) || insidePoc;
				default:
					return false;
			}
		}
		/// <summary>
		/// Builds "side: volume/iceberg/pressure/market-limit-Lot", then the price or range, the
		/// time and, on a second line, the output of TicksToString.
		/// </summary>
		public string ToPopupString()
		{
			string text = string.Format("{0}: {1}/{2}/{3}/{4}-Lot ", new object[]
			{
				Helper.ToBuySellString(this.Side),
				this.Volume,
				this.IcebergVolume,
				this.DomPressureVolume,
				this.MarketLimitVolume
			});
			if (base.RangeTicks > 1)
			{
				// Multi-tick trades show a range, listed high to low for Bid trades and low to
				// high otherwise.
				text += ((this.Side == TradeSide.Bid) ? string.Format("@{0}-{1}", this.Hi, this.Lo) : string.Format("@{0}-{1}", this.Lo, this.Hi));
			}
			else
			{
				text = text + "@" + this.StartPrice;
			}
			// Time is shown as hours without a leading zero, then minutes and seconds.
			text += string.Format(" {0:H:mm:ss}", this.Time);
			return text + string.Format("\n{0}", this.TicksToString(20, this.Owner.Indicator.OrderTicks));
		}
	}
}
