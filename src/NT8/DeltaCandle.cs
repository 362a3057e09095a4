/*
 * Draws one bar of a volume-delta indicator on a SharpDX render target, either as a histogram
 * column or as a candle. CalcBounds turns the bar's high and low into a pixel rectangle, shifted
 * by the opening delta in cumulative mode. RenderCandle reads that stored rectangle for its wicks,
 * so CalcBounds must run before it. RenderHistogram instead computes and overwrites Bounds itself.
 * Brushes and strokes come from the owning indicator, chosen by the display filter and by close
 * versus open.
 */
#region Using declarations
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Tools;
using NinjaTrader.Data;
using NT = NinjaTrader.Cbi;
using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.NinjaScript;
#endregion

namespace TelreVan.NT8
{
	public class DeltaCandle : DeltaCandleBase
	{
		public DeltaCandle(IIndicator Indicator, int delta, int barIdx) : base (Indicator, delta, barIdx)
		{
			
		}
		
		public override object GetBoundsDx()
		{ 
			return (SharpDX.RectangleF)(Bounds);
		}
		
		public override void CalcBounds(RenderArgs e)
		{
			var x = Indicator.GetXByBarIdx(BarIdx);
			var w = ((mzVolumeDelta)Indicator).GetVolumeDeltaBarWidth();
			// In cumulative mode values sit on top of the running total, e.g. OpenDelta 500 and Hi
			// 120 plot at 620; otherwise raw values are used.
			var hOff = ((IVolumeDeltaIndicator)Indicator).DeltaMode == DeltaMode.Cumulative ? OpenDelta : 0;
			var yH = Indicator.GetYByPrice(Hi + hOff);
			var yL = Indicator.GetYByPrice(Lo + hOff);
			// The rectangle is centered horizontally on the bar's x with width w and spans the
			// high and low rows.
			Bounds = new SharpDX.RectangleF(x - w / 2, yH, w, yL - yH);
		}
		
		public override void RenderHistogram(RenderArgs e)
		{
			var x = Indicator.GetXByBarIdx(BarIdx);
			var w = ((mzVolumeDelta)Indicator).GetVolumeDeltaBarWidth();
			
			// The column runs from the zero row to the absolute close, so a close of -300 is as
			// tall as +300 and only the brush tells them apart.
			var height = Indicator.GetYByPrice(Math.Abs(Close));
			var zero = Indicator.GetYByPrice(0);
			Bounds = new SharpDX.RectangleF(x - w / 2, height, w, zero - height);
			
			// A zero-height column, such as a close of 0, falls to the else branch and is drawn as
			// a line so the bar stays visible.
			if (((SharpDX.RectangleF)Bounds).Height > 0)
			{
				SharpDX.Direct2D1.Brush brush;
				// Bars whose absolute delta is under the filter get the filter brush whatever
				// their direction, e.g. filter 100 and close -80; here a close equal to open gets
				// the negative brush.
				if (Math.Abs(Close) < ((IVolumeDeltaIndicator)Indicator).VolumeDeltaDisplayFilter)
					brush = ((mzVolumeDelta)Indicator).BelowFilterVolumeDeltaBrushDx;
				else
					brush = Close > Open ? ((mzVolumeDelta)Indicator).PositiveDeltaBrushDx : ((mzVolumeDelta)Indicator).NegativeDeltaBrushDx;
				e.Presentation.RenderTarget.FillRectangle((SharpDX.RectangleF)(Bounds), brush);
				e.Presentation.RenderTarget.DrawRectangle((SharpDX.RectangleF)(Bounds), ((mzVolumeDelta)Indicator).DeltaCandleBorderStroke.BrushDX, ((mzVolumeDelta)Indicator).DeltaCandleBorderStroke.Width, ((mzVolumeDelta)Indicator).DeltaCandleBorderStroke.StrokeStyle);
			}
			else
			{
				SharpDX.RectangleF r = (SharpDX.RectangleF)Bounds;
				e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(r.Left, r.Top), new SharpDX.Vector2(r.Right, r.Bottom), ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.BrushDX, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.Width, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.StrokeStyle);
			}
		}
		
		public override void RenderCandle(RenderArgs e)
		{
			SharpDX.RectangleF bounds = (SharpDX.RectangleF)(Bounds);
			SharpDX.Direct2D1.Brush brush = null;
			
			// Unlike the histogram, a close equal to open leaves brush null, so the body gets only
			// its border.
			if (Math.Abs(Close) < ((IVolumeDeltaIndicator)Indicator).VolumeDeltaDisplayFilter)
				brush = ((mzVolumeDelta)Indicator).BelowFilterVolumeDeltaBrushDx;
			else if (Close > Open)
				brush = ((mzVolumeDelta)Indicator).PositiveDeltaBrushDx;
			else if (Close < Open)
				brush = ((mzVolumeDelta)Indicator).NegativeDeltaBrushDx;

			var hOff = ((IVolumeDeltaIndicator)Indicator).DeltaMode == DeltaMode.Cumulative ? OpenDelta : 0;
			// The body spans the offset baseline and close plus offset, with Min and Max ordering
			// them for either sign, e.g. offset 500 and close -200 give 300 to 500.
			var ovBottom = Indicator.GetYByPrice(Math.Max((double)hOff, Close + hOff));
			var ovTop = Indicator.GetYByPrice(Math.Min((double)hOff, Close + hOff));
			SharpDX.RectangleF body = new SharpDX.RectangleF(bounds.Left, ovBottom, bounds.Width, ovTop - ovBottom);
			
			// Render the Solid rectangle
			if (body.Height > 0)
			{
				if (brush != null)
				{
					e.Presentation.RenderTarget.FillRectangle(body, brush);
				}
				e.Presentation.RenderTarget.DrawRectangle(body, ((mzVolumeDelta)Indicator).DeltaCandleBorderStroke.BrushDX, ((mzVolumeDelta)Indicator).DeltaCandleBorderStroke.Width, ((mzVolumeDelta)Indicator).DeltaCandleBorderStroke.StrokeStyle);
			}
			else
				e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(body.Left, body.Top), new SharpDX.Vector2(body.Right, body.Bottom), ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.BrushDX, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.Width, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.StrokeStyle);
			
			// Wicks run at the bar's center from the stored high and low edges to the body, only
			// where Bounds reaches past it.
			if (bounds.Top < body.Top)
				e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(bounds.Left + bounds.Width / 2, bounds.Top), new SharpDX.Vector2(bounds.Left + bounds.Width / 2, body.Top), ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.BrushDX, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.Width, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.StrokeStyle);
			if (bounds.Bottom > body.Bottom)
				e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(bounds.Left + bounds.Width / 2, bounds.Bottom), new SharpDX.Vector2(bounds.Left + bounds.Width / 2, body.Bottom), ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.BrushDX, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.Width, ((mzVolumeDelta)Indicator).DeltaCandleWickStroke.StrokeStyle);
		}

		public override string ToPopupString()
		{
			// This bar type supplies no popup text.
			return "";
		}
	}
}
