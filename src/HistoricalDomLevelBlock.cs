/*
 * Draws one historical order-book level as a rectangle across its descriptor's start-to-stop bars
 * at its price row, optionally labelled with volume, plus liquidity-migration marks. Render drives
 * it: CalcBounds turns bar indexes and the row's pixel span into Bounds, RenderLevel fills and
 * labels the rectangle and stamps RenderIteration, and RenderMigration adds a corner square and an
 * outline. CalcBounds only clips to a right neighbour whose stamp matches the current iteration
 * and that is visible, so a neighbour not yet drawn this pass never shortens the block.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using SharpDX.DirectWrite;
using System.Windows.Media.Effects;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui;
using TelreVan;
using TelreVan.NT8;
using SharpDX;

internal class HistoricalDomLevelBlock : MarketDepthBlockBase
{
	public HistoricalDomLevelBlock(IMarketDepthIndicator indicator, MarketDepthMVC mvc, QuoteEventArgs quoteArgs, IMarketDepthBlock block) : base(indicator, mvc, quoteArgs, block)
	{
	}

	public override System.Drawing.Rectangle GetSystemDrawingRectangleBounds()
	{
		// Each edge is rounded to whole pixels; Math.Round rounds halves to even, so 2.5 becomes 2
		// and 3.5 becomes 4.
		return new System.Drawing.Rectangle((int)Math.Round((double)((SharpDX.RectangleF)Bounds).Left), (int)Math.Round((double)((SharpDX.RectangleF)Bounds).Top), (int)Math.Round((double)((SharpDX.RectangleF)Bounds).Width), (int)Math.Round((double)((SharpDX.RectangleF)Bounds).Height));
	}

	public override System.Drawing.RectangleF GetSystemDrawingRectangleFBounds()
	{
		return new System.Drawing.RectangleF(((SharpDX.RectangleF)Bounds).Left, ((SharpDX.RectangleF)Bounds).Top, ((SharpDX.RectangleF)Bounds).Width, ((SharpDX.RectangleF)Bounds).Height);
	}

	public override bool IsInside(float x, float y)
	{
		if (Bounds == null)
		{
			return false;
		}
		return ((SharpDX.RectangleF)Bounds).Contains(x, y);
	}

	/// <summary>
	/// Row coordinates carry the level's top pixel in X and its bottom pixel in Y. With bars 10 px
	/// apart, start at x 100 and stop at x 140, the block runs from 95 to 145, width 50. A
	/// single-bar level at x 100 spans 95 to 105.
	/// </summary>
	protected override void CalcBounds(RenderArgs args)
	{
		System.Drawing.Point coords;
		if (((MarketDepthBaseRenderArgs)args).RowCoords.TryGetValue(Descriptor.Price, out coords))
		{
			float barSpace = Indicator.GetBarSpace();
			float xByBarIdx = Indicator.GetXByBarIdx(Descriptor.StartBarIdx);
			float rightBorder = ((Descriptor.StopBarIdx != Descriptor.StartBarIdx) ? Indicator.GetXByBarIdx(Descriptor.StopBarIdx) : xByBarIdx) + barSpace / 2f;
			float leftBorder = ((Descriptor.StopBarIdx > Descriptor.StartBarIdx) ? (xByBarIdx - barSpace / 2f) : (rightBorder - barSpace));
			float right = (((RightBlock != null) && ((MarketDepthBlockBase)RightBlock).RenderIteration == ((MarketDepthBaseRenderArgs)args).Iteration && ((MarketDepthBlockBase)RightBlock).IsVisible()) ? ((MarketDepthBlockBase)RightBlock).GetSystemDrawingRectangleFBounds().Left : rightBorder);
			// A level reaching the last visible bar runs ExtendLevelsPx past the chart's right
			// margin, capped at the canvas right. Otherwise it stops at the neighbour's left edge
			// or half a bar past the margin. barSpace is reused as the width and clamped at zero.
			if ((Indicator.ExtendLevelsPx > 0) && (Descriptor.StopBarIdx >= args.ToIndex))
			{
				float chartRight = args.CanvasRight - args.ChartRightMargin;
				barSpace = Math.Max(0f, Math.Min(chartRight + (float)Indicator.ExtendLevelsPx, (float)Indicator.GetCanvasRight()) - leftBorder);
			}else{
				barSpace = Math.Max(0f, Math.Min(args.CanvasRight - args.ChartRightMargin + barSpace / 2f, right) - leftBorder);
			}

			Bounds = new SharpDX.RectangleF(leftBorder, (float)coords.X, barSpace, (float)(coords.Y - coords.X));
		}
		else
		{
			// A price with no row gets an empty, non-null rectangle, so Render sees zero width and
			// draws nothing.
			Bounds = default(SharpDX.RectangleF);
		}
	}

	public override void Render(MarketDepthBaseRenderArgs args)
	{
		bool onScreen = false;
		bool levelRendered = false;
		bool boundsCalculated = false;
		if (IsVisible())
		{
			CalcBounds(args);
			boundsCalculated = true;
			if (Bounds != null)
			{
				System.Drawing.RectangleF drawingBounds = GetSystemDrawingRectangleFBounds();
				onScreen = ((SharpDX.RectangleF)Bounds).Width > 0f && ((MarketDepthRenderArgs)args).Bounds.IntersectsWith(drawingBounds);
				if (onScreen)
				{
					RenderLevel(args);
					levelRendered = true;
				}
			}
		}
		// When the block itself is hidden, bounds are computed here instead, so migration marks
		// can still appear for a hidden level that lies on screen.
		if (Indicator.ShowLiquidityMigration && Migration != 0)
		{
			if (!boundsCalculated)
			{
				CalcBounds(args);
				if (Bounds != null)
				{
					System.Drawing.RectangleF drawingBounds = GetSystemDrawingRectangleFBounds();
					onScreen = drawingBounds.Width > 0f && args.Bounds.IntersectsWith(drawingBounds);
				}
			}

			if (levelRendered || onScreen)
			{
				RenderMigration(args);
			}
		}
	}

	protected void RenderLevel(MarketDepthBaseRenderArgs args)
	{
		RenderIteration = args.Iteration;
		SharpDX.RectangleF rect = (SharpDX.RectangleF)Bounds;
		SharpDX.Direct2D1.RenderTarget renderTarget = args.Presentation.RenderTarget;
		SharpDX.Direct2D1.Brush fillBrushDx = args.ColorRender[MarketDepthBaseMVC.HISTORICAL_DOM].ColorFunctionDx(args, MarketDepthBaseMVC.HISTORICAL_DOM, Descriptor.Side, Volume);
		if (fillBrushDx != null)
		{
			renderTarget.FillRectangle(rect, fillBrushDx);
			// Brushes are disposed only outside Solid colour mode; in Solid mode the colour
			// function's brush is kept and reused.
			if (Indicator.ColorMode != ColorMode.Solid)
			{
				fillBrushDx.Dispose();
			}
		}
		// With both options on, Volume 120 and maxVolume 300, the label reads "120 (300)". The
		// maximum is appended only when it exceeds the descriptor's volume, and it stands alone
		// when volumes are off.
		if (Indicator.ShowVolumes || Indicator.ShowMaxVolumes)
		{
			string volumeText = null;
			if (Indicator.ShowVolumes)
			{
				volumeText = Volume.ToString();
			}
			if (Indicator.ShowMaxVolumes)
			{
				if (string.IsNullOrEmpty(volumeText))
				{
					volumeText = maxVolume.ToString();
				}
				else if (maxVolume > Descriptor.Volume)
				{
					volumeText += string.Format(" ({0})", maxVolume);
				}
			}
			// Text needs the block's minimum size, then measured text narrower than the block and
			// shorter than 1.6 times its height. A 10 px row still takes 14 px text, which is
			// clipped to the layout box.
			if (rect.Width >= args.HistoricalVolumeMinWidth && rect.Height * 1.6 > (double)args.HistoricalVolumeMinHeight)
			{
				using (SharpDX.DirectWrite.TextLayout textLayout = new SharpDX.DirectWrite.TextLayout(NinjaTrader.Core.Globals.DirectWriteFactory, volumeText, ((MarketDepthRenderArgs)args).tfVolume, 200f, rect.Height))
				{
					if (rect.Width > textLayout.Metrics.Width && rect.Height * 1.6 > (double)textLayout.Metrics.Height)
					{
						using (SharpDX.Direct2D1.Brush textBrushDx = NinjaTrader.Gui.DxExtensions.ToDxBrush(((MarketDepthMVC)owner).GetVolumeTextBrush(args, Descriptor.Side, Volume), renderTarget))
						{
							renderTarget.DrawTextLayout(new SharpDX.Vector2(rect.X, rect.Y), textLayout, textBrushDx, SharpDX.Direct2D1.DrawTextOptions.Clip);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The square (LC_MARKER_SIZE, bottom-left, inset 1 px) shows LeftAdded or LeftRemoved, and the
	/// outline shows Added or Removed. In each pair the added flag wins, and ask levels take the
	/// ask brushes. A block too small for the square gets none, and a LeftAdded one never falls
	/// back to LeftRemoved.
	/// </summary>
	protected void RenderMigration(MarketDepthBaseRenderArgs args)
	{
		SharpDX.RectangleF rect = (SharpDX.RectangleF)Bounds;
		SharpDX.Direct2D1.RenderTarget renderTarget = args.Presentation.RenderTarget;
		System.Windows.Media.Brush brush = null;
		if ((Migration & Migration.LeftAdded) != 0)
		{
			if (rect.Width > (float)LC_MARKER_SIZE && rect.Height > (float)LC_MARKER_SIZE)
			{
				brush = (Descriptor.Side == TradeSide.Ask) ? ((mzMarketDepth)Indicator).AddedAskVolumeBrush : ((mzMarketDepth)Indicator).AddedBidVolumeBrush;
			}
		}
		else if (((Migration & Migration.LeftRemoved) != 0) && rect.Width > (float)LC_MARKER_SIZE && rect.Height > (float)LC_MARKER_SIZE)
		{
			brush = (Descriptor.Side == TradeSide.Ask) ? ((mzMarketDepth)Indicator).RemovedAskVolumeBrush : ((mzMarketDepth)Indicator).RemovedBidVolumeBrush;
		}
		if (brush != null)
		{
			using (SharpDX.Direct2D1.Brush markerBrushDx = NinjaTrader.Gui.DxExtensions.ToDxBrush(brush, renderTarget))
			{
				renderTarget.FillRectangle(new SharpDX.RectangleF(rect.Left + 1f, rect.Bottom - 1f - (float)LC_MARKER_SIZE, (float)LC_MARKER_SIZE, (float)LC_MARKER_SIZE), markerBrushDx);
			}
		}

		brush = null;
		if ((Migration & Migration.Added) != 0)
		{
			brush = (Descriptor.Side == TradeSide.Ask) ? ((mzMarketDepth)Indicator).AddedAskVolumeBrush : ((mzMarketDepth)Indicator).AddedBidVolumeBrush;
		}
		else if ((Migration & Migration.Removed) != 0)
		{
			brush = (Descriptor.Side == TradeSide.Ask) ? ((mzMarketDepth)Indicator).RemovedAskVolumeBrush : ((mzMarketDepth)Indicator).RemovedBidVolumeBrush;
		}
		if (brush != null)
		{
			using (SharpDX.Direct2D1.Brush outlineBrushDx = NinjaTrader.Gui.DxExtensions.ToDxBrush(brush, args.Presentation.RenderTarget))
			{
				renderTarget.DrawRectangle(TelreVan.NT8.Helper.InflateRetcangleF(rect, -1f, -1f), outlineBrushDx);
			}
		}
	}
}
