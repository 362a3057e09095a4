/*
 * Per-frame rendering state that controllers read and fill in. The five volume-scale arrays have
 * two slots each; the big-trade controller writes slot 0.
 */
using System;
using System.Drawing;

namespace TelreVan
{
	public class RenderArgs
	{
		public float CanvasRight;
		public float ChartRightMargin;
		public int FromIndex;
		public int ToIndex;
		public int FromIndexAdjusted;
		public int ToIndexAdjusted;
		/// <summary>
		/// -1 is the default before any count is set.
		/// </summary>
		public int RenderViewsCount = -1;
		public int RenderedViewsCount;
		public double MinPrice;
		public double MaxPrice;
		public System.Drawing.RectangleF Bounds;
		public System.Drawing.RectangleF ChartPanelBounds;
		public TelreVan.NT8.Presentation Presentation;
		public TelreVan.NT8.ColorRenderArgs[] ColorRender;
		public Boolean ClearCoordCache;
        public Int64[] MaxValue = new Int64[2], DisplayValueMin = new Int64[2], DisplayValueMax = new Int64[2], ExtremeValue = new Int64[2], MaxColorValue = new Int64[2];
        public Int64 MaxExtremeColorValue;
        public Boolean[] CodeExtremal = new Boolean[2];
		public float BarWidth, BarSpace;
	}

	public class ChartMargin
	{
		public int Min;
		public int Max;
	}

}
