/*
 * Draws one footprint bar with Direct2D. CalcBounds first lays out the bar's outer rectangle, its
 * chart rectangle and one rectangle per footprint side, and Render then draws inside those
 * rectangles. Render draws, in order: support/resistance zones, the border, the bar value area,
 * the session POC and VA lines, unfinished auctions, each enabled footprint side, the bar
 * statistics stacked above or below the bar, and the POC outlines. Each side walks its price rows
 * through RenderFootprint and RenderRowsItem, which hand each row to a bid/ask renderer or a
 * single-value renderer. Font sizes for values and statistics are fitted by stepping through
 * candidate sizes and are stored in the shared FootprintRenderArgs. First flags in those args make
 * only the bar that finds a flag still set do the sizing, and later bars reuse the stored formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using NinjaTrader.Core;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Brush = SharpDX.Direct2D1.Brush;
using Rectangle = SharpDX.Rectangle;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Tools;

namespace TelreVan.NT8
{
    public partial class FootprintBar : AggregatedFootprintBarBase
    {
        /// <summary>
        /// Horizontal gap in pixels added on each side of the delimiter that separates the bid
        /// value from the ask value in a bid/ask row.
        /// </summary>
        public static readonly float DELIMITER_OUTER_MARGIN = 3f;
        /// <summary>
        /// Horizontal padding between a row value and the edge of its side rectangle. Fit checks
        /// subtract twice this from the side width, once for each edge.
        /// </summary>
        public static readonly float VALUE_OUTER_MARGIN = 3f;
        /// <summary>
        /// Vertical gap between the bar edge and the first statistic line, and between stacked
        /// statistic lines.
        /// </summary>
        public static readonly float STAT_MARGIN = 6f;
        /// <summary>
        /// Maximum layout width given to every TextLayout, large enough that values do not wrap.
        /// RenderBidAskTypeRow also shifts bid text left by this amount. With the trailing-aligned
        /// bid format built in RenderTextFormats, that shift makes the text end exactly at xBid.
        /// </summary>
        public static readonly float STAT_H_PLACEHOLDER = 400f;
        /// <summary>
        /// Maximum layout height for statistic text.
        /// </summary>
        public static readonly float STAT_V_PLACEHOLDER = 100f;
        /// <summary>
        /// Row height is multiplied by this before it is compared with the text height, so text up
        /// to 10% taller than the row still counts as fitting. Example: a 12 px row gives 13.2, so
        /// 13 px text passes.
        /// </summary>
        public static readonly float CLUSTER_V_SCALE = 1.1f;
        /// <summary>
        /// Fraction of the bar width available to one-column statistics when fonts are autoscaled.
        /// Example: a 100 px bar allows 70 px.
        /// </summary>
        public static readonly float STAT_H_SCALE = 0.7f;
        /// <summary>
        /// Fallback text drawn in a bid/ask row when the full value does not fit but this shorter
        /// text does.
        /// </summary>
        public static readonly string SHORT_VALUE = "...";
        /// <summary>
        /// One-character probe used when autoscaling is off, to decide whether any row value can
        /// fit with the current format.
        /// </summary>
        public static readonly string RENDER_TEST_VALUE = "x";

        /// <summary>
        /// Passed as the isBidAskValue argument of RenderSingleValueTypeRow. Bid and Ask styles
        /// pass true; TradesNumber, Volume and other styles pass !LEFT, that is false.
        /// </summary>
        private static readonly bool LEFT = true;

        /// <summary>
        /// Font fitting runs from 7 to 20 in steps of 0.25, which gives 53 candidate sizes. Both
        /// 0.25 steps and these bounds are exact in binary floating point, so no size is skipped.
        /// </summary>
        private static readonly float FONT_MIN_SIZE = 7f;
        private static readonly float FONT_MAX_SIZE = 20f;
        private static readonly float FONT_STEP_SIZE = 0.25f;

        public override object GetBoundsDx()
        {
            return Helper.JoinRectangleF((RectangleF)Bounds, (RectangleF)this.BarMarker.Bounds);
        }

        /// <summary>
        /// Places the bar from its index and its High/Low prices: Bounds for the footprint area,
        /// ChartBounds for the price bar, and SideBounds for each enabled side. It then widens
        /// Bounds to take in the BarMarker. SideBounds are computed before that widening, so they
        /// keep the unwidened positions.
        /// </summary>
        public override void CalcBounds(RenderArgs e)
        {
            base.CalcBounds(e);

            FootprintRenderArgs args = (FootprintRenderArgs)e;

            // Screen x of this bar, taken from its index.
            float xBar = Indicator.GetXByBarIdx(BarIdx);

            float yHi;
            float yLo;
            // The top of the high price row becomes the bar's top edge.
            Indicator.GetYsAroundPrice(Hi, out yHi, out yLo);

            // The bottom of the low price row goes into yLoTemp, so the bar's height covers both
            // the high row and the low row completely.
            Indicator.GetYsAroundPrice(Lo, out yLo, out float yLoTemp);

            float xLeft = 0f;
            float xRight = 0f;

            // The one-side layout depends on which side is enabled. If neither side is enabled,
            // both x values stay 0.
            if (args.SidesCount == 1)
            {
                if (Indicator.FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].FootprintStyle != FootprintStyle.None)
                {
                    // Example: xBar 500, BarSpace 40, BarWidth 10 and OuterMargin 2 give xLeft =
                    // 500-40+5+2 = 467 and xRight = 500-40+6 = 466.
                    xLeft = xBar - args.BarSpace + args.BarWidth / 2f + Indicator.OuterMargin;
                    xRight = xBar - args.BarSpace + (args.BarWidth + Indicator.OuterMargin) / 2f;
                }
                else if (Indicator.FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].FootprintStyle != FootprintStyle.None)
                {
                    xLeft = xBar + args.BarWidth / 2f + FootprintBarsBase.INNER_MARGIN;
                    xRight = xBar - (args.BarWidth + Indicator.OuterMargin) / 2f - FootprintBarsBase.INNER_MARGIN;
                }
            }
            else
            {
                // With two sides, each edge is the smaller of the spacing-based position and xBar
                // minus the minimum side width. This keeps each edge at least that far left of the
                // bar's x.
                xLeft = Math.Min(xBar - args.BarSpace / 2f + Indicator.OuterMargin, xBar - FootprintBarsBase.FOOTRPRINT_SIDE_MIN_WIDTH);
                xRight = Math.Min(xBar - args.BarSpace / 2f, xBar - FootprintBarsBase.FOOTRPRINT_SIDE_MIN_WIDTH);
            }

            // Height is clamped at zero, so inverted y values produce an empty rectangle instead
            // of a negative height.
            Bounds = new RectangleF(
                xLeft, // left
                yHi, // top
                args.Width, // width
                Math.Max(0f, yLoTemp - yHi)); // height

            ChartBounds = new RectangleF(
                xRight, // left
                yHi, // top
                args.BarSpace, // width
                Math.Max(0f, yLoTemp - yHi)); // height

            // The left side is anchored at the Bounds left edge. A disabled side gets an empty
            // rectangle, which gives zero-width row rectangles later.
            if (Indicator.FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].FootprintStyle != FootprintStyle.None)
                SideBounds[FootprintBaseMVC.LEFT_FOOTPRINT] = new RectangleF(((RectangleF)Bounds).Left, yHi, args.SideWidth, ((RectangleF)Bounds).Height);
            else
                SideBounds[FootprintBaseMVC.LEFT_FOOTPRINT] = new RectangleF();

            // The right side is anchored so that it ends at the Bounds right edge. With two sides
            // and args.Width wider than two side widths, a gap is left between them.
            if (Indicator.FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].FootprintStyle != FootprintStyle.None)
                SideBounds[FootprintBaseMVC.RIGHT_FOOTPRINT] = new RectangleF(((RectangleF)Bounds).Right - args.SideWidth, yHi, args.SideWidth, ((RectangleF)Bounds).Height);
            else
                SideBounds[FootprintBaseMVC.RIGHT_FOOTPRINT] = new RectangleF();

            // Left becomes the smaller of the marker's right edge and the current left, and right
            // the larger of the marker's left edge and the current right. Bounds therefore only
            // grows. Example: Bounds 467..517 and marker 440..460 give left = min(460, 467) = 460
            // and right = max(440, 517) = 517.
            float left = Math.Min(((RectangleF)this.BarMarker.Bounds).Right, ((RectangleF)Bounds).Left);
            float right = Math.Max(((RectangleF)this.BarMarker.Bounds).Left, ((RectangleF)Bounds).Right);
            Bounds = new RectangleF(left, ((RectangleF)Bounds).Top, right - left, ((RectangleF)Bounds).Height);
        }

        /// <summary>
        /// Draws the bar layer by layer in a fixed order, so that later layers (values, statistics,
        /// POC outlines) paint over earlier fills such as the value area and unfinished auctions.
        /// </summary>
        public override void Render(RenderArgs e)
        {
            base.Render(e);

            FootprintRenderArgs args = (FootprintRenderArgs)e;

            // Zones are drawn before the FromIndex check below, so zones from bars left of the
            // visible range can still reach into view.
            if (args.Flags.HasFlag(FootprintRenderFlags.SRZones) && HasTail())
            {
                IFootprintBar endOfSessionBar = this;
                // Reports whether this bar is in the current session and outputs that session's
                // end bar, which limits how far zones may extend.
                Boolean isCurrentSession = Owner.IsCurrentSession(this, out endOfSessionBar);

                // Each zone type starts with the canvas right edge as its horizontal limit.
                args.SRZoneMaximalEnd = e.Presentation.ChartControl.CanvasRight;

                if (Indicator.ShowImbalanceSRZones && endOfSessionBar != null)
                {
                    // Zones break at the session end when this bar is not in the current session.
                    // If the end bar is visible, zones stop at its right edge. If the end bar is
                    // before the visible range, a limit of 0 hides them. If it is after the range,
                    // the canvas edge stays the limit.
                    if (!isCurrentSession && Indicator.ImbalanceSRZonesBreakOnSession)
                    {
                       if (endOfSessionBar.BarIdx >= e.FromIndex && endOfSessionBar.BarIdx <= e.ToIndex)
                            args.SRZoneMaximalEnd = Math.Min(args.SRZoneMaximalEnd, ((RectangleF)((FootprintBarBase)endOfSessionBar).Bounds).Right);
                        else if (endOfSessionBar.BarIdx < e.FromIndex)
                            args.SRZoneMaximalEnd = 0;
                    }

                    // A limit of zero suppresses drawing. ZoneBrushIdx tells the zone renderer
                    // which brush set to use.
                    if (args.SRZoneMaximalEnd > 0)
                    {
                        args.ZoneBrushIdx = BaseFootprintRenderArgs.IMBALANCE_ZONE;
                        ImbalanceSRZones.Render(e);
                    }
                }

                // The limit is reset so that clipping computed for imbalance zones does not carry
                // over to absorption zones.
                args.SRZoneMaximalEnd = e.Presentation.ChartControl.CanvasRight;

                if (Indicator.ShowAbsorptionSRZones && endOfSessionBar != null)
                {
                    // As for imbalance zones: a session bar before the range hides the zones.
                    if (!isCurrentSession && Indicator.AbsorptionSRZonesBreakOnSession)
                    {
                        if (endOfSessionBar.BarIdx >= e.FromIndex && endOfSessionBar.BarIdx <= e.ToIndex)
                            args.SRZoneMaximalEnd = Math.Min(args.SRZoneMaximalEnd, ((RectangleF)((FootprintBarBase)endOfSessionBar).Bounds).Right);
                        else if (endOfSessionBar.BarIdx < e.FromIndex)
                            args.SRZoneMaximalEnd = 0;
                    }

                    if (args.SRZoneMaximalEnd > 0)
                    {
                        args.ZoneBrushIdx = BaseFootprintRenderArgs.ABSORPTION_ZONE;
                        AbsorptionSRZones.Render(e);
                    }
                }
            }

            // Everything below is drawn only for bars at or after the first visible index.
            if (BarIdx >= args.FromIndex)
            {

                #region Render bar border
                if (Indicator.ShowBarBorder && args.Flags.HasFlag(FootprintRenderFlags.Border))
                    e.Presentation.RenderTarget.DrawRectangle((RectangleF)Bounds, Indicator.BarBorderStroke.BrushDX, Indicator.BarBorderStroke.Width, Indicator.BarBorderStroke.StrokeStyle);
                #endregion

                #region Render bar VA
                float yHi = 0f;
                float yLo = 0f;
                // Fills a full-width band from the top of the VAH row to the bottom of the VAL
                // row, so both boundary rows lie inside the band.
                if (Indicator.ShowBarVA && args.Flags.HasFlag(FootprintRenderFlags.BarVA))
                {
                    Indicator.GetYsAroundPrice(VAH, out yHi, out yLo);
                    Indicator.GetYsAroundPrice(VAL, out _, out float yLoVA);;

                    e.Presentation.RenderTarget.FillRectangle(new RectangleF(((RectangleF)Bounds).Left, yHi, ((RectangleF)Bounds).Width, yLoVA - yHi), Indicator.BarVABrushDx);
                }
                #endregion

                #region Render session POC
                // A session POC line is drawn only for bars that have an entry under their own
                // index.
                if (Indicator.ShowSessionPOC && Session.POCs.ContainsKey(this.BarIdx))
                {
                    yHi = Indicator.GetYByPrice(Session.POCs[this.BarIdx]);
                    e.Presentation.RenderTarget.DrawLine(new Vector2(((RectangleF)Bounds).Left, yHi), new Vector2(((RectangleF)Bounds).Right, yHi), Indicator.SessionPOCStroke.BrushDX, Indicator.SessionPOCStroke.Width, Indicator.SessionPOCStroke.StrokeStyle);
                }
                #endregion

                #region Render session VA
                if (Indicator.ShowSessionVA)
                {
                    if (Session.VAHs.ContainsKey(this.BarIdx))
                    {
                        // The VAH line sits on the top edge of the VAH row.
                        Indicator.GetYsAroundPrice(Session.VAHs[this.BarIdx], out yHi, out yLo);
                        e.Presentation.RenderTarget.DrawLine(new Vector2(((RectangleF)Bounds).Left, yHi), new Vector2(((RectangleF)Bounds).Right, yHi), Indicator.SessionVAStroke.BrushDX, Indicator.SessionVAStroke.Width, Indicator.SessionVAStroke.StrokeStyle);
                    }
                    if (Session.VALs.ContainsKey(this.BarIdx))
                    {
                        // The VAL line sits on the bottom edge of the VAL row, so the two lines
                        // enclose the value area rows.
                        Indicator.GetYsAroundPrice(Session.VALs[this.BarIdx], out var yHiVal, out var yLoVal);
                        e.Presentation.RenderTarget.DrawLine(new Vector2(((RectangleF)Bounds).Left, yLoVal), new Vector2(((RectangleF)Bounds).Right, yLoVal), Indicator.SessionVAStroke.BrushDX, Indicator.SessionVAStroke.Width, Indicator.SessionVAStroke.StrokeStyle);
                    }
                }
                #endregion

                #region Render bar UA
                if (Indicator.ShowUnfinishedAuction && args.Flags.HasFlag(FootprintRenderFlags.UnfinishedAuction))
                {
                    // A price of zero or less means that side has no unfinished auction.
                    if (UnfinishedAuctionHigh > 0)
                        RenderUnfinishedAuction(UnfinishedAuctionHigh, args);

                    if (UnfinishedAuctionLow > 0)
                        RenderUnfinishedAuction(UnfinishedAuctionLow, args);
                }
                #endregion

                #region Render footprint
                // The index i selects both the presentation settings and the SideBounds slot for
                // that side.
                for (int i = 0; i < Indicator.FootprintPresentation.Length; i++)
                    if (Indicator.FootprintPresentation[i].FootprintStyle != FootprintStyle.None)
                        RenderFootprint(i, args);
                #endregion

                #region Render bar statistic
                if (args.Flags.HasFlag(FootprintRenderFlags.BarStatistic))
                {
                    if (Indicator.ShowBarDelta ||
                        Indicator.ShowBarMinMaxDelta ||
                        Indicator.ShowBarCOT ||
                        Indicator.ShowBarDeltaPercent ||
                        Indicator.ShowBarVolume ||
                        Indicator.ShowBarAbsoluteDeltaAverage)
                    {
                        if (!IsEmpty)
                        {
                            // Runs on the first bar that draws statistics in a pass, with
                            // autoscaling on. One-column text is fitted to the formatted
                            // AutoscaledMaxBarVolume in 70% of the width. Two-column text is
                            // fitted to "00.00" in 40% of the width (half, times 0.8). Example: a
                            // 100 px bar allows 70 px and 40 px.
                            if (Indicator.AutoscaleValues && args.BarStatisticFirst)
                            {
                                RenderBarStatitsticsValueToString(BaseFootprintRenderArgs.ONE_COLUMN_STATISTICS, args, barStatisticValueToString(Owner.AutoscaledMaxBarVolume), ((RectangleF)Bounds).Width * STAT_H_SCALE);
                                RenderBarStatitsticsValueToString(BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS, args, "00.00", ((RectangleF)Bounds).Width / 2f * 0.8f);
                                args.BarStatisticFirst = false;
                            }

                            // With autoscaling on, statistics are skipped when fitting found no
                            // size for either layout. With it off, they always proceed to the
                            // per-value width checks.
                            if (args.RenderBarStatisticValues[BaseFootprintRenderArgs.ONE_COLUMN_STATISTICS] || args.RenderBarStatisticValues[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS] || !Indicator.AutoscaleValues)
                            {
                                // SellVolume is used as the bid side and BuyVolume as the ask side
                                // in every comparison below.
                                long bidVol = this.SellVolume;
                                long askVol = this.BuyVolume;
                                // yClusterStat is the running edge that statistic lines stack
                                // from. When bid exceeds ask, lines stack upward from the top
                                // edge; otherwise, ties included, they stack downward from the
                                // bottom edge.
                                float yClusterStat = bidVol > askVol ? ((RectangleF)Bounds).Top : ((RectangleF)Bounds).Bottom;

                                if (args.RenderBarStatisticValues[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS] || !Indicator.AutoscaleValues)
                                {
                                    #region Render min/max delta
                                    if (Indicator.ShowBarMinMaxDelta)
                                    {
                                        float yMinDelta;
                                        using (TextLayout tlMin = new TextLayout(Globals.DirectWriteFactory, barStatisticValueToString(MinDelta), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            // Stacking upward, a line's top is the edge minus the
                                            // margin minus the text height. Stacking downward, it
                                            // is the edge plus the margin.
                                            yMinDelta = bidVol > askVol ? yClusterStat - STAT_MARGIN - tlMin.Metrics.Height : yClusterStat + STAT_MARGIN;

                                            // With autoscaling the font was already fitted, so the
                                            // text is drawn unconditionally. Without it, text is
                                            // drawn only if it fits in half the bar width.
                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= tlMin.Metrics.Width)
                                                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(((RectangleF)Bounds).Left + (((RectangleF)Bounds).Width / 2f - tlMin.Metrics.Width) / 2f, yMinDelta), tlMin,
                                                MinDelta < 0 ? Indicator.BarBidDeltaBrushDx : Indicator.BarAskDeltaBrushDx);
                                        }
                                        using (TextLayout tlMax = new TextLayout(Globals.DirectWriteFactory, barStatisticValueToString(MaxDelta), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {

                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= tlMax.Metrics.Width)
                                                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(((RectangleF)Bounds).Right - (((RectangleF)Bounds).Width / 2f + tlMax.Metrics.Width) / 2f, yMinDelta), tlMax,
                                                MaxDelta < 0 ? Indicator.BarBidDeltaBrushDx : Indicator.BarAskDeltaBrushDx);

                                            // The edge advances by one line height plus the
                                            // margin, using the max text's height. The edge moves
                                            // even when the text was not drawn, which keeps line
                                            // positions stable.
                                            yClusterStat = bidVol > askVol ? yClusterStat - tlMax.Metrics.Height - STAT_MARGIN : yClusterStat + tlMax.Metrics.Height + STAT_MARGIN;
                                        }
                                    }
                                    #endregion

                                    #region Render delta percent
                                    if (Indicator.ShowBarDeltaPercent)
                                    {
                                        float yDeltaPercent;
                                        // Bid and ask shares of the bar volume as N2 percentages.
                                        // Example: bid 300 and ask 100 give 75.00 on the left and
                                        // 25.00 on the right.
                                        using (TextLayout tlDeltaBidPercent = new TextLayout(Globals.DirectWriteFactory, string.Format("{0:N2}", (float)bidVol / (bidVol + askVol) * 100), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            yDeltaPercent = bidVol > askVol ? yClusterStat - STAT_MARGIN - tlDeltaBidPercent.Metrics.Height : yClusterStat + STAT_MARGIN;

                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= tlDeltaBidPercent.Metrics.Width)
                                                e.Presentation.RenderTarget.DrawTextLayout(
                                                    new Vector2(((RectangleF)Bounds).Left + (((RectangleF)Bounds).Width / 2f - tlDeltaBidPercent.Metrics.Width) / 2f, yDeltaPercent),
                                                    tlDeltaBidPercent,
                                                    Indicator.BarBidDeltaBrushDx);
                                        }
                                        using (TextLayout tlDeltaAskPercent = new TextLayout(Globals.DirectWriteFactory, string.Format("{0:N2}", (float)askVol / (bidVol + askVol) * 100), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= tlDeltaAskPercent.Metrics.Width)
                                                e.Presentation.RenderTarget.DrawTextLayout(
                                                    new Vector2(((RectangleF)Bounds).Right - (((RectangleF)Bounds).Width / 2f + tlDeltaAskPercent.Metrics.Width) / 2f, yDeltaPercent),
                                                    tlDeltaAskPercent,
                                                    Indicator.BarAskDeltaBrushDx);

                                            yClusterStat = bidVol > askVol ? yClusterStat - tlDeltaAskPercent.Metrics.Height - STAT_MARGIN : yClusterStat + tlDeltaAskPercent.Metrics.Height + STAT_MARGIN;
                                        }
                                    }
                                    #endregion

                                    #region Render bar RangeOrderDelta
                                    if (Indicator.ShowBarCOT)
                                    {
                                        float yRangeStat;
                                        // COT low and high are drawn in the left and right halves
                                        // like min/max delta. Each value also gets an outline in
                                        // its own color.
                                        using (TextLayout tlLow = new TextLayout(Globals.DirectWriteFactory, barStatisticValueToString(COTLow), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            yRangeStat = bidVol > askVol ? yClusterStat - STAT_MARGIN - tlLow.Metrics.Height : yClusterStat + STAT_MARGIN;

                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= tlLow.Metrics.Width)
                                            {
                                                Vector2 point = new Vector2(((RectangleF)Bounds).Left + (((RectangleF)Bounds).Width / 2f - tlLow.Metrics.Width) / 2f, yRangeStat);
                                                Brush brush = COTLow < 0 ? Indicator.BarBidDeltaBrushDx : Indicator.BarAskDeltaBrushDx;

                                                e.Presentation.RenderTarget.DrawTextLayout(point, tlLow, brush);
                                                // The outline is 4 px wider than the text, with 2 px
                                                // on each side, and exactly the text's height.
                                                e.Presentation.RenderTarget.DrawRectangle(new RectangleF(point.X - 2, point.Y, tlLow.Metrics.Width + 4, tlLow.Metrics.Height), brush);
                                            }
                                        }
                                        using (TextLayout tlHigh = new TextLayout(Globals.DirectWriteFactory, barStatisticValueToString(COTHigh), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= tlHigh.Metrics.Width)
                                            {
                                                Vector2 point = new Vector2(((RectangleF)Bounds).Right - (((RectangleF)Bounds).Width / 2f + tlHigh.Metrics.Width) / 2f, yRangeStat);
                                                Brush   brush = COTHigh < 0 ? Indicator.BarBidDeltaBrushDx : Indicator.BarAskDeltaBrushDx;

                                                e.Presentation.RenderTarget.DrawTextLayout(point, tlHigh, brush);
                                                e.Presentation.RenderTarget.DrawRectangle(new RectangleF(point.X - 2, point.Y, tlHigh.Metrics.Width + 4, tlHigh.Metrics.Height), brush);
                                            }

                                            yClusterStat = bidVol > askVol ? yClusterStat - tlHigh.Metrics.Height - STAT_MARGIN : yClusterStat + tlHigh.Metrics.Height + STAT_MARGIN;
                                        }
                                    }
                                    #endregion
                                }
                                // One-column statistics are centered across the full bar width,
                                // each on its own line.
                                if (args.RenderBarStatisticValues[BaseFootprintRenderArgs.ONE_COLUMN_STATISTICS] || !Indicator.AutoscaleValues)
                                {
                                    #region Render volume
                                    if (Indicator.ShowBarVolume)
                                    {
                                        using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, barStatisticValueToString(this.Volume), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.ONE_COLUMN_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            float yStat = bidVol > askVol ? yClusterStat - STAT_MARGIN - textLayout.Metrics.Height : yClusterStat + STAT_MARGIN;

                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= textLayout.Metrics.Width)
                                                using (Brush brush = e.Presentation.ChartControl.Properties.ChartText.ToDxBrush(e.Presentation.RenderTarget))
                                                    e.Presentation.RenderTarget.DrawTextLayout(new Vector2(((RectangleF)Bounds).Left + (((RectangleF)Bounds).Width - textLayout.Metrics.Width) / 2f, yStat), textLayout, brush);

                                            yClusterStat = bidVol > askVol ? yClusterStat - textLayout.Metrics.Height - STAT_MARGIN : yClusterStat + textLayout.Metrics.Height + STAT_MARGIN;
                                        }
                                    }
                                    #endregion

                                    #region Render delta
                                    if (Indicator.ShowBarDelta)
                                    {
                                        using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, barStatisticValueToString(this.Delta), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.ONE_COLUMN_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            float yStat = bidVol > askVol ? yClusterStat - STAT_MARGIN - textLayout.Metrics.Height : yClusterStat + STAT_MARGIN;

                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= textLayout.Metrics.Width)
                                            {
                                                // Delta color is chosen by comparing bid and ask
                                                // volume, the same comparison that decides the
                                                // stacking direction, not by Delta's own sign.
                                                Brush brush = bidVol > askVol ? Indicator.BarBidDeltaBrushDx : Indicator.BarAskDeltaBrushDx;
                                                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(((RectangleF)Bounds).Left + (((RectangleF)Bounds).Width - textLayout.Metrics.Width) / 2f, yStat), textLayout, brush);
                                            }

                                            yClusterStat = bidVol > askVol ? yClusterStat - textLayout.Metrics.Height - STAT_MARGIN : yClusterStat + textLayout.Metrics.Height + STAT_MARGIN;
                                        }
                                    }
                                    #endregion

                                    #region Render absolute average delta
                                    if (Indicator.ShowBarAbsoluteDeltaAverage)
                                    {
                                        // This is the last statistic line, so the stacking edge is
                                        // not advanced afterwards.
                                        using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, barStatisticValueToString(this.AbsoluteDeltaAverage), args.BarStatisticsTextFormat[BaseFootprintRenderArgs.ONE_COLUMN_STATISTICS], STAT_H_PLACEHOLDER, STAT_V_PLACEHOLDER))
                                        {
                                            float yStat = bidVol > askVol ? yClusterStat - STAT_MARGIN - textLayout.Metrics.Height : yClusterStat + STAT_MARGIN;

                                            if (Indicator.AutoscaleValues || (((RectangleF)Bounds).Width / 2f) >= textLayout.Metrics.Width)
                                            {
                                                Brush brush = bidVol > askVol ? Indicator.BarBidDeltaBrushDx : Indicator.BarAskDeltaBrushDx;
                                                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(((RectangleF)Bounds).Left + (((RectangleF)Bounds).Width - textLayout.Metrics.Width) / 2f, yStat), textLayout, brush);
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Render bar POC
                // Outlines up to ShowBarPOCCount POC levels, in the order of POCLevels. The first
                // uses the main POC stroke and the rest use the multiple-POC stroke.
                if (Indicator.ShowBarPOC && RangeTicks > 0 && args.Flags.HasFlag(FootprintRenderFlags.BarPOC))
                {
                    for (int i = 0; i < Math.Min(Indicator.ShowBarPOCCount, this.POCLevels.Count); i++)
                    {
                        // With one tick per level a row is a single price. Otherwise the outline
                        // spans from the level's cluster high to its cluster low.
                        if (Indicator.TicksPerLevel == 1)
                            Indicator.GetYsAroundPrice(POCLevels[i].Key, out yHi, out yLo);
                        else
                            Indicator.GetYsAroundPrices(GetClusterHigh(POCLevels[i].Key), GetClusterLow(POCLevels[i].Key), out yHi, out yLo);

                        RectangleF rect = new RectangleF(
                            ((RectangleF)Bounds).Left,
                            yHi,
                            ((RectangleF)Bounds).Width,
                            yLo - yHi);

                        Stroke stroke = i == 0 ? Indicator.BarPOCStroke : Indicator.BarMultiplePOCStroke;

                        e.Presentation.RenderTarget.DrawRectangle(rect, stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
                    }
                }
                #endregion
            }
        }

        #region RenderBarStatitsticsValueToString          
        /// <summary>
        /// Picks the largest statistics font size at which value fits width, and stores a fresh
        /// copy of it in args.BarStatisticsTextFormat[type]. Sizes are tried from 7 upward, and the
        /// loop stops at the first size that does not fit. The last-but-one format created is kept.
        /// Example: if 11.5 fits and 11.75 does not, formats hold 7..11.75 and 11.5 is kept. If
        /// even 7 fails, only one format exists, the flag stays false and the old format is kept.
        /// If every size fits, no break happens and 19.75 is kept.
        /// </summary>
        private void RenderBarStatitsticsValueToString(int type, FootprintRenderArgs args, String value, float width)
        {
            SimpleFont sf = Indicator.StatisticsSimpleFont;
            float fontSize = FONT_MIN_SIZE;
            var formats = new List<TextFormat>();
            while (fontSize <= FONT_MAX_SIZE)
            {
                TextFormat textFormat = new TextFormat(Globals.DirectWriteFactory, System.Linq.Enumerable.First(sf.Family.FamilyNames).Value, sf.Bold ? FontWeight.Bold : FontWeight.Regular, sf.Italic ? FontStyle.Italic : FontStyle.Normal, fontSize);
                formats.Add(textFormat);
                // The layout height is 0 because only the measured width is compared here.
                using (TextLayout tl = new TextLayout(Globals.DirectWriteFactory, value, textFormat, STAT_H_PLACEHOLDER, 0))
                {
                    args.RenderBarStatisticValues[type] = width >= tl.Metrics.Width;
                }
                if (!args.RenderBarStatisticValues[type])
                    break;
                fontSize = fontSize + FONT_STEP_SIZE;

            }
            if (formats.Count > 1)
            {
                // Reset to true because the break that ended the loop left the flag false.
                args.RenderBarStatisticValues[type] = true;
                // The null-conditional handles a slot that has not yet been filled.
                args.BarStatisticsTextFormat[type]?.Dispose();
                TextFormat format = formats[formats.Count - 2];
                // A new TextFormat is built from the chosen one's properties, because every format
                // in the list is disposed below.
                args.BarStatisticsTextFormat[type] = new TextFormat(Globals.DirectWriteFactory, format.FontFamilyName, format.FontWeight, format.FontStyle, format.FontSize);
                args.BarStatisticsTextFormat[type].TextAlignment = TextAlignment.Leading;
                args.BarStatisticsTextFormat[type].ParagraphAlignment = ParagraphAlignment.Near;
            }
            foreach (var format in formats)
                format.Dispose();
            
        }
        #endregion

        #region RenderFootprint
        /// <summary>
        /// Runs only with the Ladder flag set. It computes the per-side scale and gradient limits
        /// for this bar, then walks the price rows, giving each row a y span and passing it to
        /// RenderRowsItem. The first row of the first bar to find e.First set also decides whether
        /// values fit and at what font size.
        /// </summary>
        protected void RenderFootprint(int footprint, FootprintRenderArgs e)
        {
            if (e.Flags.HasFlag(FootprintRenderFlags.Ladder))
            {
                double prevPrice = 0;

                bool first = true;
                float yLo = 0;
                float yHiOld = 0;

                // MaxValue is the divisor for histogram widths. It stays 0 when the scale source
                // is none of the three handled sources.
                e.MaxValue[footprint] = 0;
                if (Indicator.FootprintPresentation[footprint].ClusterScaleSource == ClusterDataSource.Volume)
                    e.MaxValue[footprint] = getMaxPOCVolume(footprint);
                else if (Indicator.FootprintPresentation[footprint].ClusterScaleSource == ClusterDataSource.Delta)
                    e.MaxValue[footprint] = getMaxAbsDelta(footprint);
                else if (Indicator.FootprintPresentation[footprint].ClusterScaleSource == ClusterDataSource.TradesNumber)
                    e.MaxValue[footprint] = getMaxTradesNumber(footprint);

                e.ExtremeValue[footprint] = 0;
                // The gradient maximum follows the style. Bid uses the largest bid volume, Ask the
                // largest ask volume, and other styles the overall maximum.
                if (Indicator.FootprintPresentation[footprint].ClusterGradientSource == ClusterDataSource.Volume)
                {
                    if (Indicator.FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Bid)
                        e.MaxColorValue[footprint] = e.ExtremeValue[footprint] = getMaxPOCVolume(footprint, TradeSide.Bid);
                    else if (Indicator.FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Ask)
                        e.MaxColorValue[footprint] = e.ExtremeValue[footprint] = getMaxPOCVolume(footprint, TradeSide.Ask);
                    else
                        e.MaxColorValue[footprint] = e.ExtremeValue[footprint] = getMaxPOCVolume(footprint);
                }
                else if (Indicator.FootprintPresentation[footprint].ClusterGradientSource == ClusterDataSource.TradesNumber)
                {
                    e.MaxColorValue[footprint] = e.ExtremeValue[footprint] = getMaxTradesNumber(footprint);
                }
                else if (Indicator.FootprintPresentation[footprint].ClusterGradientSource == ClusterDataSource.Delta)
                {
                    e.MaxColorValue[footprint] = e.ExtremeValue[footprint] = getMaxAbsDelta(footprint);
                }
                else
                    e.MaxColorValue[footprint] = 0;
                // ExtremeValue ends one above the gradient maximum. Example: a maximum of 250
                // gives MaxColorValue 250 and ExtremeValue 251. An unhandled source leaves
                // MaxColorValue 0 and ExtremeValue 1.
                e.ExtremeValue[footprint]++;

                // Each entry is a row price and its total volume. The total volume is what the
                // Volume style displays.
                foreach (KeyValuePair<double, long> kvp in getRowsBidAsk())
                {
                    double price = kvp.Key;
                    // Top price of the level that starts at this row price; it is the price itself
                    // when each level is one tick.
                    double priceHi = GetClusterHigh(kvp.Key);

                    float yHiPrev = yHiOld;

                    Indicator.GetYsAroundPrices(priceHi, price, out yHiOld, out yLo);
                    
                    // When this row starts exactly one tick above the previous level's high, its
                    // bottom is set to the previous row's top, so adjacent rows share an edge.
                    // Example: with tick 0.25, a previous level high of 100.75 and this price
                    // 101.00 give a difference of 0.25, so the edges are joined.
                    if (!first && Indicator.Compare(price - prevPrice, Indicator.TickSize) == 0) // prevent space between rectangles
                        yLo = yHiPrev;

                    prevPrice = priceHi;

                    first = false;

                    // Sizing happens once per side. With autoscaling, the value font is fitted to
                    // the widest visible string in this row's height and the side width minus both
                    // margins. Without it, the "x" probe with the current format decides whether
                    // values are drawn at all.
                    if (e.First[footprint])
                    {
                        if (Indicator.FootprintPresentation[footprint].ShowValues)
                        {
                            if (Indicator.AutoscaleValues)
                                RenderTextFormats(footprint, __getMaximalVisibleString(footprint), yLo - yHiOld, ((RectangleF)SideBounds[footprint]).Width - VALUE_OUTER_MARGIN * 2f, e);
                            else
                                using (TextLayout txt = new TextLayout(Globals.DirectWriteFactory, RENDER_TEST_VALUE, e.FootprintTextFormats[footprint].tfVolumeDelta, STAT_H_PLACEHOLDER, yLo - yHiOld))
                                    e.RenderValues[footprint] = ((yLo - yHiOld) * CLUSTER_V_SCALE) > txt.Metrics.Height && ((RectangleF)SideBounds[footprint]).Width >= txt.Metrics.Width + VALUE_OUTER_MARGIN * 2f;
                        }

                        e.First[footprint] = false;
                    }


                    RenderRowsItem(kvp, footprint, yHiOld, yLo, e);
                }
            }
        }

        /// <summary>
        /// Looks up the row's ask volume, bid volume and trade count by price; a price missing from
        /// a dictionary leaves that value 0. It then sends the row to the renderer for the side's
        /// style, but only if the displayed quantity reaches DisplayValueFilter. Absorption
        /// outlines are drawn regardless of that filter.
        /// </summary>
        protected void RenderRowsItem(KeyValuePair<double, long> kvp, int footprint, float yHi, float yLo, FootprintRenderArgs args)
        {
            long value = 0;
            long volBid = 0;
            long volAsk = 0;
            int number = 0;

            getRows()[(int)TradeSide.Ask].TryGetValue(kvp.Key, out volAsk);
            getRows()[(int)TradeSide.Bid].TryGetValue(kvp.Key, out volBid);

            getTradesNumbers().TryGetValue(kvp.Key, out number);
            if (Indicator.FootprintPresentation[footprint].FootprintStyle == FootprintStyle.BidAsk)
            {
                // Bid/ask rows are filtered on the sum of both sides.
                if (volAsk + volBid >= Indicator.DisplayValueFilter)
                    RenderBidAskTypeRow(footprint, kvp.Key, volBid, volAsk, number, yHi, yLo, args);
            }
            else if (Indicator.FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Bid)
            {
                if (volBid >= Indicator.DisplayValueFilter)
                    RenderSingleValueTypeRow(footprint, kvp.Key, volBid, volBid, volAsk, number, yHi, yLo, args, LEFT);
            }
            else if (Indicator.FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Ask)
            {
                if (volAsk >= Indicator.DisplayValueFilter)
                    RenderSingleValueTypeRow(footprint, kvp.Key, volAsk, volBid, volAsk, number, yHi, yLo, args, LEFT);
            }
            else if (Indicator.FootprintPresentation[footprint].FootprintStyle == FootprintStyle.TradesNumber)
            {
                // TradesNumber rows need a positive count at or above the filter.
                if (number > 0 && Math.Abs(number) >= Indicator.DisplayValueFilter)
                    RenderSingleValueTypeRow(footprint, kvp.Key, number, volBid, volAsk, number, yHi, yLo, args, !LEFT);
            }
            else
            {
                // Volume style shows the row total; every other style reaching here shows ask
                // minus bid. Example: ask 120 and bid 80 give 40, which a filter of 50 hides.
                // Negative deltas are filtered by their absolute value.
                if (Indicator.FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Volume)
                    value = kvp.Value;
                else
                    value = volAsk - volBid;

                if (Math.Abs(value) >= Indicator.DisplayValueFilter)
                    RenderSingleValueTypeRow(footprint, kvp.Key, value, volBid, volAsk, number, yHi, yLo, args, !LEFT);
            }


            // The outline spans the full bar width, not just this side.
            if (Indicator.ShowAbsorption)
                RenderAbsorption(kvp.Key, new RectangleF(((RectangleF)Bounds).Left, yHi, ((RectangleF)Bounds).Width, yLo - yHi), args.Presentation);
        }

        /// <summary>
        /// Draws one single-value row in three steps: an optional background bar, an optional
        /// imbalance marker, then the value text. Imbalance and absorption filters and highlights
        /// apply only when isBidAskValue is true.
        /// </summary>
        protected void RenderSingleValueTypeRow(int footprint, double price, long value, long volBid, long volAsk, long number, float yHi, float yLo, FootprintRenderArgs args, bool isBidAskValue)
        {
            RectangleF rect = (RectangleF)SideBounds[footprint];
            FootprintPresentation presentation = Indicator.FootprintPresentation[footprint];

            if (presentation.ClusterStyle == ClusterStyle.Brick || presentation.ClusterStyle == ClusterStyle.Histogram)
            {
                // Brick fills the whole side. Histogram scales the value against MaxValue, with a
                // minimum width of 1 px. Example: a 60 px side, scale value 30 and max 120 give 15
                // px.
                float width = Math.Max(1, presentation.ClusterStyle == ClusterStyle.Brick ? rect.Width : (float)Owner.GetClusterScaleValue(presentation, volBid, volAsk, number) / args.MaxValue[footprint] * rect.Width);

                // The left side's bar grows leftward from its right edge; the other side's bar
                // grows rightward from its left edge.
                RectangleF backRect = new RectangleF(footprint == FootprintBaseMVC.LEFT_FOOTPRINT ? ((RectangleF)SideBounds[footprint]).Right - width : rect.Left, yHi, width, yLo - yHi);

                // The height is truncated to an int, so rows less than 1 px tall get no background
                // or border.
                if ((int)backRect.Height > 0.0)
                {
                    // A null back brush skips the fill, but the border can still be drawn.
                    args.ColorRender[footprint].NABrush = Owner.GetClusterBackBrush(footprint, volBid, volAsk, number);
                    if (args.ColorRender[footprint].NABrush != null)
                    {
                        Brush brushBack = args.ColorRender[footprint].ColorFunctionDx(args, footprint, Owner.GetClusterTradeSide(presentation, volAsk - volBid), Owner.GetClusterGradientValue(presentation, volBid, volAsk, number));

                        if (brushBack != null)
                        {
                            args.Presentation.RenderTarget.FillRectangle(backRect, brushBack);
                            // Gradient-mode brushes are disposed after the fill; Solid and Custom
                            // brushes are left undisposed.
                            if (presentation.ColorMode != ColorMode.Solid && presentation.ColorMode != ColorMode.Custom)
                                brushBack.Dispose();
                        }
                    }
                    // The cluster border is drawn only on bars wider than 4 px.
                    if ((int)backRect.Width > 4)
                    {
                        Stroke borderStroke = Indicator.FootprintDx[footprint].ClusterBorderStroke;
                        args.Presentation.RenderTarget.DrawRectangle(backRect, borderStroke.BrushDX, borderStroke.Width, borderStroke.StrokeStyle);
                    }
                }
            }
            #region Indicator.ShowOnlyImbalance
            bool isImbalance = false; // imbalance rendered !!

            // The marker is always drawn with Always. With NoValues it is drawn only when values
            // are hidden. The result records whether a marker was drawn, so the highlight below
            // skips the imbalance brush in that case.
            if (Indicator.ImbalanceMarker == FootprintImbalanceMarker.Always || (Indicator.ImbalanceMarker == FootprintImbalanceMarker.NoValues && !args.RenderValues[footprint]))
                isImbalance = RenderImbalanceMarker(footprint, price, rect, yHi, yLo, args.Presentation);
            #endregion

            if (args.RenderValues[footprint])
            {
                TextFormat textFormatRow = args.FootprintTextFormats[footprint].tfVolumeDelta;
                Brush valuesBrush = Indicator.FootprintDx[footprint].ValuesBrushDx;

                #region isImbalance = false;
                TradeSide tradeSideIB = TradeSide.NA;
                // For Bid and Ask styles, the imbalance and absorption lookups use the side
                // matching the style.
                if (isBidAskValue)
                    tradeSideIB = presentation.FootprintStyle == FootprintStyle.Bid ? TradeSide.Bid : TradeSide.Ask;

                bool showValue = false;
                bool isImb = false;

                if (isBidAskValue)
                {
                    // ShowOnlyImbalance and ShowOnlyAbsorption hide values at prices with no
                    // imbalance or absorption on that side.
                    if (!Indicator.ShowOnlyImbalance || isImbalanceForValue(tradeSideIB, price))
                    {
                        if (!Indicator.ShowOnlyAbsorption || isAbsorptionForValue(tradeSideIB, price))
                        {
                            /// render foreground
                            if (isImbalanceForValue(tradeSideIB, price))
                            {
                                if (Indicator.ImbalanceHighlightValues)
                                {
                                    // The highlight uses the tfImbalanceAsk format for both bid
                                    // and ask rows. The imbalance brush is applied only if no
                                    // marker was drawn.
                                    textFormatRow = args.FootprintTextFormats[footprint].tfImbalanceAsk;
                                    if (!isImbalance)
                                    {
                                        valuesBrush = tradeSideIB == TradeSide.Bid ? Indicator.BidImbalanceBrushDx : Indicator.AskImbalanceBrushDx;
                                    }
                                }
                                isImb = true;
                            }
                            showValue = true;
                        }
                    }
                }
                else
                {
                    // Render plus/minus delta
                    if (isBidAskValue == false)
                    {
                        // Delta values are colored by sign only in Delta style without a cluster
                        // background; a zero delta keeps the default brush.
                        if(presentation.FootprintStyle == FootprintStyle.Delta && presentation.ClusterStyle == ClusterStyle.None)
                        {
                            if (value > 0)
                                valuesBrush = Indicator.FootprintDx[footprint].PositiveDeltaBrushDx;
                            else if (value < 0)
                                valuesBrush = Indicator.FootprintDx[footprint].NegativeDeltaBrushDx;
                        }
                    }

                    showValue = true;
                }
                #endregion

                if (showValue)
                {
                    bool isRendered = false;

                    if (textFormatRow != null)
                    {
                        using (TextLayout tl = new TextLayout(Globals.DirectWriteFactory, rowValueToString(presentation, value), textFormatRow, STAT_H_PLACEHOLDER, yLo - yHi))
                        {
                            // Without autoscaling, the text plus both margins must fit within the
                            // side width.
                            if (Indicator.AutoscaleValues || ((RectangleF)SideBounds[footprint]).Width >= tl.Metrics.Width + VALUE_OUTER_MARGIN * 2f)
                            {
                                // Left-side values are right-aligned against the side's right
                                // edge; other sides start at the left edge plus the margin.
                                float xValue = footprint == FootprintBaseMVC.LEFT_FOOTPRINT ? rect.Right - tl.Metrics.Width - VALUE_OUTER_MARGIN : rect.Left + VALUE_OUTER_MARGIN;
                                args.Presentation.RenderTarget.DrawTextLayout(new Vector2(xValue, yHi), tl, valuesBrush);
                                isRendered = true;
                            }
                        }
                    }

                    // With NoValues mode, an imbalanced value that could not be drawn is replaced
                    // by a marker, unless one was already drawn for this row.
                    if (isImb && !isRendered && !isImbalance && Indicator.ImbalanceMarker == FootprintImbalanceMarker.NoValues)
                    {
                        RenderImbalanceMarker(footprint, price, rect, yHi, yLo, args.Presentation);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a filled circle for an imbalance at price and reports whether it drew one. Side
        /// index 0 checks the bid side and any other index checks the ask side. The circle's radius
        /// is half the row height or half the side width, whichever is smaller. It touches the
        /// side's right edge for index 0 and the left edge otherwise, and is centered vertically.
        /// Example: a 10 px row in a 60 px side gives radius 5.
        /// </summary>
        private bool RenderImbalanceMarker(int footprint, double price, RectangleF rect, float yHi, float yLo, Presentation pres)
        {
            bool isImbalance = false;

            TradeSide tradeSideIB = footprint == 0 ? TradeSide.Bid : TradeSide.Ask;
            if (!isImbalanceForValue(tradeSideIB, price))
                return false;

            Brush brush = tradeSideIB == TradeSide.Bid ? Indicator.BidImbalanceBrushDx : Indicator.AskImbalanceBrushDx;

            float R = Math.Min((yLo - yHi) / 2f, rect.Width / 2f);
            float lr = footprint == 0 ? rect.Right - R : rect.Left + R;
            float cy = yHi + (yLo - yHi) / 2f;

            var oldAA = pres.RenderTarget.AntialiasMode;
            // Per-primitive antialiasing gives a smooth circle; the previous mode is restored so
            // other drawing is unaffected.
            pres.RenderTarget.AntialiasMode = AntialiasMode.PerPrimitive;
            pres.RenderTarget.FillEllipse(new Ellipse(new Vector2(lr, cy), R, R), brush);

            pres.RenderTarget.AntialiasMode = oldAA;
            isImbalance = true;

            return isImbalance;
        }

        private void RenderAbsorption(double price, RectangleF rect, Presentation pres)
        {
            /*
             * ABSORPTION
             */
            Stroke strokeForAbsorption = null;

            // When both sides hold absorption at this price, the bid stroke takes precedence.
            if (absorption[(int)TradeSide.Bid].ContainsKey(price))
                strokeForAbsorption = Indicator.BidAbsorptionStroke;
            else if (absorption[(int)TradeSide.Ask].ContainsKey(price))
                strokeForAbsorption = Indicator.AskAbsorptionStroke;

            if (strokeForAbsorption != null)
                pres.RenderTarget.DrawRectangle(rect, strokeForAbsorption.BrushDX, strokeForAbsorption.Width, strokeForAbsorption.StrokeStyle);
        }

        /// <summary>
        /// Draws one bid/ask row: an optional background, an optional imbalance marker, then the
        /// bid value, a delimiter and the ask value placed symmetrically around the side's center.
        /// Unlike the single-value renderer, the histogram width has no 1 px minimum, and the
        /// background needs a positive truncated width as well as height.
        /// </summary>
        protected void RenderBidAskTypeRow(int footprint, double price, long volBid, long volAsk, long number, float yHi, float yLo, FootprintRenderArgs args)
        {
            RectangleF rect = (RectangleF)SideBounds[footprint];
            FootprintPresentation presentation = Indicator.FootprintPresentation[footprint];

            if (presentation.ClusterStyle == ClusterStyle.Brick || presentation.ClusterStyle == ClusterStyle.Histogram)
            {
                float width = presentation.ClusterStyle == ClusterStyle.Brick ? rect.Width : (float)Owner.GetClusterScaleValue(Indicator.FootprintPresentation[footprint], volBid, volAsk, number) / args.MaxValue[footprint] * rect.Width;

                RectangleF backRect = new RectangleF(footprint == FootprintBaseMVC.LEFT_FOOTPRINT ? ((RectangleF)SideBounds[footprint]).Right - width : rect.Left, yHi, width, yLo - yHi);
                if ((int)backRect.Height > 0 && (int)backRect.Width > 0)
                {
                    args.ColorRender[footprint].NABrush = Owner.GetClusterBackBrush(footprint, volBid, volAsk, number);
                    if (args.ColorRender[footprint].NABrush != null)
                    {
                        Brush brushBack = args.ColorRender[footprint].ColorFunctionDx(args, footprint, Owner.GetClusterTradeSide(presentation, volAsk - volBid), Owner.GetClusterGradientValue(presentation, volBid, volAsk, number));
                        if (brushBack != null)
                        {
                            args.Presentation.RenderTarget.FillRectangle(backRect, brushBack);
                            if (Indicator.FootprintPresentation[footprint].ColorMode != ColorMode.Solid && Indicator.FootprintPresentation[footprint].ColorMode != ColorMode.Custom)
                                brushBack.Dispose();
                        }
                    }
                    if ((int)backRect.Width > 4)
                    {
                        Stroke borderStroke = Indicator.FootprintDx[footprint].ClusterBorderStroke;
                        args.Presentation.RenderTarget.DrawRectangle(backRect, borderStroke.BrushDX, borderStroke.Width, borderStroke.StrokeStyle);
                    }
                }
            }

            if (Indicator.ImbalanceMarker == FootprintImbalanceMarker.Always || (Indicator.ImbalanceMarker == FootprintImbalanceMarker.NoValues && !args.RenderValues[footprint]))
                RenderImbalanceMarker(footprint, price, rect, yHi, yLo, args.Presentation);

            if (args.RenderValues[footprint])
            {
                // Highlighting depends on ImbalanceHighlightValues. The show-only filters below
                // check imbalance on either side directly.
                bool imbalanceBid = Indicator.ImbalanceHighlightValues && isImbalanceForValue(TradeSide.Bid, price);
                bool imbalanceAsk = Indicator.ImbalanceHighlightValues && isImbalanceForValue(TradeSide.Ask, price);
                if (!Indicator.ShowOnlyImbalance || isImbalanceForValue(TradeSide.Bid, price) || isImbalanceForValue(TradeSide.Ask, price))
                {
                    if (!Indicator.ShowOnlyAbsorption || isAbsorptionForValue(TradeSide.Bid, price) || isAbsorptionForValue(TradeSide.Ask, price))
                    {
                        // The delimiter is laid out in the side's width and row height so that its
                        // metrics can position the two values.
                        using (TextLayout xDelim = new TextLayout(Globals.DirectWriteFactory, FootprintBarBase.DELIMITER, args.FootprintTextFormats[footprint].tfX, rect.Width, yLo - yHi))
                        {
                            // xBid is the right end of the bid text and xAsk the left start of the
                            // ask text, each one delimiter margin beyond the half-gap. Example:
                            // left 0, width 100, delimiter width 6 and both margins 3 give xBid =
                            // (100-6-3)/2-3 = 42.5 and xAsk = (100+6+3)/2+3 = 57.5.
                            float xBid = rect.Left + (rect.Width - xDelim.Metrics.Width - VALUE_OUTER_MARGIN) / 2f - DELIMITER_OUTER_MARGIN;
                            float xAsk = rect.Left + (rect.Width + xDelim.Metrics.Width + VALUE_OUTER_MARGIN) / 2f + DELIMITER_OUTER_MARGIN;

                            // The row's text is skipped when either anchor falls outside the side.
                            if (xBid >= rect.Left && xAsk <= rect.Right)
                            {
                                TextLayout tlBid = null;
                                TextLayout tlAsk = null;
                                {
                                    // Each helper returns the full value, "...", or null when
                                    // neither fits; the layouts it returns are disposed below.
                                    tlBid = RenderRowValuesTxtFormat(
                                        presentation,
                                        volBid,
                                        imbalanceBid ? args.FootprintTextFormats[footprint].tfImbalanceBid : args.FootprintTextFormats[footprint].tfBid,
                                        xBid,
                                        rect,
                                        yLo - yHi);

                                    tlAsk = RenderAskValuesTxtFormat(
                                        presentation,
                                        volAsk,
                                        imbalanceAsk ? args.FootprintTextFormats[footprint].tfImbalanceAsk : args.FootprintTextFormats[footprint].tfAsk,
                                        xAsk,
                                        rect,
                                        yLo - yHi);
                                }

                                // The delimiter is drawn only when at least one value is drawn.
                                if (tlBid != null || tlAsk != null)
                                {
                                    // The delimiter is laid out across the full side width, so its
                                    // centered format puts it at the middle.
                                    if (Indicator.AutoscaleValues || (yLo - yHi) * CLUSTER_V_SCALE > xDelim.Metrics.Height)
                                        args.Presentation.RenderTarget.DrawTextLayout(new Vector2(rect.Left, yHi), xDelim, Indicator.FootprintDx[footprint].ValuesBrushDx);

                                    if (tlBid != null)
                                    {
                                        Brush brush = imbalanceBid ? Indicator.BidImbalanceBrushDx : Indicator.FootprintDx[footprint].ValuesBrushDx;
                                        // The origin is moved left by the layout width, so the
                                        // trailing-aligned bid text ends at xBid.
                                        args.Presentation.RenderTarget.DrawTextLayout(new Vector2(xBid - STAT_H_PLACEHOLDER, yHi), tlBid, brush);
                                        tlBid.Dispose();
                                    }

                                    if (tlAsk != null)
                                    {
                                        Brush brush = imbalanceAsk ? Indicator.AskImbalanceBrushDx : Indicator.FootprintDx[footprint].ValuesBrushDx;
                                        args.Presentation.RenderTarget.DrawTextLayout(new Vector2(xAsk, yHi), tlAsk, brush);
                                        tlAsk.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the bid-side layout that the caller must dispose. With autoscaling the full value
        /// is returned unchecked. Otherwise it must fit the row height and, ending at xPos, stay
        /// right of rect.Left. If it does not, "..." is tried under the same test, and null means
        /// nothing fits.
        /// </summary>
        private TextLayout RenderRowValuesTxtFormat(FootprintPresentation presentation, long vol, TextFormat txtFormat, float xPos, RectangleF rect, float availableHeight)
        {
            TextLayout tl = new TextLayout(Globals.DirectWriteFactory, rowValueToString(presentation, vol), txtFormat, STAT_H_PLACEHOLDER, availableHeight);

            if (Indicator.AutoscaleValues)
                return tl;
            else if (availableHeight * CLUSTER_V_SCALE > tl.Metrics.Height && xPos - tl.Metrics.Width >= rect.Left)
                return tl;

            tl.Dispose();

            tl = new TextLayout(Globals.DirectWriteFactory, SHORT_VALUE, txtFormat, STAT_H_PLACEHOLDER, availableHeight);

            if (availableHeight * CLUSTER_V_SCALE > tl.Metrics.Height && xPos - tl.Metrics.Width >= rect.Left)
                return tl;

            tl.Dispose();

            return null;
        }

        /// <summary>
        /// Mirrors the bid helper for the ask side: the text starts at xPos and must end at or
        /// before rect.Right.
        /// </summary>
        private TextLayout RenderAskValuesTxtFormat(FootprintPresentation presentation, long vol, TextFormat txtFormat, float xPos, RectangleF rect, float availableHeight)
        {
            TextLayout tl = new TextLayout(Globals.DirectWriteFactory, rowValueToString(presentation, vol), txtFormat, STAT_H_PLACEHOLDER, availableHeight);

            if (Indicator.AutoscaleValues)
                return tl;
            else if (availableHeight * CLUSTER_V_SCALE > tl.Metrics.Height && xPos + tl.Metrics.Width <= rect.Right)
                return tl;

            tl.Dispose();

            tl = new TextLayout(Globals.DirectWriteFactory, SHORT_VALUE, txtFormat, STAT_H_PLACEHOLDER, availableHeight);

            if (availableHeight * CLUSTER_V_SCALE > tl.Metrics.Height && xPos + tl.Metrics.Width <= rect.Right)
                return tl;

            tl.Dispose();

            return null;
        }

        private bool isImbalanceForValue(TradeSide tradeSide, double price)
        {
            // Both helpers return false while the matching display option is off, which disables
            // every filter and highlight built on them.
            return Indicator.ShowImbalance && imbalance[(int)tradeSide].ContainsKey(price);
        }

        private bool isAbsorptionForValue(TradeSide tradeSide, double price)
        {
            return Indicator.ShowAbsorption && absorption[(int)tradeSide].ContainsKey(price);
        }

        /// <summary>
        /// Fits the side's value font to value, within the row height (allowing for
        /// CLUSTER_V_SCALE) and width, by stepping sizes like the statistics fitting, and keeps the
        /// last-but-one format created. It then rebuilds all six formats for the side at that size:
        /// trailing bid, leading ask, centered delimiter, leading volume/delta, and bid/ask
        /// imbalance formats, which take ImbalanceSimpleFont's family and style at the same size.
        /// </summary>
        void RenderTextFormats(int footprint, String value, float height, float width, FootprintRenderArgs args)
        {
            SimpleFont sf = Indicator.FootprintPresentation[footprint].ValuesFont as SimpleFont;
            float fontSize = FONT_MIN_SIZE;
            var formats = new List<TextFormat>();
            while (fontSize <= FONT_MAX_SIZE)
            {
                TextFormat textFormat = new TextFormat(Globals.DirectWriteFactory, System.Linq.Enumerable.First(sf.Family.FamilyNames).Value, sf.Bold ? FontWeight.Bold : FontWeight.Regular, sf.Italic ? FontStyle.Italic : FontStyle.Normal, fontSize);
                formats.Add(textFormat);
                using (TextLayout tl = new TextLayout(Globals.DirectWriteFactory, value, textFormat, STAT_H_PLACEHOLDER, height))
                {
                    // Both limits must hold. Example: height 12 allows text up to 13.2 px tall.
                    args.RenderValues[footprint] = height * CLUSTER_V_SCALE > tl.Metrics.Height && width >= tl.Metrics.Width;
                }
                if (!args.RenderValues[footprint])
                    break;
                fontSize = fontSize + FONT_STEP_SIZE;

            }
            if (formats.Count > 1)
            {
                // Reset to true because the break that ended the loop left the flag false.
                args.RenderValues[footprint] = true;
                // The side's existing formats are disposed before the new ones are assigned.
                args.FootprintTextFormats[footprint].Dispose();
                TextFormat format = formats[formats.Count - 2];
                args.FootprintTextFormats[footprint].tfBid = new TextFormat(Globals.DirectWriteFactory, format.FontFamilyName, format.FontWeight, format.FontStyle, format.FontSize);
                args.FootprintTextFormats[footprint].tfBid.TextAlignment = TextAlignment.Trailing;
                args.FootprintTextFormats[footprint].tfBid.ParagraphAlignment = ParagraphAlignment.Center;

                args.FootprintTextFormats[footprint].tfAsk = new TextFormat(Globals.DirectWriteFactory, format.FontFamilyName, format.FontWeight, format.FontStyle, format.FontSize);
                args.FootprintTextFormats[footprint].tfAsk.TextAlignment = TextAlignment.Leading;
                args.FootprintTextFormats[footprint].tfAsk.ParagraphAlignment = ParagraphAlignment.Center;

                args.FootprintTextFormats[footprint].tfX = new TextFormat(Globals.DirectWriteFactory, format.FontFamilyName, format.FontWeight, format.FontStyle, format.FontSize);
                args.FootprintTextFormats[footprint].tfX.TextAlignment = TextAlignment.Center;
                args.FootprintTextFormats[footprint].tfX.ParagraphAlignment = ParagraphAlignment.Center;

                args.FootprintTextFormats[footprint].tfVolumeDelta = new TextFormat(Globals.DirectWriteFactory, format.FontFamilyName, format.FontWeight, format.FontStyle, format.FontSize);
                args.FootprintTextFormats[footprint].tfVolumeDelta.TextAlignment = TextAlignment.Leading;
                args.FootprintTextFormats[footprint].tfVolumeDelta.ParagraphAlignment = ParagraphAlignment.Center;

                //imbalance
                args.FootprintTextFormats[footprint].tfImbalanceBid = new TextFormat(Globals.DirectWriteFactory, Indicator.ImbalanceSimpleFont.Family.FamilyNames.First().Value, Indicator.ImbalanceSimpleFont.Bold ? FontWeight.Bold : FontWeight.Regular, Indicator.ImbalanceSimpleFont.Italic ? FontStyle.Italic : FontStyle.Normal, format.FontSize);
                args.FootprintTextFormats[footprint].tfImbalanceBid.TextAlignment = TextAlignment.Trailing;
                args.FootprintTextFormats[footprint].tfImbalanceBid.ParagraphAlignment = ParagraphAlignment.Center;

                args.FootprintTextFormats[footprint].tfImbalanceAsk = new TextFormat(Globals.DirectWriteFactory, Indicator.ImbalanceSimpleFont.Family.FamilyNames.First().Value, Indicator.ImbalanceSimpleFont.Bold ? FontWeight.Bold : FontWeight.Regular, Indicator.ImbalanceSimpleFont.Italic ? FontStyle.Italic : FontStyle.Normal, format.FontSize);
                args.FootprintTextFormats[footprint].tfImbalanceAsk.TextAlignment = TextAlignment.Leading;
                args.FootprintTextFormats[footprint].tfImbalanceAsk.ParagraphAlignment = ParagraphAlignment.Center;
            }
            // Every trial format is disposed; the stored formats are separate copies.
            foreach (var format in formats)
                format.Dispose();
           
        }

        #endregion

        #region RenderUnfinishedAuction
        /// <summary>
        /// Fills and outlines a full-width band covering the whole level that contains price, from
        /// its cluster high to its cluster low.
        /// </summary>
        private void RenderUnfinishedAuction(double price, FootprintRenderArgs args)
        {
            Indicator.GetYsAroundPrices(GetClusterHigh(price), GetClusterLow(price), out float yHi, out float yLo);

            RectangleF rect = new RectangleF(
                ((RectangleF)Bounds).Left,
                yHi,
                ((RectangleF)Bounds).Width,
                yLo - yHi);

            args.Presentation.RenderTarget.FillRectangle(rect, Indicator.UnfinishedAuctionBackBrushDx);
            args.Presentation.RenderTarget.DrawRectangle(rect, Indicator.UnfinishedAuctionStroke.BrushDX, Indicator.UnfinishedAuctionStroke.Width, Indicator.UnfinishedAuctionStroke.StrokeStyle);
        }
        #endregion
    }
}
