/*
 * Lays out and draws the liquidity-migration strip along the bottom of the render area: offer and
 * bid lines, an offer-minus-bid line, or per-bar candles, with a value scale on the right.
 * CalcBounds sizes the strip and the narrower PlotBounds and derives High, Low, PixelsPerValue and
 * ZeroX from the items in renderRange. Render relies on those values to draw the lines, or hands
 * each item to its own Render, and finishes with scale ticks. Each y here is ZeroX minus value
 * times PixelsPerValue, so lines, candles and scale share one mapping.
 */
#region Using declarations
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
#endregion
namespace TelreVan.NT8
{
	public class MarketDepthMigrations : MarketDepthMigrationsBase
	{
		private RectangleF plotBounds;

		/// <summary>
		/// Set only in CalcBounds, and item candles read it to drop anything past its right edge.
		/// </summary>
		public RectangleF PlotBounds
		{
			get
			{
				return plotBounds;
			}

			private set
			{
				plotBounds = value;
			}
		}

		public MarketDepthMigrations(IIndicator Indicator)
			: base(Indicator)
		{
		}

		public override object GetBoundsDx()
		{
			return Bounds;
		}

		public override string ToPopupString()
		{
			return null;
		}

		/// <summary>
		/// The label width is measured with PixelsPerValue from the previous pass, since the reset
		/// comes after. Three SCALE_ANCHOR_PX are added for the tick and label offset, and the plot
		/// gives up that much panel width.
		/// </summary>
		public override void CalcBounds(RenderArgs args)
		{
			Bounds = new RectangleF(args.Bounds.Left, args.Bounds.Bottom - (float)((mzMarketDepth)Indicator).LiquidityMigrationPlotsHeightPx, args.Bounds.Width + BACKGROUND_RIGHT_MARGIN, (float)((mzMarketDepth)Indicator).LiquidityMigrationPlotsHeightPx);
			SharpDX.DirectWrite.Factory directWriteFactory = NinjaTrader.Core.Globals.DirectWriteFactory;
			RectangleF bounds = (RectangleF)Bounds;
			double value = Math.Round((double)(bounds.Height / 2f / -PixelsPerValue));
			float scaleWidth;
			using (SharpDX.DirectWrite.TextLayout textLayout = new SharpDX.DirectWrite.TextLayout(directWriteFactory, value.ToString(), ((MarketDepthRenderArgs)args).tfVolume, 200f, 100f))
			{
				scaleWidth = textLayout.Metrics.Width;
			}
			scaleWidth += SCALE_ANCHOR_PX * 3;
			float plotWidth = Math.Min(bounds.Width, args.Presentation.ChartPanel.W - scaleWidth);
			PlotBounds = new RectangleF(bounds.X, bounds.Y, plotWidth, bounds.Height);
			Low = 0L;
			High = 0L;
			ZeroX = 0f;
			PixelsPerValue = 0f;
			if (renderRange.Count > 0)
			{
				switch (Type)
				{
					case OverallLiquidityMigrationType.OfferBid:
						High = Math.Max(renderRange.Max((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveBid), renderRange.Max((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveOffer));
						Low = Math.Min(renderRange.Min((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveBid), renderRange.Min((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveOffer));
						break;
					case OverallLiquidityMigrationType.OfferBidDelta:
						PixelsPerValue = 0f;
						if (Plot == LiquidityMigrationPlot.Line)
						{
							High = renderRange.Max((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveOffer - x.Value.EffectiveBid);
							Low = renderRange.Min((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveOffer - x.Value.EffectiveBid);
						}
						else if (Plot == LiquidityMigrationPlot.Candle)
						{
							High = (long)renderRange.Max((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveHi);
							Low = (long)renderRange.Min((KeyValuePair<int, MarketDepthMigrationBase> x) => x.Value.EffectiveLo);
						}
						break;
				}
				// If High equals Low, the span falls back to High. With no positive span,
				// PixelsPerValue stays 0, which turns the scale off. For example, High 500, Low
				// -300 and an 80 px strip give 0.1 px per unit and ZeroX 50 px below the top, so
				// 500 lands on the top edge and -300 on the bottom.
				long span = ((High - Low > 0) ? (High - Low) : High);
				if (span > 0)
				{
					PixelsPerValue = bounds.Height / (float)span;
				}
				ZeroX = PlotBounds.Top + (float)High * PixelsPerValue;
			}
		}

		public override void Render(RenderArgs args)
		{
			base.Render(args);
			if (((mzMarketDepth)Indicator).ShowLiquidityMigrationPlotsBackground)
			{
				args.Presentation.RenderTarget.FillRectangle(PlotBounds, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBackgroundBrushDx);
			}
			if (renderRange.Count == 0)
			{
				return;
			}
			switch (Type)
			{
				case OverallLiquidityMigrationType.OfferBid:
					RenderOfferBid(args);
				    break;
				case OverallLiquidityMigrationType.OfferBidDelta:
					RenderOfferBidDelta(args);
					break;
			}
			// The scale anchors at 0 when the range straddles zero, otherwise at High, with ticks
			// at least SCALE_ANCHOR_STEP_PX apart. A zero anchor gives one pass up from 0 and one
			// down from a step below 0. Otherwise a single pass runs down from High.
			if (PixelsPerValue > 0f)
			{
				long anchorValue = ((High > 0 && Low < 0) ? 0 : High);
				int stepPx = Math.Max(SCALE_ANCHOR_STEP_PX, (int)PixelsPerValue);
				if (anchorValue == 0)
				{
					RenderScale(args, anchorValue, stepPx);
				}
				RenderScale(args, (anchorValue == 0) ? (-stepPx / PixelsPerValue) : High, -stepPx);
			}
		}

		/// <summary>
		/// step is in pixels and is turned into value units each loop. A positive step runs while
		/// value ≤ High, a negative one while value &gt; Low. With PixelsPerValue 0.1 and step 40,
		/// ticks fall 400 units apart, so High 500 and Low -300 give 0 and 400 and none downward.
		/// </summary>
		private void RenderScale(RenderArgs args, float start, int step)
		{
			for (float value = start; (step > 0) ? (value <= High) : (value > Low); value += step / PixelsPerValue)
			{
				float y = ZeroX - value * PixelsPerValue;
				// Only the zero tick also draws the axis line across the whole plot.
				if (ZeroX == y)
				{
					args.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(PlotBounds.Left, ZeroX), new SharpDX.Vector2(PlotBounds.Right, y), args.Presentation.ChartControl.Properties.AxisPen.BrushDX, args.Presentation.ChartControl.Properties.AxisPen.Width);
				}
				args.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(PlotBounds.Right, y), new SharpDX.Vector2(PlotBounds.Right + SCALE_ANCHOR_PX, y), args.Presentation.ChartControl.Properties.AxisPen.BrushDX);
				using (SharpDX.DirectWrite.TextLayout textLayout = new SharpDX.DirectWrite.TextLayout(NinjaTrader.Core.Globals.DirectWriteFactory, Math.Round((double)value).ToString(), ((MarketDepthRenderArgs)args).tfVolume, 200f, 100f))
				{
					// The 100 px layout box starts 50 px above the tick, so the box is centred on
					// it.
					args.Presentation.RenderTarget.DrawTextLayout(new SharpDX.Vector2(PlotBounds.Right + SCALE_ANCHOR_PX * 2, y - 50f), textLayout, args.Presentation.ChartControl.Properties.AxisPen.BrushDX, SharpDX.Direct2D1.DrawTextOptions.Clip);
				}
			}
		}

		/// <summary>
		/// Bars without an item are skipped but the previous points are kept, so the lines bridge
		/// gaps. The first point only seeds them, and the walk stops at the first bar past the
		/// plot's right edge.
		/// </summary>
		protected void RenderOfferBid(RenderArgs args)
		{
			SharpDX.Vector2 prevBidPoint = new SharpDX.Vector2(0f, 0f);
			SharpDX.Vector2 prevOfferPoint = new SharpDX.Vector2(0f, 0f);
			bool firstPoint = true;
			for (int i = args.FromIndexAdjusted; i <= args.ToIndexAdjusted; i++)
			{
				MarketDepthMigrationBase migration;
				if (Items.TryGetValue(i, out migration))
				{
					float xByBarIdx = Indicator.GetXByBarIdx(i);
					if (!(xByBarIdx <= PlotBounds.Right))
					{
						break;
					}
					float bidY = ZeroX - (float)migration.EffectiveBid * PixelsPerValue;
					float offerY = ZeroX - (float)migration.EffectiveOffer * PixelsPerValue;
					SharpDX.Vector2 bidPoint = new SharpDX.Vector2(xByBarIdx, bidY);
					SharpDX.Vector2 offerPoint = new SharpDX.Vector2(xByBarIdx, offerY);
					if (!firstPoint)
					{
						args.Presentation.RenderTarget.DrawLine(prevBidPoint, bidPoint, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBidUpStroke.BrushDX, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBidUpStroke.Width, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBidUpStroke.StrokeStyle);
						args.Presentation.RenderTarget.DrawLine(prevOfferPoint, offerPoint, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsOfferDownStroke.BrushDX, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsOfferDownStroke.Width, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsOfferDownStroke.StrokeStyle);
					}
					else
					{
						firstPoint = false;
					}
					prevBidPoint = new SharpDX.Vector2(xByBarIdx, bidY);
					prevOfferPoint = new SharpDX.Vector2(xByBarIdx, offerY);
				}
			}
		}

		/// <summary>
		/// Only Line mode stops at the plot's right edge here; candles get no right-edge stop in
		/// this loop.
		/// </summary>
		protected void RenderOfferBidDelta(RenderArgs args)
		{
			SharpDX.Vector2 prevPoint = new SharpDX.Vector2(0f, 0f);
			bool firstPoint = true;
			for (int i = args.FromIndexAdjusted; i <= args.ToIndexAdjusted; i++)
			{
				MarketDepthMigrationBase migration;
				if (Items.TryGetValue(i, out migration))
				{
					// Candle items draw themselves through their own Render. Line mode joins
					// each bar's offer minus bid with one line.
					if (Plot != LiquidityMigrationPlot.Line)
					{
						if (Plot == LiquidityMigrationPlot.Candle)
						{
							migration.Render(args);
						}
					}
					else
					{
						float xByBarIdx = Indicator.GetXByBarIdx(i);
						if (!(xByBarIdx <= PlotBounds.Right))
						{
							break;
						}
						float deltaY = ZeroX - (float)(migration.EffectiveOffer - migration.EffectiveBid) * PixelsPerValue;
						SharpDX.Vector2 point = new SharpDX.Vector2(xByBarIdx, deltaY);
						if (!firstPoint)
						{
							args.Presentation.RenderTarget.DrawLine(prevPoint, point, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBidUpStroke.BrushDX, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBidUpStroke.Width, ((mzMarketDepth)Indicator).LiquidityMigrationPlotsBidUpStroke.StrokeStyle);
						}
						else
						{
							firstPoint = false;
						}
						prevPoint = new SharpDX.Vector2(xByBarIdx, deltaY);
					}
				}
			}
		}
	}
}
