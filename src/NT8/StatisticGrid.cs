using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;

using NinjaTrader.Core;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript;
using SharpDX;
using SharpDX.DirectWrite;

using PenStyle = SharpDX.Direct2D1.DashStyle;

namespace TelreVan.NT8
{
    public class StatisticGrid : StatisticGridBase
    {
        private static readonly float FONT_SIZE_MIN = 8;
        private static readonly float FONT_SIZE_MAX = 100;
        private static readonly float FONT_SIZE_STEP = 1;
        private static readonly int MAX_TEXT_WIDTH = 100;
        private static readonly float MIN_SIDE_PADDING = 4;
        private static readonly float FONT_HEIGHT_PADDING = 1.1f;
        private static readonly float LEGEND_WIDTH = 100;


        public StatisticGrid(IIndicator Indicator, IVisual Owner) : base(Indicator, Owner) { }

        public override void CalcBounds(RenderArgs e)
        {
            if (((mzFootprint)Indicator).StatisticGridShow)
            {
                int cellsShown = 0;
                for (int i = 0; i < ((mzFootprint)Indicator).StatisticGridShowArr.Length; i++)
                {
                    if (((mzFootprint)Indicator).StatisticGridShowArr[i])
                    {
                        cellsShown++;
                    }
                }
                // The grid height is one cell per enabled row; with three rows and a cell height
                // of 20 it is 60, anchored to the bottom of the panel.
                float height = cellsShown * ((mzFootprint)Indicator).StatisticGridCellHeight;
                Bounds = new RectangleF(e.Bounds.Left, e.Bounds.Bottom - height, e.Bounds.Width, height);
            }
            else
            {
                // Empty bounds give zero width and height, so Render skips the cells.
                Bounds = default(RectangleF);
            }
        }

        public override void CalculateScaledBounds(Dictionary<int, IFootprintBar> bars)
        {
            if (((mzFootprint)Indicator).StatisticGridShow)
            {
                TopOnScale = ((mzFootprint)Indicator).GetValueByY((int)((RectangleF)Bounds).Top);
                BottomOnScale = ((mzFootprint)Indicator).GetValueByY((int)((RectangleF)Bounds).Bottom);
            }
            else
            {
                // While the grid is hidden both scale edges are set to zero.
                TopOnScale = BottomOnScale = 0;
            }
        }

        public override object GetBoundsDx()
        {
            return Bounds;
        }

        public override string ToPopupString()
        {
            return "";
        }

        public override void Render(RenderArgs e)
        {
            base.Render(e);

            if (((RectangleF)Bounds).Width > 0)
            {
                if (((RectangleF)Bounds).Height > 0)
                {
                    // The longest visible text is measured rather than each cell's own text, so
                    // that one font size fits every cell in the frame.
                    string longestVisibleText = __getLongestVisibleText();

                    // float.MinValue marks that no bar has been laid out yet, so the first bar's
                    // cells start at its own chart left edge and every later cell starts where the
                    // previous one ended.
                    float top = float.MinValue;

                    for (int i = e.FromIndex; i <= e.ToIndex; i++)
                    {
                        if (((FootprintBarsBase)Owner).Bars.TryGetValue(i, out IFootprintBar bar))
                        {
                            // The text format and the show-values flag are settled only once per
                            // frame, using the first bar that is found, and all the other bars
                            // reuse them.
                            if (((FootprintRenderArgs)e).GridStatisticFirst)
                            {
                                // The text gets the bar width minus MIN_SIDE_PADDING on each side;
                                // with a bar 40 wide that leaves 32.
                                float textLength = ((RectangleF)((FootprintBarBase)bar).Bounds).Width - MIN_SIDE_PADDING * 2;

                                if (((mzFootprint)Indicator).StatisticGridAutoscaleValues)
                                {
                                    __pickGridTextFormat((FootprintRenderArgs)e, longestVisibleText,
                                        ((mzFootprint)Indicator).StatisticGridCellHeight, textLength);
                                }
                                else
                                {
                                    // Without autoscaling the configured format is kept and only
                                    // checked against the cell height and the bar width; if it
                                    // does not fit, no values are drawn in any cell.
                                    using (TextLayout ly = new TextLayout(Globals.DirectWriteFactory, longestVisibleText,
                                        ((FootprintRenderArgs)e).GridStatisticTextFormat, MAX_TEXT_WIDTH,
                                        ((mzFootprint)Indicator).StatisticGridCellHeight))
                                    {
                                        ((FootprintRenderArgs)e).RenderGridStatisticValues =
                                            ((mzFootprint)Indicator).StatisticGridCellHeight >
                                            (ly.Metrics.Height * FONT_HEIGHT_PADDING) &&
                                            textLength >= ly.Metrics.Width;
                                    }
                                }

                                ((FootprintRenderArgs)e).GridStatisticFirst = false;
                            }

                            __renderGridBackground((FootprintRenderArgs)e, (FootprintBarBase)bar, ref top);
                        }
                    }
                }
            }

            if (((mzFootprint)Indicator).StatisticGridShowLegend && ((mzFootprint)Indicator).StatisticGridShow)
            {
                __renderLegend((FootprintRenderArgs)e);
            }

            // The scale values are refreshed from the bounds after every render; the bars argument
            // is not used by this override.
            CalculateScaledBounds(null);
        }

        private void __renderLegend(FootprintRenderArgs footprintRenderArgs)
        {
            RectangleF rect = (RectangleF)Bounds;

            float top = rect.Top;
            float bottom = top + ((mzFootprint)Indicator).StatisticGridCellHeight;

            SharpDX.Direct2D1.Brush backgroundDx = footprintRenderArgs.Presentation.ChartControl.Properties.ChartBackground.ToDxBrush(footprintRenderArgs.Presentation.RenderTarget);

            for (int i = 0; i < ((mzFootprint)Indicator).StatisticGridShowArr.Length; i++)
            {
                if (((mzFootprint)Indicator).StatisticGridShowArr[i])
                {
                    // The legend column is fixed at LEGEND_WIDTH from the left edge and is painted
                    // over the grid cells beneath it with the chart background.
                    RectangleF legendBounds = new RectangleF(0, top, LEGEND_WIDTH, bottom - top);

                    footprintRenderArgs.Presentation.RenderTarget.FillRectangle(legendBounds, backgroundDx);

                    using (TextLayout ly = new TextLayout(Globals.DirectWriteFactory, ((mzFootprint)Indicator).StatisticGridLegendArr[i],
                        footprintRenderArgs.GridStatisticLegengTextFormat, MAX_TEXT_WIDTH, bottom - top))
                    {
                        // Legend text is drawn only when it fits the cell, using the same height
                        // margin as the value cells; otherwise only the box is drawn.
                        if (((bottom - top) > (ly.Metrics.Height * FONT_HEIGHT_PADDING)) && LEGEND_WIDTH >= ly.Metrics.Width)
                        {
                            footprintRenderArgs.Presentation.RenderTarget.DrawTextLayout(
                                new SharpDX.Vector2((LEGEND_WIDTH - ly.Metrics.Width) / 2, top + (bottom - top - ly.Metrics.Height) / 2),
                                ly, ((mzFootprint)Indicator).StatisticGridValuesBrushDx);
                        }
                    }

                    footprintRenderArgs.Presentation.RenderTarget.DrawRectangle(
                        legendBounds,
                        ((mzFootprint)Indicator).StatisticGridCellBorderStroke.BrushDX,
                        ((mzFootprint)Indicator).StatisticGridCellBorderStroke.Width,
                        ((mzFootprint)Indicator).StatisticGridCellBorderStroke.StrokeStyle);

                    // Rows advance only for enabled figures, so row positions match those of the
                    // value cells.
                    top = bottom;
                    bottom = bottom + ((mzFootprint)Indicator).StatisticGridCellHeight;
                }
            }

            // The brush is created on each call from the chart background and has to be released
            // here.
            backgroundDx?.Dispose();
        }

        /// <summary>
        /// prevX is shared across the bars of one frame; each cell spans from the previous cell's
        /// right edge to this bar's right edge, which leaves no gaps between neighbouring bars.
        /// </summary>
        private void __renderGridBackground(FootprintRenderArgs footprintRenderArgs,
            FootprintBarBase bar, ref float prevX)
        {
            if (bar.Bounds != null && bar.ChartBounds != null)
            {
                float left = prevX == float.MinValue ? ((RectangleF)bar.ChartBounds).Left : prevX;
                float width = ((RectangleF)bar.ChartBounds).Right - left;
                prevX += width;

                RectangleF chartBounds = (RectangleF)Bounds;
                float top = chartBounds.Top;
                float bottom = top + ((mzFootprint)Indicator).StatisticGridCellHeight;

                for (int i = 0; i < ((mzFootprint)Indicator).StatisticGridShowArr.Length; i++)
                {
                    if (((mzFootprint)Indicator).StatisticGridShowArr[i])
                    {
                        RectangleF rect = new RectangleF(left, top, width, bottom - top);

                        string text = "";

                        SharpDX.Direct2D1.Brush cellBrushDx = null;

                        // The row index selects which bar figure is shown; indexes that match none
                        // of these branches leave the text empty and the cell unfilled.
                        if (i == FootprintBaseMVC.STATGRID_TRADES)
                        {
                            long tradesNumber = bar.TradesNumber;
                            text = __valueToString(tradesNumber);

                            long maxValue = ((FootprintBars)Owner).StatMaxTradesNumber;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, tradesNumber);
                        }
                        else if (i == FootprintBaseMVC.STATGRID_VOLUME)
                        {
                            long volume = bar.Volume;
                            text = __valueToString(volume);

                            long maxValue = ((FootprintBars)Owner).StatMaxBarVolume;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, volume);
                        }
                        else if (i == FootprintBaseMVC.STATGRID_BUYVOLUME)
                        {
                            long buyVolume = bar.BuyVolume;
                            text = __valueToString(buyVolume);

                            // Index 0 of StatMaxSideVolume holds the buy side maximum and index 1
                            // the sell side maximum.
                            long maxValue = ((FootprintBars)Owner).StatMaxSideVolume[0];

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, buyVolume);
                        }
                        else if (i == FootprintBaseMVC.STATGRID_SELLVOLUME)
                        {
                            long sellVolume = bar.SellVolume;
                            text = __valueToString(sellVolume);

                            long maxValue = ((FootprintBars)Owner).StatMaxSideVolume[1];

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, sellVolume);
                        }
                        else if (i == FootprintBaseMVC.STATGRID_DELTA)
                        {
                            long delta = bar.Delta;
                            text = __valueToString(delta);

                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            // Signed figures take the bid brush when negative and the ask brush
                            // otherwise, and are shaded by their absolute size.
                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                delta < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(delta));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_DELTAPERCENT)
                        {
                            double deltaPercentage = bar.DeltaPercentage;
                            text = string.Format("{0:N1}", deltaPercentage);

                            // The percentage and its maximum are both scaled by 100 into whole
                            // numbers, so shading keeps two decimal places; 12.34 becomes 1234.
                            long maxValue = (long)(((FootprintBars)Owner).StatMaxAbsDeltaPercentage * 100);

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                deltaPercentage < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs((long)Math.Round(deltaPercentage * 100)));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE)
                        {
                            long absoluteDeltaAverage = bar.AbsoluteDeltaAverage;
                            text = __valueToString(absoluteDeltaAverage);

                            // Every delta-type row is shaded against the same absolute delta
                            // maximum.
                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(absoluteDeltaAverage));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_DELTACUMULATIVE)
                        {
                            long deltaCumulative = bar.DeltaCumulative;
                            text = __valueToString(deltaCumulative);

                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                deltaCumulative < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(deltaCumulative));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_MINDELTA)
                        {
                            long minDelta = bar.MinDelta;
                            text = __valueToString(minDelta);

                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                minDelta < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(minDelta));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_MAXDELTA)
                        {
                            long maxDelta = bar.MaxDelta;
                            text = __valueToString(maxDelta);

                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                maxDelta < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(maxDelta));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_DELTACHANGE)
                        {
                            long deltaChange = bar.DeltaChange;
                            text = __valueToString(deltaChange);

                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                deltaChange < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(deltaChange));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_COTLOW)
                        {
                            long cotLow = bar.COTLow;
                            text = __valueToString(cotLow);

                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                cotLow < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(cotLow));
                        }
                        else if (i == FootprintBaseMVC.STATGRID_COTHIGH)
                        {
                             long cotHigh = bar.COTHigh;
                            text = __valueToString(cotHigh);

                            long maxValue = ((FootprintBars)Owner).StatMaxAbsDelta;

                            cellBrushDx = Helper.BrushDxByValue(footprintRenderArgs.Presentation.RenderTarget,
                                cotHigh < 0 ? ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush : ((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MinAlpha,
                                footprintRenderArgs.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT].MaxAlpha,
                                maxValue, Math.Abs(cotHigh));
                        }

                        if (cellBrushDx != null)
                        {
                            footprintRenderArgs.Presentation.RenderTarget.FillRectangle(rect, cellBrushDx);
                            // Each cell creates its own brush, so it is released right after the
                            // fill.
                            cellBrushDx.Dispose();
                        }

                        if (footprintRenderArgs.RenderGridStatisticValues)
                        {
                            float textLength = rect.Width - MIN_SIDE_PADDING * 2;

                            using (TextLayout ly = new TextLayout(Globals.DirectWriteFactory, text,
                                footprintRenderArgs.GridStatisticTextFormat, textLength, float.MaxValue)
                            { WordWrapping = SharpDX.DirectWrite.WordWrapping.NoWrap })
                            {
                                // With the grid's autoscale on the text is drawn even when it
                                // overflows the cell; otherwise it needs both the height margin and
                                // the full width. The && binds tighter than ||, so the autoscale
                                // flag alone is enough.
                                if (((IFootprintIndicator)Indicator).StatisticGridAutoscaleValues || (bottom - top) > (ly.Metrics.Height * FONT_HEIGHT_PADDING)
                                    && textLength >= ly.Metrics.Width)
                                {
                                    footprintRenderArgs.Presentation.RenderTarget.DrawTextLayout(
                                        new SharpDX.Vector2(rect.Left + MIN_SIDE_PADDING, top + (bottom - top - ly.Metrics.Height) / 2),
                                        ly, ((mzFootprint)Indicator).StatisticGridValuesBrushDx);
                                }
                            }
                        }

                        // Borders are left out on cells narrower than 8 pixels.
                        if (((mzFootprint)Indicator).StatisticGridShowCellBorder && rect.Width >= 8)
                        {
                            footprintRenderArgs.Presentation.RenderTarget.DrawRectangle(rect,
                                ((mzFootprint)Indicator).StatisticGridCellBorderStroke.BrushDX,
                                ((mzFootprint)Indicator).StatisticGridCellBorderStroke.Width,
                                ((mzFootprint)Indicator).StatisticGridCellBorderStroke.StrokeStyle);
                        }

                        top = bottom;
                        bottom = bottom + ((mzFootprint)Indicator).StatisticGridCellHeight;
                    }
                }
            }
        }

        private void __pickGridTextFormat(FootprintRenderArgs footprintRenderArgs, string text,
            float height, float textWidth)
        {
            NinjaTrader.Gui.Tools.SimpleFont simpleFont = ((mzFootprint)Indicator).StatisticGridSimpleFont;

            float fontSize = FONT_SIZE_MIN;

            List<TextFormat> fontFormats = new List<TextFormat>();

            // Each step adds one format and measures the text with it; the loop ends at the first
            // failure or after the size passes FONT_SIZE_MAX.
            while (fontSize <= FONT_SIZE_MAX)
            {
                var pair = simpleFont.Family.FamilyNames.First();

                TextFormat textFormat = new TextFormat(Globals.DirectWriteFactory,
                    pair.Value,
                    simpleFont.Bold ? SharpDX.DirectWrite.FontWeight.Bold : SharpDX.DirectWrite.FontWeight.Normal,
                    simpleFont.Italic ? SharpDX.DirectWrite.FontStyle.Italic : SharpDX.DirectWrite.FontStyle.Normal,
                    fontSize);

                fontFormats.Add(textFormat);

                using (TextLayout ly = new TextLayout(Globals.DirectWriteFactory, text, textFormat, MAX_TEXT_WIDTH, height))
                {
                    // The text fits when the cell is taller than the line height plus a tenth, and
                    // the space between the side paddings is at least as wide as the text.
                    footprintRenderArgs.RenderGridStatisticValues =
                        height > (ly.Metrics.Height * FONT_HEIGHT_PADDING) && textWidth >= ly.Metrics.Width;
                }

                if (!footprintRenderArgs.RenderGridStatisticValues)
                {
                    break;
                }

                fontSize += FONT_SIZE_STEP;
            }

            // A count of exactly one means even the minimum size did not fit, so the flag stays
            // false and the previous format is kept.
            if (fontFormats.Count > 1)
            {
                footprintRenderArgs.RenderGridStatisticValues = true;

                footprintRenderArgs.GridStatisticTextFormat?.Dispose();

                // The loop stops at the first size that no longer fits, so the last entry is the
                // failing one and the one before it is the largest size that fits. With
                // FONT_SIZE_MIN 8 and step 1, stopping at 13 leaves 12.
                TextFormat tf = fontFormats[fontFormats.Count - 2];

                // A fresh TextFormat is built because every format in the list is disposed below,
                // including the one chosen here.
                footprintRenderArgs.GridStatisticTextFormat = new TextFormat(Globals.DirectWriteFactory,
                    tf.FontFamilyName, tf.FontWeight, tf.FontStyle, tf.FontSize);

                footprintRenderArgs.GridStatisticTextFormat.TextAlignment =
                    Helper.NinjaCellTextAlignmentToSharpDXTextAlignment(((mzFootprint)Indicator).StatisticGridAlignValues);
            }

            foreach (TextFormat tf in fontFormats)
            {
                tf.Dispose();
            }
        }
    }
}
