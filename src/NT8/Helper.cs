using System;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Tools;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;

namespace TelreVan.NT8
{
	/// <summary>
	/// Colour function of a ColorRenderArgs slot: the brush for a value on a side. Solid brushes and the
	/// footprint's custom brushes are shared; every other mode makes a new brush that the caller disposes.
	/// </summary>
	public delegate SharpDX.Direct2D1.Brush ColorFunctionDx(RenderArgs args, int index, TradeSide side, long value);

	/// <summary>
	/// Drawing helpers of the platform side (Direct2D/DirectWrite and the platform's chart types).
	/// </summary>
	public static class Helper
	{
		/// <summary>
		/// Alpha ranges offered as "saturation presets" (numbered from 1).
		/// </summary>
		public static readonly SaturationPreset[] SaturationPreset = new[] {
			new SaturationPreset { MinAlpha = 20, MaxAlpha = 255 },
			new SaturationPreset { MinAlpha = 50, MaxAlpha = 255 },
			new SaturationPreset { MinAlpha = 80, MaxAlpha = 255 },
			new SaturationPreset { MinAlpha = 110, MaxAlpha = 255 },
		};

		public static ColorFunctionDx GetColorFunctionDx(ColorMode mode, bool delta)
		{
			switch (mode)
			{
				case ColorMode.Saturation: return SaturationColorDx;
				case ColorMode.Heatmap: return HeatmapColorDx;
				case ColorMode.GrayScaleHeatmap: return GrayScaleColorDx;
				case ColorMode.Custom: return CustomColorDx;
				default: return delta ? (ColorFunctionDx) SolidDeltaColorDx : SolidColorDx;
			}
		}

		private static SharpDX.Direct2D1.Brush SolidColorDx(RenderArgs args, int index, TradeSide side, long value)
		{
			ColorRenderArgs c = args.ColorRender[index];
			if (c.ClusterBrushDx != null) return c.ClusterBrushDx;
			return side == TradeSide.Ask ? c.AskBrushDx : c.BidBrushDx;
		}

		private static SharpDX.Direct2D1.Brush SolidDeltaColorDx(RenderArgs args, int index, TradeSide side, long value)
		{
			ColorRenderArgs c = args.ColorRender[index];
			if (side == TradeSide.Ask) return c.PositiveDeltaBrushDx ?? c.AskBrushDx;
			if (side == TradeSide.Bid) return c.NegativeDeltaBrushDx ?? c.BidBrushDx;
			return c.ClusterBrushDx;
		}

		/// <summary>
		/// Custom ranges belong to the footprint's own thresholds; elsewhere a new brush of the solid colour.
		/// </summary>
		private static SharpDX.Direct2D1.Brush CustomColorDx(RenderArgs args, int index, TradeSide side, long value)
		{
			mzFootprint footprint = (args as BaseFootprintRenderArgs)?.Indicator as mzFootprint;
			if (footprint != null) return footprint.CustomRangeColorFunctionDx(args, index, side, value);
			SharpDX.Direct2D1.SolidColorBrush solid = SolidColorDx(args, index, side, value) as SharpDX.Direct2D1.SolidColorBrush;
			return solid != null ? new SharpDX.Direct2D1.SolidColorBrush(args.Presentation.RenderTarget, solid.Color) { Opacity = solid.Opacity } : null;
		}

		/// <summary>
		/// The side's colour, its alpha scaled by the value between the display minimum and the colour
		/// maximum; at or above it the extremal colour when extremes are coded.
		/// </summary>
		private static SharpDX.Direct2D1.Brush SaturationColorDx(RenderArgs args, int index, TradeSide side, long value)
		{
			ColorRenderArgs c = args.ColorRender[index];
			bool extreme;
			byte alpha = TelreVan.Helper.ValueToAlpha(args.DisplayValueMin[index], args.MaxColorValue[index], Math.Abs(value), args.MaxExtremeColorValue, c.MinAlpha, c.MaxAlpha, out extreme);
			System.Windows.Media.Brush brush = c.NABrush ?? (side == TradeSide.Ask ? c.AskBrush : c.BidBrush);
			if (extreme && args.CodeExtremal[index])
				brush = (side == TradeSide.Ask ? c.AskExtremalBrush : c.BidExtremalBrush) ?? brush;
			System.Windows.Media.Color color = BrushColor(brush);
			return new SharpDX.Direct2D1.SolidColorBrush(args.Presentation.RenderTarget, new Color4(color.R / 255f, color.G / 255f, color.B / 255f, alpha / 255f));
		}

		/// <summary>
		/// Blue for small values through green and yellow to red at the colour maximum.
		/// </summary>
		private static SharpDX.Direct2D1.Brush HeatmapColorDx(RenderArgs args, int index, TradeSide side, long value)
		{
			float t = Scale(args, index, value);
			float r = Math.Min(1f, Math.Max(0f, 2f * t - 0.5f) * 2f), g = t < 0.75f ? Math.Min(1f, 2f * t) : 4f * (1f - t), b = Math.Max(0f, 1f - 2f * t);
			return new SharpDX.Direct2D1.SolidColorBrush(args.Presentation.RenderTarget, new Color4(r, g, b, args.ColorRender[index].MaxAlpha / 255f));
		}

		/// <summary>
		/// Light grey for small values to black at the colour maximum.
		/// </summary>
		private static SharpDX.Direct2D1.Brush GrayScaleColorDx(RenderArgs args, int index, TradeSide side, long value)
		{
			float g = 0.9f * (1f - Scale(args, index, value));
			return new SharpDX.Direct2D1.SolidColorBrush(args.Presentation.RenderTarget, new Color4(g, g, g, args.ColorRender[index].MaxAlpha / 255f));
		}

		private static float Scale(RenderArgs args, int index, long value)
		{
			long max = args.MaxColorValue[index];
			return max > 0 ? Math.Min(1f, Math.Abs(value) / (float) max) : 1f;
		}

		private static System.Windows.Media.Color BrushColor(System.Windows.Media.Brush brush)
		{
			System.Windows.Media.SolidColorBrush solid = brush as System.Windows.Media.SolidColorBrush;
			return solid != null ? solid.Color : System.Windows.Media.Colors.Gray;
		}

		/// <summary>
		/// A new brush of the colour with its opacity scaled: value between min and max gives 0..100 %.
		/// </summary>
		public static SharpDX.Direct2D1.Brush BrushDxByValue(RenderTarget renderTarget, System.Windows.Media.Brush brush, float min, long max, long value)
		{
			if (renderTarget == null || brush == null) return null;
			float opacity = max > min ? Math.Max(0f, Math.Min(1f, (value - min) / (max - min))) : 1f;
			System.Windows.Media.Color color = BrushColor(brush);
			return new SharpDX.Direct2D1.SolidColorBrush(renderTarget, new Color4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f * opacity));
		}

		/// <summary>
		/// A new brush of the colour with its alpha scaled between minAlpha and maxAlpha by value / maxValue.
		/// </summary>
		public static SharpDX.Direct2D1.Brush BrushDxByValue(RenderTarget renderTarget, System.Windows.Media.Brush brush, byte minAlpha, byte maxAlpha, long maxValue, long value)
		{
			if (renderTarget == null || brush == null) return null;
			bool extreme;
			byte alpha = TelreVan.Helper.ValueToAlpha(0, maxValue, Math.Abs(value), maxValue, minAlpha, maxAlpha, out extreme);
			System.Windows.Media.Color color = BrushColor(brush);
			return new SharpDX.Direct2D1.SolidColorBrush(renderTarget, new Color4(color.R / 255f, color.G / 255f, color.B / 255f, alpha / 255f));
		}

		/// <summary>
		/// Mouse position in chart pixels.
		/// </summary>
		public static System.Drawing.Point GetPosition(object e, IChartHost host)
		{
			System.Windows.Input.MouseEventArgs args = e as System.Windows.Input.MouseEventArgs;
			if (args == null || host == null || host.__ChartControl == null) return System.Drawing.Point.Empty;
			System.Windows.Point p = args.GetPosition(host.__ChartControl);
			return new System.Drawing.Point((int) Math.Round(p.X), (int) Math.Round(p.Y));
		}

		/// <summary>
		/// Picks the largest font size from maxFontSize down to minFontSize (by step) at which the text
		/// fits maxWidth (Horizontal), maxHeight (Vertical) or both. format is null when none fits.
		/// </summary>
		public static Size2F AutoscaleTextFormat(string text, AutoscaleTextFormatType type, float maxWidth, float maxHeight, TextFormat font, float minFontSize, float maxFontSize, float step, out TextFormat format)
		{
			format = null;
			if (font == null) return Size2F.Zero;
			return AutoscaleTextFormat(text, type, maxWidth, maxHeight, font.FontFamilyName, font.FontWeight, font.FontStyle, minFontSize, maxFontSize, step, out format);
		}

		public static Size2F AutoscaleTextFormat(string text, AutoscaleTextFormatType type, float maxWidth, float maxHeight, SimpleFont font, float minFontSize, float maxFontSize, float step, out TextFormat format)
		{
			format = null;
			if (font == null) return Size2F.Zero;
			return AutoscaleTextFormat(text, type, maxWidth, maxHeight, font.Family.ToString(), font.Bold ? FontWeight.Bold : FontWeight.Normal, font.Italic ? SharpDX.DirectWrite.FontStyle.Italic : SharpDX.DirectWrite.FontStyle.Normal, minFontSize, maxFontSize, step, out format);
		}

		private static Size2F AutoscaleTextFormat(string text, AutoscaleTextFormatType type, float maxWidth, float maxHeight, string family, FontWeight weight, SharpDX.DirectWrite.FontStyle style, float minFontSize, float maxFontSize, float step, out TextFormat format)
		{
			format = null;
			if (step <= 0) step = 1;
			for (float size = maxFontSize; size >= minFontSize; size -= step)
			{
				TextFormat candidate = new TextFormat(NinjaTrader.Core.Globals.DirectWriteFactory, family, weight, style, size);
				Size2F measured = MeasureTextFormat(text, candidate, float.MaxValue);
				bool fitsWidth = type == AutoscaleTextFormatType.Vertical || measured.Width <= maxWidth;
				bool fitsHeight = type == AutoscaleTextFormatType.Horizontal || measured.Height <= maxHeight;
				if (fitsWidth && fitsHeight)
				{
					format = candidate;
					return measured;
				}
				candidate.Dispose();
			}
			return Size2F.Zero;
		}

		public static Size2F MeasureTextFormat(string text, TextFormat format, float maxWidth)
		{
			using (TextLayout layout = new TextLayout(NinjaTrader.Core.Globals.DirectWriteFactory, text, format, maxWidth, float.MaxValue))
				return new Size2F(layout.Metrics.Width, layout.Metrics.Height);
		}

		public static SharpDX.RectangleF FromSystemDrawingRetcangleF(this System.Drawing.RectangleF r)
		{
			return new SharpDX.RectangleF(r.X, r.Y, r.Width, r.Height);
		}

		public static SharpDX.RectangleF InflateRetcangleF(SharpDX.RectangleF r, float x, float y)
		{
			return new SharpDX.RectangleF(r.X - x, r.Y - y, r.Width + 2 * x, r.Height + 2 * y);
		}

		public static SharpDX.RectangleF JoinRectangleF(SharpDX.RectangleF a, SharpDX.RectangleF b)
		{
			return SharpDX.RectangleF.Union(a, b);
		}

		public static SharpDX.DirectWrite.TextAlignment NinjaCellTextAlignmentToSharpDXTextAlignment(CellTextAlignment alignment)
		{
			switch (alignment)
			{
				case CellTextAlignment.Left: return SharpDX.DirectWrite.TextAlignment.Leading;
				case CellTextAlignment.Right: return SharpDX.DirectWrite.TextAlignment.Trailing;
				default: return SharpDX.DirectWrite.TextAlignment.Center;
			}
		}

		public static string ToBuySellString(this TradeSide side)
		{
			return TelreVan.Helper.ToBuySellString(side);
		}

		public static void DrawTriangle(RenderTarget renderTarget, Vector2 p0, Vector2 p1, Vector2 p2, SharpDX.Direct2D1.Brush brush, int width)
		{
			renderTarget.DrawLine(p0, p1, brush, width);
			renderTarget.DrawLine(p1, p2, brush, width);
			renderTarget.DrawLine(p2, p0, brush, width);
		}
	}
}
