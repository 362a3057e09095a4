/*
 * Draws one bar's liquidity-migration values as a candle inside the strip owned by
 * MarketDepthMigrations. Both methods map values to pixels with the owner's ZeroX and
 * PixelsPerValue, so they depend on the owner having set those in its CalcBounds.
 */
using NinjaTrader.Gui.Chart;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using NinjaTrader.Gui;
using TelreVan;

namespace TelreVan.NT8
{
	public class MarketDepthMigration : MarketDepthMigrationBase
	{
		public MarketDepthMigration(IMarketDepthIndicator Indicator, MarketDepthMigrationsBase owner, int barIdx, long bid, long offer)
			: base(Indicator, owner, barIdx, bid, offer)
		{
		}

		public override object GetBoundsDx()
		{
			return Bounds;
		}

		/// <summary>
		/// The candle is one bar wide and centred on its bar, and larger values sit higher. With
		/// ZeroX 300 and PixelsPerValue 0.5, a high of 100 maps to y 250 and a low of -20 to y 310,
		/// giving height 60.
		/// </summary>
		public override void CalcBounds(RenderArgs e)
		{
			float xByBarIdx = Indicator.GetXByBarIdx(BarIdx);
			float barWidth = Indicator.GetBarWidth();
			float hiY = ((MarketDepthMigrationsBase)Owner).ZeroX - (float)EffectiveHi * ((MarketDepthMigrationsBase)Owner).PixelsPerValue;
			float loY = ((MarketDepthMigrationsBase)Owner).ZeroX - (float)EffectiveLo * ((MarketDepthMigrationsBase)Owner).PixelsPerValue;
			Bounds = new RectangleF(xByBarIdx - barWidth / 2f, hiY, barWidth, loY - hiY);
		}

		/// <summary>
		/// Candles whose right edge passes the plot's right edge are skipped. Colour follows Close
		/// against Open, while geometry uses the effective values. A flat body becomes a horizontal
		/// line, and wicks join the body to the high and low only where those lie beyond it.
		/// </summary>
		public override void RenderCandle(RenderArgs e)
		{
			RectangleF bounds = (RectangleF)Bounds;
			RectangleF plotBounds = ((MarketDepthMigrations)Owner).PlotBounds;
			if (!(bounds.Right > plotBounds.Right))
			{
				SharpDX.Direct2D1.Brush brushDx;
				Stroke stroke;
				if (Close >= Open)
				{
					brushDx = ((mzMarketDepth)Indicator).LiquidityMigrationPlotsUpBrushDx;
					stroke = ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBidUpStroke;
				}
				else
				{
					brushDx = ((mzMarketDepth)Indicator).LiquidityMigrationPlotsDownBrushDx;
					stroke = ((mzMarketDepth)Indicator).LiquidityMigrationPlotsOfferDownStroke;
				}
				float bodyTop = ((MarketDepthMigrationsBase)Owner).ZeroX - (float)Math.Max(EffectiveOpen, EffectiveClose) * ((MarketDepthMigrationsBase)Owner).PixelsPerValue;
				float bodyBottom = ((MarketDepthMigrationsBase)Owner).ZeroX - (float)Math.Min(EffectiveOpen, EffectiveClose) * ((MarketDepthMigrationsBase)Owner).PixelsPerValue;
				RectangleF body = new RectangleF(bounds.Left, bodyTop, bounds.Width, bodyBottom - bodyTop);
				if (body.Height > 0f)
				{
					e.Presentation.RenderTarget.FillRectangle(body, brushDx);
					e.Presentation.RenderTarget.DrawRectangle(body, stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
				}
				else
				{
					e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(body.Left, body.Top), new SharpDX.Vector2(body.Right, body.Bottom), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
				}
				if (bounds.Top < body.Top)
				{
					e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(bounds.Left + bounds.Width / 2f, bounds.Top), new SharpDX.Vector2(bounds.Left + bounds.Width / 2f, body.Top), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
				}
				if (bounds.Bottom > body.Bottom)
				{
					e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(bounds.Left + bounds.Width / 2f, bounds.Bottom), new SharpDX.Vector2(bounds.Left + bounds.Width / 2f, body.Bottom), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
				}
			}
		}
	}
}
