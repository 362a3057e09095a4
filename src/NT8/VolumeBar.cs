/*
 * Draws one bar's volume column with Direct2D in three layouts, plus an iceberg overlay. Each
 * Render method maps volumes to y through GetYByPrice, using the y of 0.0 as the baseline. It
 * builds rectangles centred on the bar's x with the indicator's bar width. It then asks
 * GetColorBase for the colour strength and side, and FillVolume picks the brush and fills. The
 * three bar layouts finish by stroking an outline with the indicator's VolumeBarStroke, while the
 * iceberg overlay draws no outline.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using TelreVan.NT8;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct2D1;

namespace TelreVan.NT8
{
	/// <summary>
	/// Draws one bar's volume column. volume[0] is filled as the ask part and volume[1] as the bid
	/// part, on the y scale given by GetYByPrice, where the y for 0.0 is the baseline.
	/// </summary>
	public class VolumeBar : VolumeBarBase
	{
		/// <summary>
		/// Ask volume rises from the baseline, and bid volume is drawn below it by mapping the
		/// negated bid value, so the two segments meet at zeroY. A fill is skipped when its height
		/// is not positive, as with zero volume, but the outline is drawn in every case.
		/// </summary>
		public override void RenderOpposite(RenderArgs e)
		{
			float xByBarIdx = Indicator.GetXByBarIdx(this.BarIdx);
			float volumeDeltaBarWidth = ((mzVolumeDelta)Indicator).GetVolumeDeltaBarWidth();
			float askY = Indicator.GetYByPrice((double)this.volume[0]);
			float bidY = Indicator.GetYByPrice(-(double)this.volume[1]);
			float zeroY = Indicator.GetYByPrice(0.0);
			RectangleF askRect = new RectangleF(xByBarIdx - volumeDeltaBarWidth / 2f, askY, volumeDeltaBarWidth, zeroY - askY);
			RectangleF bidRect = new RectangleF(xByBarIdx - volumeDeltaBarWidth / 2f, zeroY, volumeDeltaBarWidth, bidY - zeroY);
			if (bidRect.Height > 0f)
			{
				int colorBase;
				TradeSide tradeSide;
				this.GetColorBase(TradeSide.Bid, VolumeAlign.Opposite, out colorBase, out tradeSide);
				this.FillVolume((VolumeDeltaRenderArgs)e, TradeSide.Bid, colorBase, bidRect);
			}
			if (askRect.Height > 0f)
			{
				int colorBase;
				TradeSide tradeSide;
				this.GetColorBase(TradeSide.Ask, VolumeAlign.Opposite, out colorBase, out tradeSide);
				this.FillVolume((VolumeDeltaRenderArgs)e, TradeSide.Ask, colorBase, askRect);
			}
			// The union spans both segments: an ask part from 150 to 200 and a bid part from 200
			// to 230 give one outline from 150 to 230.
			RectangleF outline = RectangleF.Union(bidRect, askRect);
			e.Presentation.RenderTarget.DrawRectangle(outline, ((mzVolumeDelta)Indicator).VolumeBarStroke.BrushDX, ((mzVolumeDelta)Indicator).VolumeBarStroke.Width, ((mzVolumeDelta)Indicator).VolumeBarStroke.StrokeStyle);
		}

		/// <summary>
		/// Both segments sit above the baseline, with the ask part placed on top of the bid part:
		/// the ask rectangle keeps its own height but is shifted up by the bid height. Example:
		/// zeroY 200, bidY 170 and askY 180 give a bid rectangle from 170 to 200 and an ask
		/// rectangle from 150 to 170, outlined together from 150 to 200.
		/// </summary>
		public override void RenderStacked(RenderArgs e)
		{
			float xByBarIdx = Indicator.GetXByBarIdx(this.BarIdx);
			float volumeDeltaBarWidth = ((mzVolumeDelta)Indicator).GetVolumeDeltaBarWidth();
			float askY = Indicator.GetYByPrice((double)this.volume[0]);
			float bidY = Indicator.GetYByPrice((double)this.volume[1]);
			float zeroY = Indicator.GetYByPrice(0.0);
			RectangleF bidRect = new RectangleF(xByBarIdx - volumeDeltaBarWidth / 2f, bidY, volumeDeltaBarWidth, zeroY - bidY);
			RectangleF askRect = new RectangleF(xByBarIdx - volumeDeltaBarWidth / 2f, askY - bidRect.Height, volumeDeltaBarWidth, zeroY - askY);
			if (bidRect.Height > 0f)
			{
				int colorBase;
				TradeSide tradeSide;
				this.GetColorBase(TradeSide.Bid, VolumeAlign.Stacked, out colorBase, out tradeSide);
				this.FillVolume((VolumeDeltaRenderArgs)e, TradeSide.Bid, colorBase, bidRect);
			}
			if (askRect.Height > 0f)
			{
				int colorBase;
				TradeSide tradeSide;
				this.GetColorBase(TradeSide.Ask, VolumeAlign.Stacked, out colorBase, out tradeSide);
				this.FillVolume((VolumeDeltaRenderArgs)e, TradeSide.Ask, colorBase, askRect);
			}
			RectangleF outline = RectangleF.Union(bidRect, askRect);
			e.Presentation.RenderTarget.DrawRectangle(outline, ((mzVolumeDelta)Indicator).VolumeBarStroke.BrushDX, ((mzVolumeDelta)Indicator).VolumeBarStroke.Width, ((mzVolumeDelta)Indicator).VolumeBarStroke.StrokeStyle);
		}

		/// <summary>
		/// Draws one rectangle for the whole Volume. GetColorBase is called with TradeSide.NA, and
		/// the side it returns, taken from the candle or from Delta, is passed to FillVolume,
		/// whereas the other layouts pass a fixed side.
		/// </summary>
		public override void RenderTotal(RenderArgs e)
		{
			float xByBarIdx = Indicator.GetXByBarIdx(this.BarIdx);
			float volumeDeltaBarWidth = ((mzVolumeDelta)Indicator).GetVolumeDeltaBarWidth();
			float volumeY = Indicator.GetYByPrice((double)this.Volume);
			float zeroY = Indicator.GetYByPrice(0.0);
			RectangleF rect = new RectangleF(xByBarIdx - volumeDeltaBarWidth / 2f, volumeY, volumeDeltaBarWidth, zeroY - volumeY);
			if (rect.Height > 0f)
			{
				int colorBase;
				TradeSide tradeSide;
				this.GetColorBase(TradeSide.NA, VolumeAlign.Total, out colorBase, out tradeSide);
				this.FillVolume((VolumeDeltaRenderArgs)e, tradeSide, colorBase, rect);
			}
			e.Presentation.RenderTarget.DrawRectangle(rect, ((mzVolumeDelta)Indicator).VolumeBarStroke.BrushDX, ((mzVolumeDelta)Indicator).VolumeBarStroke.Width, ((mzVolumeDelta)Indicator).VolumeBarStroke.StrokeStyle);
		}

		/// <summary>
		/// Overlays iceberg volume without an outline. iceberg[1] becomes a sell rectangle below
		/// the baseline and iceberg[0] a buy rectangle above it, each drawn only when greater than
		/// zero. Both are filled with the indicator's brushes, which are not disposed here.
		/// </summary>
		public override void RenderIcebergsOpposite(RenderArgs e)
		{
			float xByBarIdx = Indicator.GetXByBarIdx(this.BarIdx);
			float volumeDeltaBarWidth = ((mzVolumeDelta)Indicator).GetVolumeDeltaBarWidth();
			float zeroY = Indicator.GetYByPrice(0.0);
			if (this.iceberg[1] > 0)
			{
				float sellY = Indicator.GetYByPrice((double)(-this.iceberg[1]));
				RectangleF sellRect = new RectangleF(xByBarIdx - volumeDeltaBarWidth / 2f, zeroY, volumeDeltaBarWidth, sellY - zeroY);
				e.Presentation.RenderTarget.FillRectangle(sellRect, ((mzVolumeDelta)Indicator).SellIcebergVolumeBrushDx);
			}
			if (this.iceberg[0] > 0)
			{
				float buyY = Indicator.GetYByPrice((double)this.iceberg[0]);
				RectangleF buyRect = new RectangleF(xByBarIdx - volumeDeltaBarWidth / 2f, buyY, volumeDeltaBarWidth, zeroY - buyY);
				e.Presentation.RenderTarget.FillRectangle(buyRect, ((mzVolumeDelta)Indicator).BuyIcebergVolumeBrushDx);
			}
		}

		/// <summary>
		/// A brush from ColorFunctionDx is disposed right after the fill unless the mode is
		/// SingleColor. BelowFilterBrushDx is shared and never disposed here. A null brush skips the fill.
		/// </summary>
		private void FillVolume(VolumeDeltaRenderArgs renderArgs, TradeSide tradeSide, int colorBase, RectangleF rect)
		{
			bool useOneTimeBrush = ((mzVolumeDelta)Indicator).VolumeColorMode != TelreVan.NT8.Volume.VolumeColorMode.SingleColor;
			Brush brush;
			// Example: with a display filter of 50, a colorBase of -30 has magnitude 30 and gets
			// the below-filter brush, while a magnitude of 50 or more goes to ColorFunctionDx.
			if (System.Math.Abs(colorBase) < ((IVolumeDeltaIndicator)Indicator).VolumeDeltaDisplayFilter)
			{
				brush = renderArgs.ColorRender[0].BelowFilterBrushDx;
				useOneTimeBrush = false;
			}
			else
			{
				// Only slot 0 of ColorRender is read; the colour code is passed as an int together
				// with the side and strength.
				brush = renderArgs.ColorRender[0].ColorFunctionDx(renderArgs, (int)((mzVolumeDelta)Indicator).VolumeColorCode, tradeSide, colorBase);
				useOneTimeBrush = ((mzVolumeDelta)Indicator).VolumeColorMode != TelreVan.NT8.Volume.VolumeColorMode.SingleColor;
			}
			if (brush != null)
			{
				renderArgs.Presentation.RenderTarget.FillRectangle(rect, brush);
				if (useOneTimeBrush)
				{
					brush.Dispose();
				}
			}
		}

		/// <summary>
		/// UpDown: strength is the segment volume (Volume for Total), and the side follows the
		/// candle, so Close == Open counts as Ask. Otherwise strength is |Delta|, and a zero delta
		/// counts as Ask.
		/// </summary>
		private void GetColorBase(TradeSide tradeSide, VolumeAlign volumeAlign, out int colorBase, out TradeSide colorSide)
		{
			if (((mzVolumeDelta)Indicator).VolumeColorCode == VolumeColorCode.UpDown)
			{
				// Indexing volume by (int)tradeSide relies on Ask and Bid converting to 0 and 1,
				// matching the array layout of ask first and bid second.
				colorBase = ((volumeAlign == VolumeAlign.Total) ? this.Volume : this.volume[(int)tradeSide]);
				colorSide = ((!(Close < Open)) ? TradeSide.Ask : TradeSide.Bid);
			}
			else
			{
				colorBase = System.Math.Abs(Delta);
				colorSide = ((Delta < 0) ? TradeSide.Bid : TradeSide.Ask);
			}
		}

		public VolumeBar(IIndicator Indicator, VolumeDeltaBarsBase owner, int barIdx)
			: base(Indicator, owner, barIdx)
		{
		}
	}
}
