/*
 * Connects a market-depth indicator to its order book and draws a Level II ladder at the right
 * edge of the chart. Each side gets per-price histogram bars, volume text, a side total and a
 * cumulative-volume outline. Render rebuilds the DirectWrite text formats on every call through
 * RefreshView and passes them to the render args. It also measures a sample string for the
 * historical volume cells before handing off to the base class. The drawing methods place rows
 * with rowsCoords, which maps a price to a vertical pixel span whose X is the top edge and Y the
 * bottom edge. Indicator settings are copied into the migrations object at construction and on
 * each property change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NinjaTrader.Core;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using MarketDepthEventArgs = NinjaTrader.Data.MarketDepthEventArgs;
using Point = System.Drawing.Point;
using PathGeometry = SharpDX.Direct2D1.PathGeometry;

namespace TelreVan.NT8
{
    public class MarketDepthMVC : MarketDepthBaseMVC
    {
        /// <summary>
        /// Sample text measured in Render to get the minimum width and height of a historical
        /// volume cell in the current volume font.
        /// </summary>
        private static readonly string HistoricalVolumeTest = "1";

        private TextFormat tfVolume;
        private TextFormat tfLevelIIVolume;

        private System.Windows.Media.Brush askTextBrush;
        private System.Windows.Media.Brush bidTextBrush;

        #region Constructor
        /// <summary>
        /// Index 0 of imbalance is drawn with the ask stroke and index 1 with the bid stroke, while
        /// GetTotalVolumeTextBrushDx indexes by (int)side, so the two only agree if the TradeSide
        /// values follow that order.
        /// </summary>
        public MarketDepthMVC(mzMarketDepth Indicator, System.Windows.Media.Brush askVolumeTextBrush, System.Windows.Media.Brush bidVolumeTextBrush)
            : base(Indicator)
        {
            this.OrderBook = new OrderBook(Indicator, Indicator.MaxMarketDepth, Indicator.MultipleMarketMaker);
            this.Migrations = new MarketDepthMigrations(Indicator);
            imbalance = new PerBarBinaryLine[]
            {
                new PerBarBinaryLine(Indicator),
                new PerBarBinaryLine(Indicator)
            };

            // Must run after Migrations is assigned, since it writes straight into that object.
            UpdatePerperties();

            this.AskVolumeTextBrush = askVolumeTextBrush;
            this.BidVolumeTextBrush = bidVolumeTextBrush;
        }
        #endregion

        /// <summary>
        /// Releases the two DirectWrite formats created by RefreshView before the base cleanup
        /// runs.
        /// </summary>
        public override void Dispose()
        {
            this.tfVolume?.Dispose();
            this.tfLevelIIVolume?.Dispose();

            base.Dispose();
        }

        public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Re-copies the migration type and plot from the indicator before the base handler
            // runs, so a changed setting takes effect on the next update.
            this.UpdatePerperties();
            base.PropertyChangedEventHandler(sender, e);
        }

        private void UpdatePerperties()
        {
            this.Migrations.Type = ((IMarketDepthIndicator) Indicator).OverallLiquidityMigrationType;
            this.Migrations.Plot = ((IMarketDepthIndicator) Indicator).LiquidityMigrationPlot;
        }

        /// <summary>
        /// Render calls this every frame, so both text formats are rebuilt from the indicator's
        /// current fonts each time and the previous ones are disposed first to free their native
        /// resources.
        /// </summary>
        public override void RefreshView()
        {
            base.RefreshView();

            this.tfVolume?.Dispose();
            this.tfLevelIIVolume?.Dispose();

            this.tfVolume = ((mzMarketDepth) Indicator).VolumeTextSimpleFont.ToDirectWriteTextFormat();
            // Leading alignment with vertical centring puts the text at the left of its layout
            // box, centred in the row height.
            this.tfVolume.TextAlignment = TextAlignment.Leading;
            this.tfVolume.ParagraphAlignment = ParagraphAlignment.Center;
            this.tfLevelIIVolume = ((mzMarketDepth) Indicator).LevelIIVolumeTextSimpleFont.ToDirectWriteTextFormat();
            this.tfLevelIIVolume.TextAlignment = TextAlignment.Leading;
            this.tfLevelIIVolume.ParagraphAlignment = ParagraphAlignment.Center;
        }

        public override MarketDepthBlockBase CreateAddBlock(QuoteEventArgs e, IMarketDepthBlock leftBlock)
        {
            return new HistoricalDomLevelBlock(Indicator as IMarketDepthIndicator, this, e, leftBlock);
        }

        /// <summary>
        /// Events of any other type, and calls that fail the license check, are ignored; valid ones
        /// are wrapped with the order book and passed to the typed overload.
        /// </summary>
        public override void OnMarketDepth(object e)
        {
            var args = e as MarketDepthEventArgs;
            if (args != null && Indicator.CheckLicense(8))
                this.OnMarketDepth(new PlatformOrderBookEventArgs(args, OrderBook));
        }

        /// <summary>
        /// A zero from the book means no usable best bid, so the indicator's own best bid is used.
        /// Example: bid 100.25, tick 0.25, addTicks 2 gives 100.25 - 0.50 = 99.75, rounded to the
        /// tick grid.
        /// </summary>
        public override double GetPriceFromBestBid(int addTicks)
        {
            var baseBestBid = OrderBook.GetSpread(TradeSide.Bid);
            if (baseBestBid == 0)
                baseBestBid = ((ITickIndicator) Indicator).BestBid;

            return Indicator.RoundToTickSize(baseBestBid - Indicator.__TickSize * addTicks);
        }

        /// <summary>
        /// Mirror of GetPriceFromBestBid, stepping upward: ask 100.50, tick 0.25, addTicks 2 gives
        /// 101.00.
        /// </summary>
        public override double GetPriceFromBestAsk(int addTicks)
        {
            var baseBestAsk = OrderBook.GetSpread(TradeSide.Ask);
            if (baseBestAsk == 0)
                baseBestAsk = ((ITickIndicator) Indicator).BestAsk;

            return Indicator.RoundToTickSize(baseBestAsk + Indicator.__TickSize * addTicks);
        }

        /// <summary>
        /// Both lines share the no-imbalance stroke for their inactive state and differ only in the
        /// active stroke, ask for index 0 and bid for index 1.
        /// </summary>
        public override void DrawImbalance(RenderArgs args)
        {
            imbalance[0].Render(new BinaryLineBaseRenderArgs
            {
                _RenderAgrs = args,
                RenderDetails = new PerBarBinaryLine.BinaryLineRenderDetails
                {
                    InactiveStateStroke = (this.Indicator as mzMarketDepth).NoImbalanceStroke,
                    ActiveStateStroke = (this.Indicator as mzMarketDepth).AskImbalanceStroke
                }
            });

            imbalance[1].Render(new BinaryLineBaseRenderArgs
            {
                _RenderAgrs = args,
                RenderDetails = new PerBarBinaryLine.BinaryLineRenderDetails
                {
                    InactiveStateStroke = (this.Indicator as mzMarketDepth).NoImbalanceStroke,
                    ActiveStateStroke = (this.Indicator as mzMarketDepth).BidImbalanceStroke
                }
            });
        }

        /// <summary>
        /// Created only once; later calls keep the existing window.
        /// </summary>
        public override void CreateSettingsForm()
        {
            if (this.SettingsForm == null)
                this.SettingsForm = new SettingsWindow(Indicator);
        }

        public override Point GetPosition(object e)
        {
            return Helper.GetPosition(e, (mzMarketDepth) Indicator);
        }

        public override LevelBase CreateLevel(IVisual owner, int y)
        {
            // Converts the pixel row y to a price through the chart scale and snaps it to the tick
            // grid before creating the level.
            return ((LevelsIndicator) Indicator).CreateLevel(owner, Indicator.RoundToTickSize(((mzMarketDepth) Indicator).__ChartScale.GetValueByY(y)), false);
        }

        /// <summary>
        /// The level runs at least one bar space wide. Example: start x 500, x 503, bar space 8
        /// gives width 8 and the time at x 508. If the end would pass the canvas right edge minus
        /// the margin, DateTime.MaxValue leaves the level open-ended.
        /// </summary>
        protected override System.DateTime CalcLevelStopTime(LevelBase level, int x)
        {
            var ptStart = Indicator.GetXByTime((level as ContinuousLevel).StartTime);
            var width = System.Math.Max(x - ptStart, (int) Indicator.GetBarSpace());
            if (ptStart + width > Indicator.GetCanvasRight() - Indicator.ChartRightMargin)
                return System.DateTime.MaxValue;

            return Indicator.GetTimeByX(ptStart + width);
        }
        
        public System.Windows.Media.Brush AskVolumeTextBrush
        {
            get { return askTextBrush; }
            set { askTextBrush = value; }
        }

        public System.Windows.Media.Brush BidVolumeTextBrush
        {
            get { return bidTextBrush; }
            set { bidTextBrush = value; }
        }

        public override void Render(RenderArgs e)
        {
            this.RefreshView();

            e.BarSpace = Indicator.GetBarSpace();

            ((MarketDepthRenderArgs) e).tfVolume = this.tfVolume;
            ((MarketDepthRenderArgs) e).tfLevelIIVolume = this.tfLevelIIVolume;

            // The sample is measured only when both historical DOM and volumes are shown;
            // otherwise the minimum size fields are left unset here.
            if (((IMarketDepthIndicator) Indicator).ShowHistoricalDOM && ((IMarketDepthIndicator) Indicator).ShowVolumes)
            {
                using (var testLayout = new TextLayout(Globals.DirectWriteFactory, HistoricalVolumeTest,
                    (((MarketDepthRenderArgs) e).tfVolume), 200, 100))
                {
                    ((MarketDepthBaseRenderArgs) e).HistoricalVolumeMinWidth = testLayout.Metrics.Width;
                    ((MarketDepthBaseRenderArgs) e).HistoricalVolumeMinHeight = testLayout.Metrics.Height;
                }
            }

            base.Render(e);
        }

        /// <summary>
        /// Draws one side's bars right-aligned to rightMargin. Returning when MaxVolume is zero
        /// keeps the proportional width from dividing by zero. totalVolume is reused for the mean
        /// in the imbalance test and for the total label drawn after the loop.
        /// </summary>
        protected override void RenderHistorgram(RenderArgs args, TradeSide side, List<OrderBookPosition> __rows)
        {
            if (this.OrderBook.MaxVolume == 0)
                return;

            var totalVolume = __rows.Sum(x => x.Volume);

            var rightMargin = args.Presentation.ChartControl.CanvasRight - ((IMarketDepthIndicator) Indicator).LevelIIRightMargin;

            // Declared outside the loop so that afterwards it still holds the span of the last row
            // that had coordinates, which positions the total label.
            var point = new Point();

            foreach (var row in __rows)
            {
                // Rows whose price has no pixel span are not visible and are skipped.
                if (!rowsCoords.ContainsKey(row.Price))
                    continue;

                // With extended ladders every bar is full width; otherwise width scales to the
                // book maximum. Example: volume 50, MaxVolume 200, LevelIIWidth 100 gives 25 px.
                var width = ((IMarketDepthIndicator) Indicator).LevelIIExtendLadders
                    ? ((IMarketDepthIndicator) Indicator).LevelIIWidth
                    : (float) System.Math.Round((float) row.Volume / this.OrderBook.MaxVolume * ((IMarketDepthIndicator) Indicator).LevelIIWidth);
                point = rowsCoords[row.Price];
                var height = point.Y - point.X;

                // Collapsed or inverted spans draw nothing and also skip the volume text.
                if (height <= 0)
                    continue;

                if (((IMarketDepthIndicator) Indicator).ShowLevelIIHistogram)
                {
                    var rect = new SharpDX.RectangleF(rightMargin - width, (float) point.X, width, height);

                    Brush brush = null;
                    // A row is flagged when its volume is below the first extreme value and at
                    // least LevelIIImbalanceRatio times the side's mean volume.
                    if (((IMarketDepthIndicator) Indicator).ShowLevelIIImbalance && (row.Volume < args.ExtremeValue[0]) &&
                        (((float) row.Volume / ((float) totalVolume / __rows.Count)) >= ((IMarketDepthIndicator) Indicator).LevelIIImbalanceRatio))
                    {
                        // Example of the imbalance test: side volumes 10, 20, 30 give a mean of
                        // 20, so the 30 row has ratio 1.5 and is flagged when
                        // LevelIIImbalanceRatio is at most 1.5 and ExtremeValue[0] exceeds 30.
                        brush = side == TradeSide.Bid
                            ? ((mzMarketDepth) Indicator).LevelIIImbalanceBidBrushDx
                            : ((mzMarketDepth) Indicator).LevelIIImbalanceAskBrushDx;

                        args.Presentation.RenderTarget.FillRectangle(rect, brush);
                    }
                    else
                    {
                        brush = args.ColorRender[REALTIME_DOM].ColorFunctionDx(args, REALTIME_DOM, side, row.Volume);
                        args.Presentation.RenderTarget.FillRectangle(rect, brush);

                        // Only in Solid mode does the colour function return a shared brush; in
                        // every other mode the brush is created per call and must be disposed.
                        if (((IMarketDepthIndicator) Indicator).LevelIIColorMode != ColorMode.Solid)
                            brush?.Dispose();
                    }

                    // The border is drawn on every bar, whichever fill was chosen.
                    args.Presentation.RenderTarget.DrawRectangle(rect, ((mzMarketDepth) Indicator).LevelIILadderBorderStroke.BrushDX,
                        ((mzMarketDepth) Indicator).LevelIILadderBorderStroke.Width, ((mzMarketDepth) Indicator).LevelIILadderBorderStroke.StrokeStyle);
                }

                if (((IMarketDepthIndicator) Indicator).ShowLevelIIVolumes)
                {
                    // The row volume is drawn only when the text is narrower than LevelIIWidth and
                    // shorter than 1.4 times the row height, so a 10 px row accepts text up to 14
                    // px tall. It is placed 4 px inside the right margin at the row's top.
                    using (var testLayout = new TextLayout(Globals.DirectWriteFactory, row.Volume.ToString(),
                        tfLevelIIVolume,
                        200, height))
                    {
                        if ((((IMarketDepthIndicator) Indicator).LevelIIWidth > testLayout.Metrics.Width) &&
                            ((height * 1.4) > testLayout.Metrics.Height))
                        {
                            // A new DirectX brush is made from the WPF brush for each row and
                            // disposed right after drawing.
                            var br = GetVolumeTextBrush((MarketDepthBaseRenderArgs) args, side, row.Volume).ToDxBrush(args.Presentation.RenderTarget);
                            args.Presentation.RenderTarget.DrawTextLayout(
                                new SharpDX.Vector2(rightMargin - testLayout.Metrics.Width - 4,
                                    point.X), testLayout,
                                br, DrawTextOptions.Clip);
                            br.Dispose();
                        }
                    }
                }
            }

            // The side total uses the last drawn row's span: for bids it is placed below that row
            // at point.Y, for asks one row height above point.X. It is skipped when that span is
            // empty or the text is wider than LevelIIWidth.
            if (((IMarketDepthIndicator) Indicator).ShowLevelIIVolumes && __rows.Count > 0 && point.Y - point.X > 0)
            {
                using (var testLayout = new TextLayout(Globals.DirectWriteFactory, totalVolume.ToString(),
                    tfLevelIIVolume,
                    200, (point.Y - point.X)))
                {
                    if ((((IMarketDepthIndicator) Indicator).LevelIIWidth > testLayout.Metrics.Width))
                    {
                        var br = GetTotalVolumeTextBrushDx(side);

                        args.Presentation.RenderTarget.DrawTextLayout(
                            new SharpDX.Vector2(rightMargin - testLayout.Metrics.Width - 4,
                                side == TradeSide.Bid ? point.Y : point.X - (point.Y - point.X)), testLayout, br);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one open stepped outline of running volume. Each row's x is rightMargin minus
        /// round(cumulative / maxTotalVol * LevelIIWidth). Example: maxTotalVol 1000, width 100,
        /// cumulative 250 gives 25 px left of the margin. Bids trace each row from top to bottom
        /// and asks from bottom to top.
        /// </summary>
        protected override void RenderCumulative(RenderArgs args, TradeSide side, List<OrderBookPosition> __rows, long maxTotalVol)
        {
            long volume = 0;
            float rightMargin = args.Presentation.ChartControl.CanvasRight - ((IMarketDepthIndicator) Indicator).LevelIIRightMargin;
            float prevVolMarkerX = 0;
            float currentVolMarkerX = 0;
            Point pointCoordinates = new Point(0, 0);
            double prevPrice = 0;

            // Without a Direct2D factory no geometry can be built, so nothing is drawn.
            if (Globals.D2DFactory == null)
                return;

            using (PathGeometry geometry = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink sink = geometry.Open())
                {
                    int currentIndex = 0;
                    bool figureStarted = false;
                    foreach (OrderBookPosition row in __rows)
                    {
                        if (rowsCoords.ContainsKey(row.Price))
                        {
                            prevVolMarkerX = currentVolMarkerX;
                            pointCoordinates = rowsCoords[row.Price];

                            volume += row.Volume;
                            currentVolMarkerX = rightMargin -
                                                (float) System.Math.Round((float) volume / maxTotalVol *
                                                                          ((IMarketDepthIndicator) Indicator).LevelIIWidth);

                            // The figure starts at the first row with coordinates. For a later row
                            // whose price is more than one tick from the previous row in the list,
                            // an extra segment at the previous x first carries the line across the
                            // gap.
                            if (!figureStarted)
                            {
                                sink.BeginFigure(
                                    new SharpDX.Vector2(currentVolMarkerX,
                                        side == TradeSide.Bid ? pointCoordinates.X : pointCoordinates.Y),
                                    FigureBegin.Hollow);
                                figureStarted = true;
                            }
                            else if (currentIndex > 0 &&
                                     Indicator.RoundToTickSize(System.Math.Abs(prevPrice - row.Price)) >
                                     Indicator.__TickSize)
                                sink.AddLine(new SharpDX.Vector2(prevVolMarkerX,
                                    side == TradeSide.Bid ? pointCoordinates.X : pointCoordinates.Y));

                            // A horizontal step to the new cumulative x at the row's entry edge,
                            // then a vertical run along the row to its far edge.
                            sink.AddLine(new SharpDX.Vector2(currentVolMarkerX,
                                side == TradeSide.Bid ? pointCoordinates.X : pointCoordinates.Y));

                            sink.AddLine(new SharpDX.Vector2(currentVolMarkerX,
                                side == TradeSide.Bid ? pointCoordinates.Y : pointCoordinates.X));
                        }

                        // The figure is ended on the last row even if that row has no coordinate,
                        // provided a figure was begun.
                        if (currentIndex == __rows.Count() - 1 && figureStarted)
                            sink.EndFigure(FigureEnd.Open);

                        // Updated for every row, including those without coordinates, so the gap
                        // test compares neighbours in list order.
                        prevPrice = row.Price;
                        currentIndex++;
                    }

                    // The geometry is closed and drawn only if some volume was added.
                    if (volume > 0)
                    {
                        sink.Close();

                        // Per-primitive antialiasing is used for the outline, and the previous
                        // mode is restored afterwards so later drawing is unaffected.
                        var oldMode = args.Presentation.RenderTarget.AntialiasMode;
                        args.Presentation.RenderTarget.AntialiasMode = AntialiasMode.PerPrimitive;
                        Stroke stroke = side == TradeSide.Bid
                            ? ((mzMarketDepth) Indicator).LevelIICumulativeBidStroke
                            : ((mzMarketDepth) Indicator).LevelIICumulativeAskStroke;
                        args.Presentation.RenderTarget.DrawGeometry(geometry, stroke.BrushDX, stroke.Width,
                            stroke.StrokeStyle);

                        args.Presentation.RenderTarget.AntialiasMode = oldMode;
                    }
                }
            }
        }

        /// <summary>
        /// Volumes below ExtremeValue[0] get the side's normal text brush; equal or larger volumes
        /// get the side's above-extreme brush.
        /// </summary>
        public System.Windows.Media.Brush GetVolumeTextBrush(MarketDepthBaseRenderArgs args, TradeSide side, long volume)
        {
            if (volume < args.ExtremeValue[0])
                return side == TradeSide.Bid
                    ? ((mzMarketDepth) Indicator).BidVolumeTextBrush
                    : ((mzMarketDepth) Indicator).AskVolumeTextBrush;

            return side == TradeSide.Bid
                ? ((mzMarketDepth) Indicator).BidAboveExpVolumeTextBrush
                : ((mzMarketDepth) Indicator).AskAboveExpVolumeTextBrush;
        }

        /// <summary>
        /// The total label takes the colour of that side's imbalance line: its imbalance stroke
        /// when the line's current state is active, otherwise the shared no-imbalance stroke.
        /// </summary>
        protected Brush GetTotalVolumeTextBrushDx(TradeSide side)
        {
            if (side == TradeSide.Bid)
                return imbalance[(int) side].CurrentState == BinaryLineBase.SerieItemState.Active
                    ? ((mzMarketDepth) Indicator).BidImbalanceStroke.BrushDX
                    : ((mzMarketDepth) Indicator).NoImbalanceStroke.BrushDX;

            return imbalance[(int) side].CurrentState == BinaryLineBase.SerieItemState.Active
                ? ((mzMarketDepth) Indicator).AskImbalanceStroke.BrushDX
                : ((mzMarketDepth) Indicator).NoImbalanceStroke.BrushDX;
        }


        protected override MarketDepthMigrationBase CreateMigration(long bid, long offer)
        {
            // Each migration is created with the indicator's current bar index and the given bid
            // and offer volumes.
            return new MarketDepthMigration(Indicator as IMarketDepthIndicator, Migrations, Indicator.__CurrentBar, bid, offer);
        }
    }
}
