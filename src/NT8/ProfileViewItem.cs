/*
 * Draws one volume or TPO profile on a NinjaTrader chart with Direct2D, filling in the drawing
 * hooks that ProfileViewItemBase overrides here. Each hook reads its numbers from the model item
 * cast to Profile2 and its brushes, strokes and switches from the indicator cast to
 * mzVolumeProfile or IVolumeProfileIndicator, then turns prices into pixels through
 * Indicator.GetYByPrice, GetYsAroundPrices and GetXByBarIdx. Ladders can be drawn as per-level
 * rectangles, outlined contours or filled areas; levels, developing series, VWAP and deviation
 * lines are drawn as paths. Many path drawers save the render target's antialias mode, switch to
 * aliased, draw and restore it. Brushes built here by Helper.BrushDxByValue are disposed after
 * use, while the indicator's shared DX brushes are not.
 */
#pragma warning disable 1591
namespace TelreVan.NT8
{
    #region Using declarations
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using NinjaTrader.Core;
    using NinjaTrader.Core.FloatingPoint;
    using NinjaTrader.Data;
    using NinjaTrader.Gui;
    using NinjaTrader.Gui.Chart;
    using SharpDX;
    using SharpDX.Direct2D1;
    using SharpDX.DirectWrite;
    using Ellipse = SharpDX.Direct2D1.Ellipse;
    using RectangleF = System.Drawing.RectangleF;
    using Brush = SharpDX.Direct2D1.Brush;
    using PathGeometry = SharpDX.Direct2D1.PathGeometry;

    #endregion

    /// <summary>
    /// Concrete profile view that keeps no per-frame state of its own; every value it draws is read
    /// again from the model item, the indicator, the view and the render args on each call.
    /// </summary>
    public class ProfileViewItem : ProfileViewItemBase
    {
        #region Declarations

        /// <summary>
        /// Pixel gap used around level labels, the statistics block and the stacked legend; many
        /// offsets are multiples of it (2, 3, 4 or 6 times).
        /// </summary>
        static int SPACE = 2;
        /// <summary>
        /// Extra vertical padding above and below the label text inside the pointer shape drawn by
        /// RenderLevel.
        /// </summary>
        static int MARGIN = 1;
        /// <summary>
        /// Font-size argument passed to Helper.AutoscaleTextFormat for ladder values and to
        /// Helper.MeasureTextFormat when measuring the TPO cell width.
        /// </summary>
        static float FONT_SIZE_LADDER_VALUE = 7;
        /// <summary>
        /// Font-size argument for autoscaling TPO letters.
        /// </summary>
        static float FONT_SIZE_TPO = 2;
        /// <summary>
        /// Passed together with MAX_FONT_SIZE_SQUARE to both autoscale calls for ladder values and
        /// TPO letters.
        /// </summary>
        static float MAX_FONT_SIZE_DEFAULT = 20;
        static float MAX_FONT_SIZE_SQUARE = 0.25f;
        /// <summary>
        /// Width of the IB bar and the gap between it and the profile's left edge. With Bounds.Left
        /// at 100 the bar covers 93 to 96, leaving 4 pixels clear.
        /// </summary>
        static float IB_BAR_WIDTH = 3;
        static float IB_BAR_MARGIN = 4;

        /// <summary>
        /// Control buttons are 14 pixels high and their caption is inset 3 pixels on each side, so
        /// a 20-pixel caption gives a 26-pixel button.
        /// </summary>
        const float CONTROL_BUTTON_HEIGHT = 14;
        const float CONTROL_BUTTON_PADDING = 3;

        #endregion

        /// <summary>
        /// Links the model item back to this view, so the model can reach the view that draws it.
        /// </summary>
        public ProfileViewItem(IIndicator indicator, View view, IModelItem2 modelItem, int stackedSlot) 
            : base(indicator, view, modelItem, stackedSlot)
        {
            // Runs after the base constructor; a null modelItem throws here.
            modelItem.ViewItem = this;
        }

        #region Overrides

        /// <summary>
        /// Returns the profile bounds converted to a SharpDX rectangle, boxed as object;
        /// RenderStatistics casts it back.
        /// </summary>
        public override object GetBoundsDx()
        {
            return Bounds.FromSystemDrawingRetcangleF();
        }

        /// <summary>
        /// Draws the border, then places the "No data." text just above the top edge: its Y is the
        /// bounds top minus the text height minus 4 pixels, so the message never covers the profile
        /// area.
        /// </summary>
        protected override void RenderEpmtyProfile(RenderArgs e)
        {
            RenderBorder(e);
            RectangleF bounds = Bounds;
            using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, "No data.", ((VolumeProfileRenderArgs)e).tfTotalLeft, 1000, 100))
            {
                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(bounds.X, bounds.Y - textLayout.Metrics.Height - 4), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX, SharpDX.Direct2D1.DrawTextOptions.NoSnap);
            }
        }

        /// <summary>
        /// A standalone profile (StackedSlot -1) gets a full rectangle. A stacked profile gets only
        /// its left and right edges, stretched to the top and bottom of the whole chart area, so
        /// neighbouring stacked columns read as full-height lanes. The developing stroke is used
        /// while the profile is still developing.
        /// </summary>
        protected override void RenderBorder(RenderArgs e)
        {
            Stroke stroke = ((Profile2)ModelItem).IsDeveloping ? ((mzVolumeProfile)Indicator).DevelopingProfileBorderStroke : ((mzVolumeProfile)Indicator).ProfileBorderStroke;
            if (StackedSlot == -1)
                e.Presentation.RenderTarget.DrawRectangle(Bounds.FromSystemDrawingRetcangleF(), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
            else
            {
                RectangleF profilesArea = Indicator.GetChartBounds();
                e.Presentation.RenderTarget.DrawLine(new Vector2(Bounds.Left, profilesArea.Top), new Vector2(Bounds.Left, profilesArea.Bottom), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
                e.Presentation.RenderTarget.DrawLine(new Vector2(Bounds.Right, profilesArea.Top), new Vector2(Bounds.Right, profilesArea.Bottom), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
            }
        }

        /// <summary>
        /// Only standalone profiles get a filled background, so stacked columns stay transparent
        /// over the chart.
        /// </summary>
        protected override void RenderBackground(RenderArgs e)
        {
            if (StackedSlot == -1)
                e.Presentation.RenderTarget.FillRectangle(Bounds.FromSystemDrawingRetcangleF(), ((mzVolumeProfile)Indicator).BackgroundBrushDx);
        }

        /// <summary>
        /// Builds one path that starts on the ladder baseline, goes out to each level's length at
        /// that level's vertical centre, and returns to the baseline at the end, then outlines it
        /// with the ladder brush. Where two levels are separated by more than one level step, the
        /// path drops back to the baseline across the gap, so empty price ranges show no outline.
        /// </summary>
        protected override void RenderVolumeDeltaContour(VolumeProfileBaseRenderArgs e, float pixelsPerContract, ProfilePosition align)
        {
            var first = true;
            using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink geometrySink = path.Open())
                {
                    float firstLineY = 0;
                    float lastLineY = 0;
                    // The baseline is the ladder edge the bars grow from: the left edge for
                    // left-aligned profiles, the right edge otherwise.
                    float initialLinePosition = align == ProfilePosition.Left ? VPLaddersBounds.Left : VPLaddersBounds.Right;
                    double prev = 0;
                    foreach (var ladder in ((Profile2)ModelItem).EffectiveLadder())
                    {
                        var currentPrice = ladder.Key;
                        var clusterHigh = ((Profile2)ModelItem).GetClusterHigh(currentPrice);
                        
                        // Fills firstLineY and lastLineY with the pixel edges of the level that
                        // runs from currentPrice up to its cluster high; both survive the loop and
                        // are used after it.
                        Indicator.GetYsAroundPrices(clusterHigh, currentPrice, out firstLineY, out lastLineY);

                        var centerY = firstLineY + (lastLineY - firstLineY) / 2;
                        float volumePixels = 0;
                        // Volume and VolumeDelta use the level's value; Delta uses the absolute
                        // ask-minus-bid difference; any other mode leaves the length at 0, so the
                        // point sits on the baseline.
                        if (ProfileMode == ProfileMode.Volume || ProfileMode == ProfileMode.VolumeDelta)
                        {
                            volumePixels = pixelsPerContract * ladder.Value;
                        }
                        else if (ProfileMode == ProfileMode.Delta)
                        {
                            volumePixels = pixelsPerContract * Math.Abs(((Profile2)ModelItem).GetVolume(TradeSide.Ask, ladder.Key) - ((Profile2)ModelItem).GetVolume(TradeSide.Bid, ladder.Key));
                        }
                        // Turns a length into an X. With baseline 200, 0.5 pixels per contract and
                        // 40 contracts, a left profile gets 220; a right profile with baseline 300
                        // gets 280.
                        volumePixels = align == ProfilePosition.Left ? VPLaddersBounds.Left + volumePixels : VPLaddersBounds.Right - volumePixels; //left and right!
                        // The first level opens the figure on the baseline at its lastLineY edge;
                        // the AddLine to the same point adds only a zero-length segment.
                        if (first)
                        {
                            Vector2 start = new Vector2(initialLinePosition, lastLineY);
                            geometrySink.BeginFigure(start, FigureBegin.Filled);
                            geometrySink.AddLine(start);
                            first = false;
                        }
                        else if (prev > 0 && Math.Round((currentPrice - prev) / Indicator.__TickSize)>((IVolumeProfileIndicator)Indicator).TicksPerLevel)
                        {
                            geometrySink.AddLine(new Vector2(initialLinePosition,Indicator.GetYByPrice(prev + Indicator.__TickSize * ((IVolumeProfileIndicator)Indicator).TicksPerLevel)));
                            geometrySink.AddLine(new Vector2(initialLinePosition, Indicator.GetYByPrice(currentPrice - Indicator.__TickSize * ((IVolumeProfileIndicator)Indicator).TicksPerLevel)));
                        }
                        geometrySink.AddLine(new Vector2(volumePixels, centerY));
                        // Later gaps are measured from the top of this cluster, not from its low
                        // price.
                        prev = clusterHigh;
                    }
                    // Skipped when the ladder is empty, since no figure was begun. The sink must
                    // be closed before the geometry can be drawn.
                    if (!first)//not empty
                    {
                        // Ends on the baseline at the edge held in firstLineY, which after the
                        // loop belongs to the last level.
                        geometrySink.AddLine(new Vector2(align == ProfilePosition.Left ? VPLaddersBounds.Left : VPLaddersBounds.Right, firstLineY));
                        // The figure is left open, so DrawGeometry does not stroke a closing
                        // segment along the baseline.
                        geometrySink.EndFigure(FigureEnd.Open);
                        geometrySink.Close();
                        var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                        // Aliased mode keeps the outline on whole pixels; the saved mode is
                        // restored so later drawing is not affected.
                        e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                        e.Presentation.RenderTarget.DrawGeometry(path, ((mzVolumeProfile)Indicator).LadderBrushDx);
                        e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
                    }
                }
            }
        }

        /// <summary>
        /// Outlines the points as one open, hollow polyline. The array needs at least one point,
        /// because points[0] opens the figure; AddLines then repeats it, adding a zero-length first
        /// segment.
        /// </summary>
        private void RenderContourLine(VolumeProfileBaseRenderArgs e, Vector2[] points, Brush brush)
        {
            using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink geometrySink = path.Open())
                {
                    geometrySink.BeginFigure(points[0], FigureBegin.Hollow);
                    // SharpDX's AddLines takes RawVector2 values, so each Vector2 is converted
                    // first.
                    geometrySink.AddLines(Array.ConvertAll(points, p => (SharpDX.Mathematics.Interop.RawVector2)p));
                    geometrySink.EndFigure(FigureEnd.Open);
                    geometrySink.Close();
                    e.Presentation.RenderTarget.DrawGeometry(path, brush);
                }
            }
        }

        /// <summary>
        /// Fills the polygon that the points enclose. FillGeometry fills the implied closing edge
        /// even though the figure is ended open. points[0] must exist.
        /// </summary>
        private void RenderAreaLine(VolumeProfileBaseRenderArgs e, Vector2[] points, Brush brush)
        {
            using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink geometrySink = path.Open())
                {
                    geometrySink.BeginFigure(points[0], FigureBegin.Filled);
                    geometrySink.AddLines(Array.ConvertAll(points, p => (SharpDX.Mathematics.Interop.RawVector2)p));
                    geometrySink.EndFigure(FigureEnd.Open);
                    geometrySink.Close();
                    e.Presentation.RenderTarget.FillGeometry(path, brush);
                }
            }
        }

        /// <summary>
        /// Fills one price band of the profile, such as below VAL, between VAL and VAH, or above
        /// VAH, as a closed polygon. extLow and extHigh are the levels just outside the band; when
        /// given, the band's lower and upper edges are cut where the straight line toward that
        /// neighbour crosses the band boundary, so adjacent bands share the same slanted edge. A
        /// default KeyValuePair (key 0) means no neighbour on that side.
        /// </summary>
        protected void RenderAreaSegment(VolumeProfileBaseRenderArgs e, Dictionary<double, long> ladders, KeyValuePair<double, long> extLow, KeyValuePair<double, long> extHigh, float pixelsPerContract, ProfilePosition align, Brush dx)
        {
            // An empty band draws nothing and opens no geometry.
            if (ladders.Count == 0)
                return;
            var first = true;
            using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink geometrySink = path.Open())
                {
                    float firstLineY = 0;
                    float lastLineY = 0;
                    float initialLinePosition = align == ProfilePosition.Left ? VPLaddersBounds.Left : VPLaddersBounds.Right;
                    double prev = 0;
                    double clusterHigh = 0;
                    double currentPrice = 0;                    
                    // The neighbour tips are computed before the loop; only their points are kept,
                    // because the loop overwrites every out value. A neighbour whose value is not
                    // above 0 leaves a zero vector.
                    Vector2 v1 = extLow.Value > 0 ? CalculateAreaPathPoint(extLow, pixelsPerContract, align, out clusterHigh, out currentPrice, out firstLineY, out lastLineY) : new Vector2();
                    Vector2 v2 = extHigh.Value > 0 ? CalculateAreaPathPoint(extHigh, pixelsPerContract, align, out clusterHigh, out currentPrice, out firstLineY, out lastLineY) : new Vector2();
                    Vector2 v3 = new Vector2(); 

                    foreach (var ladder in ladders)
                    {
                        v3 = CalculateAreaPathPoint(ladder, pixelsPerContract, align, out clusterHigh, out currentPrice, out firstLineY, out lastLineY);

                        if (first)
                        {
                            Vector2 start = new Vector2(initialLinePosition, lastLineY);
                            geometrySink.BeginFigure(start, FigureBegin.Filled);
                            geometrySink.AddLine(start);
                            if (extLow.Key > 0)
                            {
                                // X where the line through the neighbour tip v1 and the first
                                // level tip v3 meets the band's lower edge y. With v1 = (10,100),
                                // v3 = (30,80) and y = 90: (30*100 - 10*80 - 20*90) / 20 = 400 /
                                // 20 = 20, the midpoint.
                                var x = (v3.X * v1.Y - v1.X * v3.Y - (v3.X - v1.X) * lastLineY) / (v1.Y - v3.Y);
                                Vector2 vintersection = new Vector2(x, lastLineY);
                                geometrySink.AddLine(vintersection);
                            }
                            first = false;
                        }
                        else if (prev > 0 && Math.Round((currentPrice - prev) / Indicator.__TickSize) > ((IVolumeProfileIndicator)Indicator).TicksPerLevel)
                        {
                            geometrySink.AddLine(new Vector2(initialLinePosition, Indicator.GetYByPrice(prev + Indicator.__TickSize * ((IVolumeProfileIndicator)Indicator).TicksPerLevel)));
                            geometrySink.AddLine(new Vector2(initialLinePosition, Indicator.GetYByPrice(currentPrice - Indicator.__TickSize * ((IVolumeProfileIndicator)Indicator).TicksPerLevel)));
                        }

                        geometrySink.AddLine(new Vector2(v3.X, v3.Y));

                        prev = clusterHigh;
                    }
                    if (!first)//not empty
                    {
                        if (extHigh.Key > 0)
                        {
                            // The same interpolation toward the upper neighbour v2, evaluated at
                            // the top edge of the last level in the band.
                            var x = (v3.X * v2.Y - v2.X * v3.Y - (v3.X - v2.X) * firstLineY) / (v2.Y - v3.Y);
                            Vector2 vintersection = new Vector2(x, firstLineY);
                            geometrySink.AddLine(vintersection);
                        }

                        // Closes the band back onto the baseline at the top edge of its last
                        // level; EndFigure Closed then joins it to the starting baseline point.
                        geometrySink.AddLine(new Vector2(align == ProfilePosition.Left ? VPLaddersBounds.Left : VPLaddersBounds.Right, firstLineY));
                        geometrySink.EndFigure(FigureEnd.Closed);
                        geometrySink.Close();
                        var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                        e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                        e.Presentation.RenderTarget.FillGeometry(path, dx);
                        e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
                    }
                }
            }            
        }

        /// <summary>
        /// Computes one level's tip point with the same mode rules and baseline mapping as the
        /// contour drawer. It also returns the level's price, its cluster high and its pixel edges
        /// through out parameters, which RenderAreaSegment uses for its gap test and band edges.
        /// </summary>
        private Vector2 CalculateAreaPathPoint(KeyValuePair<double, long> keyValuePair, float pixelsPerContract, ProfilePosition align, out double clusterHigh, out double currentPrice, out float firstLineY, out float lastLineY)
        {
            currentPrice = keyValuePair.Key;
            clusterHigh = ((Profile2)ModelItem).GetClusterHigh(currentPrice);
            Indicator.GetYsAroundPrices(clusterHigh, currentPrice, out firstLineY, out lastLineY);
            var centerY = firstLineY + (lastLineY - firstLineY) / 2;
            float volumePixels = 0;
            if (ProfileMode == ProfileMode.Volume || ProfileMode == ProfileMode.VolumeDelta)
            {
                volumePixels = pixelsPerContract * keyValuePair.Value;
            }
            else if (ProfileMode == ProfileMode.Delta)
            {
                volumePixels = pixelsPerContract * Math.Abs(((Profile2)ModelItem).GetVolume(TradeSide.Ask, keyValuePair.Key) - ((Profile2)ModelItem).GetVolume(TradeSide.Bid, keyValuePair.Key));
            }

            volumePixels = align == ProfilePosition.Left ? VPLaddersBounds.Left + volumePixels : VPLaddersBounds.Right - volumePixels; //left and right!
            return new Vector2(volumePixels, centerY);
        }       

        /// <summary>
        /// Draws two shapes per profile: a buy shape from the baseline out to each level's ask
        /// volume, and a sell shape stacked beyond it, reaching ask plus bid volume. In Area mode
        /// the sell polygon is closed by walking back down the buy edge, so only the band between
        /// the two tips is filled; in Contour mode each shape is outlined on its own. Both point
        /// arrays are filled in one pass over the ladder, then trimmed and drawn.
        /// </summary>
        protected override void RenderBuySellAreaContour(VolumeProfileBaseRenderArgs e, float pixelsPerContract, ProfilePosition align)
        {            
            // firstLineY and nextY are the current level's top and bottom pixel edges; buyLineEndX
            // is the last buy tip X.
            float firstLineY = 0;
            float nextY = 0;
            float buyLineEndX = 0;

            float initialLinePosition = align == ProfilePosition.Left ? VPLaddersBounds.Left : VPLaddersBounds.Right;
            // lineBeginPositionBuy is the X the sell outline uses when it bridges a gap: the
            // previous buy tip, or the baseline after a buy gap.
            float lineBeginPositionCommon = initialLinePosition;
            float lineBeginPositionBuy = lineBeginPositionCommon;

            // prevPrice is the cluster high of the last level with ask volume; prevBuyPrice is the
            // cluster high of the last level with bid volume.
            double prevPrice = 0;
            double prevBuyPrice = 0;

            var ladder = ((Profile2)ModelItem).EffectiveLadder();
            // Capacity rule. Each level adds at most two gap points plus one vertex, and one slot
            // is kept for the closing baseline point. Example: 10 levels gives 31 slots.
            var buyPoints = new Vector2[ladder.Count * 3 + 1]; //+ 1 for last line 
            var sellPoints = new Vector2[ladder.Count * 3 + 1]; //+ 1 for last line 

            var buyIdx = 0;
            var sellIdx = 0;
            foreach (var cluster in ladder)
            {
                double currentPrice = cluster.Key;
                double clusterHigh = ((Profile2)ModelItem).GetClusterHigh(currentPrice);

                // The previous level's top edge is kept so gap segments can start where the
                // previous level ended.
                float prevFirstLineY = firstLineY;
                Indicator.GetYsAroundPrices(clusterHigh, currentPrice, out firstLineY, out nextY);
                float centerY = firstLineY + (nextY - firstLineY) / 2;
                var buyVol = ((Profile2)ModelItem).GetVolume(TradeSide.Ask, cluster.Key);
                var sellVol = ((Profile2)ModelItem).GetVolume(TradeSide.Bid, cluster.Key);
                float volumePixelsBuy = pixelsPerContract * buyVol;
                float volumePixelsSell = pixelsPerContract * sellVol;                

                // The first level opens the buy shape on the baseline at its bottom edge.
                if (buyIdx == 0)
                {
                    buyPoints[buyIdx] = new Vector2(lineBeginPositionCommon, nextY);
                    buyIdx++;
                }               
                else
                {
                    // A gap since the last level with ask volume takes the buy shape back to the
                    // baseline from the previous top edge to the current bottom edge.
                    if (prevPrice > 0 && Math.Round((currentPrice - prevPrice) / Indicator.__TickSize) > ((IVolumeProfileIndicator)Indicator).TicksPerLevel)
                    {
                        buyPoints[buyIdx] = new Vector2(lineBeginPositionCommon, prevFirstLineY);
                        buyIdx++;
                        buyPoints[buyIdx] = new Vector2(lineBeginPositionCommon, nextY);
                        buyIdx++;
                        lineBeginPositionBuy = lineBeginPositionCommon;
                    }
                    // The sell shape measures its gap from the later of the two previous highs,
                    // and bridges it at lineBeginPositionBuy, so it follows the buy tip rather
                    // than the baseline. A value of 0 means no tip has been recorded yet, and the
                    // baseline is used.
                    var prevClusterPrice = Math.Max(prevPrice, prevBuyPrice);
                    if (prevClusterPrice > 0 && Math.Round((currentPrice - prevClusterPrice) / Indicator.__TickSize) > ((IVolumeProfileIndicator)Indicator).TicksPerLevel)
                    {
                        if (lineBeginPositionBuy == 0)
                            lineBeginPositionBuy = lineBeginPositionCommon;
                        sellPoints[sellIdx] = new Vector2(lineBeginPositionBuy, prevFirstLineY);
                        sellIdx++;
                        sellPoints[sellIdx] = new Vector2(lineBeginPositionBuy, nextY);
                        sellIdx++;
                    }
                }

                // With ask volume, the previous tip is remembered before the new tip is placed.
                // Without it, the buy vertex goes back to the baseline at the level centre.
                if (buyVol > 0)
                {
                    lineBeginPositionBuy = buyLineEndX;
                    buyLineEndX = align == ProfilePosition.Left ? VPLaddersBounds.Left + volumePixelsBuy : VPLaddersBounds.Right - volumePixelsBuy; //left and right!
                    buyPoints[buyIdx] = new Vector2(buyLineEndX, centerY);
                }
                else //extend to cluster left/right line
                {
                    buyPoints[buyIdx] = new Vector2(lineBeginPositionCommon, centerY);
                    lineBeginPositionBuy = lineBeginPositionCommon;
                }
                buyIdx++;

                // The first level also opens the sell shape on the baseline at its bottom edge.
                if (sellIdx == 0)
                {
                    sellPoints[sellIdx] = new Vector2(lineBeginPositionCommon, nextY);
                    sellIdx++;
                }              

                if (sellVol > 0)
                {
                    // The sell tip sits beyond the buy tip. With baseline 200, 0.5 pixels per
                    // contract, 40 ask and 20 bid, a left profile gets 200 + 20 + 10 = 230.
                    var lineBeginPositionSellX = align == ProfilePosition.Left ? VPLaddersBounds.Left + volumePixelsBuy + volumePixelsSell : VPLaddersBounds.Right - volumePixelsBuy - volumePixelsSell; //left and right!
                    sellPoints[sellIdx] = new Vector2(lineBeginPositionSellX, centerY);
                    prevBuyPrice = clusterHigh;
                }
                else
                {
                    // Without bid volume the sell vertex falls on the buy tip, or on the baseline
                    // when there is no ask either, so the sell band has no width at that level.
                    sellPoints[sellIdx] = new Vector2(buyVol > 0 ? buyLineEndX : lineBeginPositionCommon, centerY);
                }
                sellIdx++;

                if (buyVol > 0)
                    prevPrice = clusterHigh;
            }
            
            // Both indices are above 0 whenever the ladder has at least one level; an empty ladder
            // draws nothing.
            if (buyIdx > 0 || sellIdx > 0)
            {
                var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                //final vertical lines
                if (buyIdx > 0)//buy
                {
                    // The spare slot at the end of each array takes the closing baseline point at
                    // the top edge of the last level.
                    buyPoints[buyIdx] = new Vector2(align == ProfilePosition.Left ? VPLaddersBounds.Left : VPLaddersBounds.Right, firstLineY);
                    var buyGeometry = buyPoints.Take(buyIdx + 1).ToArray();
                    // A brush is built for this call at LaddersOpacity and disposed by the using
                    // block. Presentations other than Area and Contour draw nothing.
                    using (Brush buyBrush = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzVolumeProfile)Indicator).BuyLadderBrush, 0, 100, ((mzVolumeProfile)Indicator).LaddersOpacity))
                    {
                        if (ProfilePresentation == ProfilePresentation.Area)
                            RenderAreaLine(e, buyGeometry, buyBrush);
                        else if (ProfilePresentation == ProfilePresentation.Contour)
                            RenderContourLine(e, buyGeometry, buyBrush);
                    }

                }
                if (sellIdx > 0)//sell
                {
                    sellPoints[sellIdx] = new Vector2(align == ProfilePosition.Left ? VPLaddersBounds.Left : VPLaddersBounds.Right, firstLineY);

                    Vector2[] sellGeometry = null;
                    if (buyIdx > 0)
                    {
                        if (ProfilePresentation == ProfilePresentation.Area)
                        {
                            // Area mode joins the sell points, without their closing point, to the
                            // buy points in reverse order, including the buy closing point. The
                            // polygon runs up the sell edge and back down the buy edge, so the
                            // fill covers only the band between the two tips.
                            var prevPoints = sellPoints.Take(sellIdx).ToArray();
                            var shiftPoints = buyPoints.Take(buyIdx + 1).Reverse().ToArray();
                            sellGeometry = TelreVan.Helper.ConcatArrays(prevPoints, shiftPoints);
                        }
                        else if (ProfilePresentation == ProfilePresentation.Contour)
                            sellGeometry = sellPoints.Take(sellIdx + 1).ToArray();
                    }
                    else
                        sellGeometry = sellPoints.Take(sellIdx).ToArray();
                    using (Brush sellBrush = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzVolumeProfile)Indicator).SellLadderBrush, 0, 100, ((mzVolumeProfile)Indicator).LaddersOpacity))
                    {
                        if (ProfilePresentation == ProfilePresentation.Area)
                            RenderAreaLine(e, sellGeometry, sellBrush);
                        else if (ProfilePresentation == ProfilePresentation.Contour)
                            RenderContourLine(e, sellGeometry, sellBrush);
                    }
                }
                // Restores the antialias mode saved before either shape was drawn.
                e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
            }
        }
        
        /// <summary>
        /// Fills the ladder as three bands: below VAL and above VAH with the ladder brush, and VAL
        /// through VAH inclusive with the value-area brush. Neighbouring levels are passed to
        /// RenderAreaSegment so the band edges meet. Returns early when no Direct2D factory exists.
        /// Both brushes are built for this call and disposed at the end.
        /// </summary>
        protected override void RenderVolumeDeltaArea(VolumeProfileBaseRenderArgs e, float pixelsPerContract, ProfilePosition align)
        {
            if (Globals.D2DFactory == null)
                return;
            var ladderBrush = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzVolumeProfile)Indicator).LadderBrush, 0, 100, ((mzVolumeProfile)Indicator).LaddersOpacity);
            var vaLadderBrush = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzVolumeProfile)Indicator).VALadderBrush, 0, 100, ((mzVolumeProfile)Indicator).LaddersOpacity);
            var clusters = ((Profile2)ModelItem).EffectiveLadder();
            var empty = new KeyValuePair<double, long>();
            // VAL is matched by exact key equality. When no level has that key, the lower band is
            // not drawn at all.
            var valClusters = clusters.Where(x => x.Key == ((Profile2)ModelItem).VAL).ToDictionary(x => x.Key, x => x.Value);
            if (valClusters.Count > 0)
                RenderAreaSegment(e, clusters.Where(x => x.Key < ((Profile2)ModelItem).VAL).ToDictionary(x => x.Key, x => x.Value), empty, valClusters.First(), pixelsPerContract, align, ladderBrush);
            // One level step in price. With tick 0.25 and TicksPerLevel 2 it is 0.5, so for VAL
            // 100 the lower neighbour key is RoundToTickSize(99.5) = 99.5.
            var step = Indicator.__TickSize * ((IVolumeProfileIndicator)Indicator).TicksPerLevel;                
            var VALlist = clusters.Where(x => x.Key == Indicator.RoundToTickSize(((Profile2)ModelItem).VAL - step));
            var VAHlist = clusters.Where(x => x.Key == Indicator.RoundToTickSize(((Profile2)ModelItem).VAH + step));
            RenderAreaSegment(e, 
                clusters.Where(x => x.Key >= ((Profile2)ModelItem).VAL && x.Key <= ((Profile2)ModelItem).VAH).ToDictionary(x => x.Key, x => x.Value),
                VALlist.Count() > 0 ? VALlist.First() : empty,
                VAHlist.Count() > 0 ? VAHlist.First() : empty,
                pixelsPerContract, 
                align, 
                vaLadderBrush);
            // Above VAH the VAH level is the lower neighbour, so the upper band starts on the same
            // slanted edge that the value-area band ends on.
            var vahClusters = clusters.Where(x => x.Key == ((Profile2)ModelItem).VAH).ToDictionary(x => x.Key, x => x.Value);
            if (vahClusters.Count > 0)
            {
                var clustersAfter = clusters.Where(x => x.Key > ((Profile2)ModelItem).VAH).ToDictionary(x => x.Key, x => x.Value);
                RenderAreaSegment(e, clustersAfter, vahClusters.First(), empty, pixelsPerContract, align, ladderBrush);
            }
            ladderBrush.Dispose();
            vaLadderBrush.Dispose();

        }

        /// <summary>
        /// Draws a level line at the price's Y and, when level values are enabled, a filled
        /// pointer-shaped label holding the price, volume or delta. Stacked profiles take their POC
        /// and VAH/VAL strokes from per-slot arrays indexed by StackedSlot; VWAP always uses the
        /// indicator's stroke.
        /// </summary>
        protected override void RenderLevel(RenderArgs e, double price, long volume, long delta, LevelMode levelMode, string label, LevelType levelType, float levelRight)
        {
            Stroke stroke = null;//text brush 
            switch (levelType)
            {
                case LevelType.POC:
                    stroke = StackedSlot == -1 ? ((VolumeProfileRenderArgs)e).POCStroke : ((VolumeProfileRenderArgs)e).StackedPOCStrokes[StackedSlot];
                    break;
                case LevelType.VAHVAL:
                    stroke = StackedSlot == -1 ? ((VolumeProfileRenderArgs)e).VAHVALStroke : ((VolumeProfileRenderArgs)e).StackedVAHVALStrokes[StackedSlot];
                    break;
                case LevelType.VWAP:
                    stroke = ((mzVolumeProfile)Indicator).VWAPStroke;
                    break;
            }           
            RectangleF bounds = Bounds;

            var py = Indicator.GetYByPrice(price);
            // The label text format is taken from the opposite side: a left-positioned profile
            // uses tfLabelRight.
            var tf = ProfilePosition == ProfilePosition.Left ? ((VolumeProfileRenderArgs)e).tfLabelRight : ((VolumeProfileRenderArgs)e).tfLabelLeft;
            // Naked and Extended lines run past the profile. Extended ones go 20 pixels past the
            // chart's right edge. Stacked profiles instead run from the profile's first bar to the
            // right edge of their bounds.
            if (levelMode == LevelMode.Naked || levelMode == LevelMode.Extended)
            {
                if (levelMode == LevelMode.Extended)
                    levelRight = Indicator.GetChartRight() + 20;
                var x1 = StackedSlot == -1 ? bounds.Left : Indicator.GetXByBarIdx(((Profile2)ModelItem).BeginBarIdx);
                var x2 = StackedSlot == -1 ? levelRight : bounds.Right;
                e.Presentation.RenderTarget.DrawLine(new Vector2(x1, py), new Vector2(x2, py), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
            }
            else
                e.Presentation.RenderTarget.DrawLine(new Vector2(bounds.Left, py), new Vector2(bounds.Right, py), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);

            if (((IVolumeProfileIndicator)Indicator).LevelsValuesMode != LevelsValuesMode.None)
            {
                string str = "";
                // Price mode prints the raw price. Volume and Delta modes format the level's
                // volume or delta, but a VWAP level prints its price rounded to the tick size.
                switch (((IVolumeProfileIndicator)Indicator).LevelsValuesMode)
                {
                    case LevelsValuesMode.Price:
                        str = price.ToString();
                        break;
                    default:
                        if (levelType != LevelType.VWAP)
                        {
                            if (((IVolumeProfileIndicator)Indicator).LevelsValuesMode == LevelsValuesMode.Volume)
                                str = __getValueString(volume);
                            else if (((IVolumeProfileIndicator)Indicator).LevelsValuesMode == LevelsValuesMode.Delta)
                                str = __getValueString(delta);
                        }
                        else                        
                            str = Indicator.RoundToTickSize(price).ToString();
                        break;
                }                

                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, str, tf, 300, 50))
                {
                    // The 300 by 50 label box is centred vertically on the line (py - 25). On left
                    // profiles an inner label ends SPACE pixels inside the right edge. An outer
                    // label box starts at right + text width + 6 - 300; with right 500 and width
                    // 40 it spans 246 to 546. Right profiles start SPACE pixels inside the left
                    // edge.
                    RectangleF labelPosition = new RectangleF(ProfilePosition == ProfilePosition.Left ? ((VolumeProfileBaseRenderArgs)e).IsOuterLevelLabel ? bounds.Right + textLayout.Metrics.Width + ProfileViewItem.SPACE * 3 - 300 : bounds.Right - ProfileViewItem.SPACE - 300 : bounds.Left + ProfileViewItem.SPACE, py - 25, 300, 50);
                    // The label is drawn only if the text plus 4 times SPACE fits the profile
                    // width, unless it is an outer label.
                    if (textLayout.Metrics.Width + ProfileViewItem.SPACE * 4 <= Bounds.Width || ((VolumeProfileBaseRenderArgs)e).IsOuterLevelLabel)
                    {
                        using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
                        {
                            using (GeometrySink geometrySink = path.Open())
                            {
                            
                                // The pointer shape is a box as tall as the text plus 2 times
                                // MARGIN and as wide as the text plus 2 times SPACE, with a
                                // triangular tip extending 2 times SPACE further at the line's Y,
                                // on the side away from pointerX. It is outlined and filled in the
                                // level's stroke colour, and the text is drawn over it.
                                float pointerX = ProfilePosition == ProfilePosition.Left ? labelPosition.Right + ProfileViewItem.SPACE : labelPosition.Left - ProfileViewItem.SPACE;
                                float pointerY = py - textLayout.Metrics.Height / 2 - ProfileViewItem.MARGIN;
                                geometrySink.BeginFigure(new Vector2(pointerX, pointerY), FigureBegin.Filled);
                                geometrySink.AddLine(new Vector2(pointerX, pointerY));
                                float labelBottom = py + textLayout.Metrics.Height / 2 + ProfileViewItem.MARGIN;
                                geometrySink.AddLine(new Vector2(pointerX, labelBottom));
                                float labelRight = (ProfilePosition == ProfilePosition.Left ? pointerX - textLayout.Metrics.Width - ProfileViewItem.SPACE * 2 : pointerX + textLayout.Metrics.Width + ProfileViewItem.SPACE * 2);
                                geometrySink.AddLine(new Vector2(labelRight, labelBottom));
                                geometrySink.AddLine(new Vector2(ProfilePosition == ProfilePosition.Left ? labelRight - ProfileViewItem.SPACE * 2 : labelRight + ProfileViewItem.SPACE * 2, py));
                                geometrySink.AddLine(new Vector2(labelRight, pointerY));
                                geometrySink.EndFigure(FigureEnd.Closed);
                                geometrySink.Close();
                                e.Presentation.RenderTarget.DrawGeometry(path, stroke.BrushDX);
                                e.Presentation.RenderTarget.FillGeometry(path, stroke.BrushDX);
                            }
                        }
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(labelPosition.X, labelPosition.Y), textLayout, ((mzVolumeProfile)Indicator).ValuesBrushDx, SharpDX.Direct2D1.DrawTextOptions.NoSnap);
                    }
                }
            }            
        }

        /// <summary>
        /// Fills one ladder cell. With saturation on, a new brush is built whose alpha scales
        /// between MIN_ALPHA and the ladder alpha by the cell's value against the profile maximum
        /// (POCVolume in Volume mode, MaxAbsDelta otherwise, using the absolute value), and it is
        /// disposed after the fill. Without saturation, shared brushes are used and not disposed.
        /// </summary>
        protected override void RenderVolumeDeltaItem(RenderArgs e, double price, long value, RectangleF bounds)
        {            
            SharpDX.RectangleF rect = bounds.FromSystemDrawingRetcangleF();
            SharpDX.Direct2D1.Brush dx = null;
            var custombrush = false;
            System.Windows.Media.Brush mediaBrush = null;
            if (((mzVolumeProfile)Indicator).LaddersSaturation)
            {
                if (ProfileMode == ProfileMode.Volume)
                {
                    // Colour choice by price: at the POC it is the POC colour; above VAH or below
                    // VAL it is the plain ladder colour; anything else counts as inside the value
                    // area. ApproxCompare is used so small floating-point differences still match.
                    mediaBrush = price.ApproxCompare(((Profile2)ModelItem).POC) == 0 ? ((mzVolumeProfile)Indicator).POCStroke.Brush : (price.ApproxCompare(((Profile2)ModelItem).VAH) > 0 || price.ApproxCompare(((Profile2)ModelItem).VAL) < 0 ? ((mzVolumeProfile)Indicator).LadderBrush : ((mzVolumeProfile)Indicator).VALadderBrush);
                }
                else if (ProfileMode == ProfileMode.VolumeDelta)
                {
                    mediaBrush = value > 0 ? ((mzVolumeProfile)Indicator).PositiveDeltaBrush : ((mzVolumeProfile)Indicator).NegativeDeltaBrush;//buy & sell
                }
                dx = Helper.BrushDxByValue(e.Presentation.RenderTarget, mediaBrush, ProfileViewItemBase.MIN_ALPHA, GetLaddersAlpha(), ProfileMode == ProfileMode.Volume ? ((Profile2)ModelItem).POCVolume : ((Profile2)ModelItem).MaxAbsDelta, ProfileMode == ProfileMode.Volume ? value : Math.Abs(value));
                custombrush = true;
            }
            else
            {
                // In other profile modes dx stays null and nothing is filled.
                if (ProfileMode == ProfileMode.Volume)
                    dx = price.ApproxCompare(((Profile2)ModelItem).POC) == 0 ? ((mzVolumeProfile)Indicator).POCStroke.BrushDX : (price.ApproxCompare(((Profile2)ModelItem).VAH) > 0 || price.ApproxCompare(((Profile2)ModelItem).VAL) < 0 ? ((mzVolumeProfile)Indicator).LadderBrushDx : ((mzVolumeProfile)Indicator).VALadderBrushDx);
                else if (ProfileMode == ProfileMode.VolumeDelta)
                    dx = value > 0 ? ((mzVolumeProfile)Indicator).PositiveDeltaBrushDx : ((mzVolumeProfile)Indicator).NegativeDeltaBrushDx;
            }
            if (dx != null)
            {
                e.Presentation.RenderTarget.FillRectangle(rect, dx);
                // Only a brush built in this call is disposed; the shared indicator brushes must
                // survive.
                if (custombrush) 
                    dx.Dispose();
            }
        }

        /// <summary>
        /// Scales MAX_ALPHA by LaddersOpacity percent and never goes below MIN_ALPHA. If MAX_ALPHA
        /// were 255, an opacity of 40 would give 255 * 40 / 100 = 102.
        /// </summary>
        private byte GetLaddersAlpha()
        {
            return (byte)Math.Max(ProfileViewItemBase.MIN_ALPHA, ((int)ProfileViewItemBase.MAX_ALPHA * ((mzVolumeProfile)Indicator).LaddersOpacity / 100));
        }

        /// <summary>
        /// Same scaling with DeltaOpacity; only the saturated delta overlay uses it.
        /// </summary>
        private byte GetDeltaAlpha()
        {
            return (byte)Math.Max(ProfileViewItemBase.MIN_ALPHA, ((int)ProfileViewItemBase.MAX_ALPHA * ((mzVolumeProfile)Indicator).DeltaOpacity / 100));
        }

        /// <summary>
        /// Draws one TPO row: one cell per period listed for the price, each a period letter or,
        /// for the period's opening price when enabled, a circle. bounds is a single cell. Since
        /// bounds.Right - bounds.Width equals bounds.Left, both sides start at the cell's left
        /// edge; each later cell steps one width right for left-positioned TPOs and left otherwise.
        /// Nothing draws without a letter text format.
        /// </summary>
        protected override void RenderTPORow(RenderArgs e, double price, RectangleF bounds)
        {
            if (((VolumeProfileRenderArgs)e).tfTPOLetter != null)
            {
                float x = TPOPosition == ProfilePosition.Left ? bounds.Left : (bounds.Right - bounds.Width);

                foreach (var period in ((Profile2)ModelItem).TPOLadder[price])
                {
                    if (((IVolumeProfileIndicator)Indicator).TPOShowPeriodOpen && period.IsOpen(price))
                    {
                        // The radius is half the smaller cell side minus 0.5 so the circle stays
                        // inside the cell; a 10 by 8 cell gives 3.5.
                        var ellipseRadius = Math.Min(bounds.Width / 2, bounds.Height / 2) - 0.5f;
                        Ellipse ellipse = new Ellipse(new Vector2(x + bounds.Width / 2, bounds.Top + bounds.Height / 2), ellipseRadius, ellipseRadius);
                        var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                        e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                        e.Presentation.RenderTarget.DrawEllipse(ellipse, ((mzVolumeProfile)Indicator).TPOOpenPeriodBrushDx);
                        e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
                    }
                    else
                    {
                        using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, period.Letter.ToString(), ((VolumeProfileRenderArgs)e).tfTPOLetter, bounds.Width, bounds.Height))
                        {
                            // With colour rotation each period uses its own index's brush;
                            // otherwise every period uses brush 0. A null brush skips the letter.
                            var brush = ((IVolumeProfileIndicator)Indicator).TPORotateColors ? ((VolumeProfileRenderArgs)e).TPOPeriodIndexToBrush(period.Index) : ((VolumeProfileRenderArgs)e).TPOPeriodIndexToBrush(0);
                            if(brush != null)
                                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(x, bounds.Y), textLayout, brush);
                        }
                    }
                    x += (TPOPosition == ProfilePosition.Left ? bounds.Width : -bounds.Width);
                }
            }
        }

        /// <summary>
        /// Draws a single period's letters down its blocks, all in one column. Each block spans
        /// from its price to TicksPerLevel - 1 ticks higher, clamped to the profile high. With tick
        /// 0.25 and TicksPerLevel 4, block 100 reaches 100.75. When open marking is on, the first
        /// block gets a circle instead of a letter.
        /// </summary>
        protected override void RenderTPOSplit(RenderArgs e, TPOPeriod split, RectangleF bounds)
        {
            if (((VolumeProfileRenderArgs)e).tfTPOLetter != null)
            {
                float x = this.TPOPosition == ProfilePosition.Left ? bounds.Left : (bounds.Right - bounds.Width);
                var first = true;
                foreach (var block in split.Blocks)
                {
                    var currentPrice = block.Key;
                    var upperPrice = Math.Min(((Profile2)ModelItem).High, Indicator.RoundToTickSize(currentPrice + Indicator.__TickSize * (((IVolumeProfileIndicator)Indicator).TicksPerLevel - 1)));
                    float top, bottom;
                    Indicator.GetYsAroundPrices(upperPrice, currentPrice, out top, out bottom);

                    if (((IVolumeProfileIndicator)Indicator).TPOShowPeriodOpen && first)
                    {
                        var ellipseRadius = Math.Min(bounds.Width / 2, (bottom - top) / 2) - 0.5f;
                        Ellipse ellipse = new Ellipse(new Vector2(x + bounds.Width / 2, (top + (bottom - top) / 2)), ellipseRadius, ellipseRadius);

                        var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                        e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                        e.Presentation.RenderTarget.DrawEllipse(ellipse, ((mzVolumeProfile)Indicator).TPOOpenPeriodBrushDx);
                        e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
                        first = false;
                    }
                    else
                    {
                        using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, split.Letter.ToString(), ((VolumeProfileRenderArgs)e).tfTPOLetter, bounds.Width, bottom - top))
                        {
                            var brush = ((IVolumeProfileIndicator)Indicator).TPORotateColors ? ((VolumeProfileRenderArgs)e).TPOPeriodIndexToBrush(split.Index) : ((VolumeProfileRenderArgs)e).TPOPeriodIndexToBrush(0);
                            if (brush != null)
                                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(bounds.Left, top), textLayout, brush);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the TPO value area band from the top of the TPO_VAH cluster down to TPO_VAL, then
        /// the TPO_POC cluster band, both across the full profile width. The POC band is drawn
        /// second, so it lies on top of the value area.
        /// </summary>
        protected override void RenderTPO_VA_POC(VolumeProfileBaseRenderArgs e, RectangleF bounds, float tpoCellWidth)
        {
            double clusterHigh;
            float firstLineY;
            float lastLineY;
            double poc = 0;
            if (((IVolumeProfileIndicator)Indicator).TPOShowVAHVAL)
            { //VA                                                            
                clusterHigh = ((Profile2)ModelItem).GetClusterHigh(((Profile2)ModelItem).TPO_VAH);
                Indicator.GetYsAroundPrices(clusterHigh, ((Profile2)ModelItem).TPO_VAL, out firstLineY, out lastLineY);
                e.Presentation.RenderTarget.FillRectangle(new SharpDX.RectangleF(Bounds.Left, firstLineY, Bounds.Width, lastLineY - firstLineY), ((mzVolumeProfile)Indicator).TPOVABrushDx);
            }
            if (((IVolumeProfileIndicator)Indicator).TPOShowPOC)
            {
                //POC
                poc = ((Profile2)ModelItem).TPO_POC;
                clusterHigh = ((Profile2)ModelItem).GetClusterHigh(poc);
                Indicator.GetYsAroundPrices(clusterHigh, poc, out firstLineY, out lastLineY);
                e.Presentation.RenderTarget.FillRectangle(new SharpDX.RectangleF(Bounds.Left, firstLineY, Bounds.Width, lastLineY - firstLineY), ((mzVolumeProfile)Indicator).TPOPOCBrushDx);
            }
        }

        /// <summary>
        /// Fills a thin bar just left of the profile, from the top of the IB high cluster to the
        /// bottom of the IB low cluster.
        /// </summary>
        protected override void RenderTPO_IB(RenderArgs e)
        {
            float firstLineY;
            float lastLineY;
            Indicator.GetYsAroundPrices(((Profile2)ModelItem).GetClusterHigh(((Profile2)ModelItem).IBHigh), ((Profile2)ModelItem).GetClusterLow(((Profile2)ModelItem).IBLow), out firstLineY, out lastLineY);
            var bounds = Bounds;
            var left = bounds.Left - IB_BAR_MARGIN - IB_BAR_WIDTH;

           e.Presentation.RenderTarget.FillRectangle(new SharpDX.RectangleF(left, firstLineY, IB_BAR_WIDTH, lastLineY - firstLineY), ((mzVolumeProfile)Indicator).TPOIBBrushDx);
        }

        /// <summary>
        /// Fits the ladder value font to the ladder row height using the sample text "69", only
        /// when values are rendered. The old format is disposed when a new one was produced. The
        /// field is always replaced, and a null result makes RenderItemValue skip drawing values.
        /// </summary>
        protected override void AutoscaleTextFormatsVP(RenderArgs e, RectangleF profileLaddersBounds)
        {
            if (((VolumeProfileBaseRenderArgs)e).RenderValues)
            {
                TextFormat autoscaleTF;
                Helper.AutoscaleTextFormat("69", AutoscaleTextFormatType.Vertical, 0, profileLaddersBounds.Height, ((ChartProfilesView)View).tfLadderValue, FONT_SIZE_LADDER_VALUE, MAX_FONT_SIZE_DEFAULT, MAX_FONT_SIZE_SQUARE, out autoscaleTF);
                if (autoscaleTF != null)                
                    ((VolumeProfileRenderArgs)e).tfLadderValue?.Dispose();
                ((VolumeProfileRenderArgs)e).tfLadderValue = autoscaleTF;
            }
        }

        /// <summary>
        /// Fits the TPO letter "W" to the cell height first. If that is more than 10% wider than
        /// the allowed cell width, the fit is redone on width: with a maximum of 10, a width of
        /// 11.5 exceeds 11 and triggers it. The measured width is written back through the ref
        /// parameter, so the caller lays cells out with it.
        /// </summary>
        protected override void AutoscaleTextFormatsTPO(RenderArgs e, ref float tpoCellMaxWidth, float tpoCellHeight)
        {
            TextFormat autoscaleTF;
            var newBounds = Helper.AutoscaleTextFormat("W", AutoscaleTextFormatType.Vertical, 0, tpoCellHeight, ((ChartProfilesView)View).tfTPOLetter, FONT_SIZE_TPO, MAX_FONT_SIZE_DEFAULT, MAX_FONT_SIZE_SQUARE, out autoscaleTF);
            if (autoscaleTF != null && newBounds.Width > tpoCellMaxWidth * 1.1f)
                newBounds = Helper.AutoscaleTextFormat("W", AutoscaleTextFormatType.Horizontal, tpoCellMaxWidth, 0, ((ChartProfilesView)View).tfTPOLetter, FONT_SIZE_TPO, MAX_FONT_SIZE_DEFAULT, MAX_FONT_SIZE_SQUARE, out autoscaleTF);

            if (autoscaleTF != null)
                ((VolumeProfileRenderArgs)e).tfTPOLetter?.Dispose();
            ((VolumeProfileRenderArgs)e).tfTPOLetter = autoscaleTF;
            tpoCellMaxWidth = newBounds.Width;
        }

        /// <summary>
        /// Minimum TPO cell width is the measured width of "W" in the current letter format, or 0
        /// when there is no format.
        /// </summary>
        protected override float GetTPOCellMinWidth(RenderArgs e)
        {
            return ((VolumeProfileRenderArgs)e).tfTPOLetter != null ? Helper.MeasureTextFormat("W", ((VolumeProfileRenderArgs)e).tfTPOLetter, ProfileViewItem.FONT_SIZE_LADDER_VALUE).Width : 0;

        }

        /// <summary>
        /// Draws a ladder value inside its cell, left or right aligned as asked, only when a value
        /// font exists and the text is no wider than the whole profile.
        /// </summary>
        protected override void RenderItemValue(VolumeProfileBaseRenderArgs e, string value, RectangleF bounds, ProfilePosition valuePosition)
        {
            if (((VolumeProfileRenderArgs)e).tfLadderValue != null)
            {
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, value, ((VolumeProfileRenderArgs)e).tfLadderValue, 200, bounds.Height))
                {
                    if (Bounds.Width >= textLayout.Metrics.Width)
                    {
                        float x = valuePosition == ProfilePosition.Left ? bounds.Left : bounds.Right - textLayout.Metrics.Width;
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(x, bounds.Y), textLayout, ((mzVolumeProfile)Indicator).ValuesBrushDx, SharpDX.Direct2D1.DrawTextOptions.NoSnap);
                    }
                }
            }
        }

        protected override void RenderBuySellItem(RenderArgs e, TradeSide side, long value, RectangleF bounds)
        {
            // The colour follows the side (Ask is buy, anything else sell), and saturation is
            // scaled against that side's POC volume: Bid uses SellPOCVolume, anything else
            // BuyPOCVolume.
            using (SharpDX.Direct2D1.Brush dx = Helper.BrushDxByValue(e.Presentation.RenderTarget, side == TradeSide.Ask ? ((mzVolumeProfile)Indicator).BuyLadderBrush : ((mzVolumeProfile)Indicator).SellLadderBrush, ProfileViewItemBase.MIN_ALPHA, GetLaddersAlpha(), side == TradeSide.Bid ? ((Profile2)ModelItem).SellPOCVolume : ((Profile2)ModelItem).BuyPOCVolume, value))
            {                
                e.Presentation.RenderTarget.FillRectangle(bounds.FromSystemDrawingRetcangleF(), dx);
            }
        }

        /// <summary>
        /// Fills a delta cell. Negative deltas use the negative colour; zero and positive use the
        /// positive colour. Saturated brushes scale against the view-wide MaxLadderAbsDelta, not
        /// this profile's maximum. An overlay uses the delta alpha, while a standalone cell uses
        /// the ladder alpha. needDispose marks brushes built here.
        /// </summary>
        protected override void RenderDeltaItem(RenderArgs e, long delta, RectangleF bounds, bool overlay)
        {
            bool needDispose = false;
            Brush brush;
            if (overlay)
            {
                if(((mzVolumeProfile)Indicator).DeltaSaturation)
                {
                    brush = Helper.BrushDxByValue(e.Presentation.RenderTarget, delta < 0 ? ((mzVolumeProfile)Indicator).NegativeDeltaBrush : ((mzVolumeProfile)Indicator).PositiveDeltaBrush, ProfileViewItemBase.MIN_ALPHA, GetDeltaAlpha(), ((ProfilesViewBase)View).MaxLadderAbsDelta, Math.Abs(delta));
                    needDispose = true;
                }
                else
                    brush = delta < 0 ? ((mzVolumeProfile)Indicator).NegativeDeltaBrushDx : ((mzVolumeProfile)Indicator).PositiveDeltaBrushDx;
            }
            else
            {
                brush = Helper.BrushDxByValue(e.Presentation.RenderTarget, delta < 0 ? ((mzVolumeProfile)Indicator).NegativeDeltaBrush : ((mzVolumeProfile)Indicator).PositiveDeltaBrush, ProfileViewItemBase.MIN_ALPHA, GetLaddersAlpha(), ((ProfilesViewBase)View).MaxLadderAbsDelta, Math.Abs(delta));
                needDispose = true;
            }
            e.Presentation.RenderTarget.FillRectangle(bounds.FromSystemDrawingRetcangleF(), brush);            
            if (needDispose)
                brush.Dispose();
        }

        /// <summary>
        /// Draws the cell's top and bottom edges in the chart background colour, which visually
        /// separates the cell from its neighbours.
        /// </summary>
        protected override void RenderItemBounds(RenderArgs e, RectangleF bounds)
        {
            using (Brush brush = NinjaTrader.Gui.DxExtensions.ToDxBrush(e.Presentation.ChartControl.Properties.ChartBackground, e.Presentation.RenderTarget))
            {
                e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(bounds.Left, bounds.Top), new SharpDX.Vector2(bounds.Right, bounds.Top), brush);
                e.Presentation.RenderTarget.DrawLine(new SharpDX.Vector2(bounds.Left, bounds.Bottom), new SharpDX.Vector2(bounds.Right, bounds.Bottom), brush);
            }
        }

        /// <summary>
        /// Draws the developing POC, VAH or VAL as a step line over the visible bars of the
        /// profile. A change of value is drawn at the boundary between bars: with bar space 10, a
        /// previous point at X 100 and the next at X 110 both break at X 105, giving a vertical
        /// step. When the level mode is DevelopingNaked, a horizontal line then continues from the
        /// profile's right edge.
        /// </summary>
        protected override void RenderDevelopingSeries(RenderArgs e, ProfileLevelType levelType, RectangleF bounds, int endBarIdx)
        {
            SortedDictionary<int, double> values = null;
            Stroke stroke = null;
            bool needDevelopingNakedLine = false;
            switch (levelType)
            {
                case ProfileLevelType.POC:
                    values = ((Profile2)ModelItem).POCs;
                    stroke = ((mzVolumeProfile)Indicator).POCStroke;
                    needDevelopingNakedLine = POCMode == LevelMode.DevelopingNaked;
                    break;
                case ProfileLevelType.VAH:
                    values = ((Profile2)ModelItem).VAHs;
                    stroke = ((mzVolumeProfile)Indicator).VAHVALStroke;
                    needDevelopingNakedLine = VAHMode == LevelMode.DevelopingNaked;
                    break;
                case ProfileLevelType.VAL:
                    values = ((Profile2)ModelItem).VALs;
                    stroke = ((mzVolumeProfile)Indicator).VAHVALStroke;
                    needDevelopingNakedLine = VALMode == LevelMode.DevelopingNaked;
                    break;
            }
            // Unknown level types, empty series or a missing Direct2D factory draw nothing.
            if (values == null || values.Count == 0 || Globals.D2DFactory == null)
                return;
            // The latest value's Y is the default for the naked line when no point of the series
            // is visible.
            var lastIdx = values.Max(x => x.Key);
            var lastPrice = values[lastIdx];
            float firstLineY = Indicator.GetYByPrice(lastPrice); 
            bool first = true;
            using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink geometrySink = path.Open())
                {
                    float barSpace = Indicator.GetBarSpace();
                    float X = 0;
                    float prevX = 0;
                    float prevLineY = 0;
                    // Only bars inside both the profile's bar range and the rendered range
                    // e.FromIndex to e.ToIndex are drawn.
                    for (int i = Math.Max(((Profile2)ModelItem).BeginBarIdx, e.FromIndex), to = Math.Min(((Profile2)ModelItem).EndBarIdx, e.ToIndex); i <= to; i++)
                    {
                        if (values.ContainsKey(i))
                        {
                            X = Indicator.GetXByBarIdx(i);
                            firstLineY = Indicator.GetYByPrice(values[i]);
                            if (first)
                            {
                                geometrySink.BeginFigure(new Vector2(X, firstLineY), FigureBegin.Hollow);
                                geometrySink.AddLine(new Vector2(X, firstLineY));
                                first = false;
                            }
                            else
                            {
                                if (firstLineY != prevLineY)
                                {
                                    geometrySink.AddLine(new Vector2(prevX + barSpace / 2, prevLineY));
                                    geometrySink.AddLine(new Vector2(X - barSpace / 2, firstLineY));
                                }
                            }
                            prevX = X;
                            prevLineY = firstLineY;
                        }
                    }
                    if (!first)//not empty
                    {
                        // The line runs half a bar past the last visible point, so the final value
                        // covers its own bar.
                        geometrySink.AddLine(new Vector2(X + barSpace / 2, firstLineY));                       
                        geometrySink.EndFigure(FigureEnd.Open);
                        geometrySink.Close();
                        var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                        e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                        e.Presentation.RenderTarget.DrawGeometry(path, stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
                        e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
                    }
                    if (needDevelopingNakedLine)
                    {
                        var dxBounds = bounds.FromSystemDrawingRetcangleF();
                        // endBarIdx of -1 sends the naked line to the chart's right edge;
                        // otherwise it stops at that bar or at the chart edge, whichever is
                        // further left.
                        var developingNakedLevelXEnd = endBarIdx > -1 ? Math.Min(Indicator.GetXByBarIdx(endBarIdx), Indicator.GetChartRight()) : Indicator.GetChartRight();
                        e.Presentation.RenderTarget.DrawLine(new Vector2(dxBounds.Right, firstLineY), new Vector2(developingNakedLevelXEnd, firstLineY), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
                    }
                }
            }
        }

        /// <summary>
        /// Polyline through the VWAP of each visible bar, extended one bar space past the last
        /// point. first means the figure has been begun. final turns false only when the last
        /// visible bar has a VWAP and at least one point precedes it, and only then is the path
        /// closed and drawn.
        /// </summary>
        protected override void RenderDynamicVWAP(RenderArgs e)
        {
            if (Globals.D2DFactory == null)
                return;
            using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink geometrySink = path.Open())
                {
                    var first = false;
                    var final = true;

                    float X = 0;
                    float firstLineY = 0;

                    for (int i = Math.Max(((Profile2)ModelItem).BeginBarIdx, e.FromIndex), to = Math.Min(((Profile2)ModelItem).EndBarIdx, e.ToIndex); i <= to; i++)
                    {
                        if (((Profile2)ModelItem).VWAPs.ContainsKey(i))
                        {
                            X = Indicator.GetXByBarIdx(i);
                            firstLineY = Indicator.GetYByPrice(((Profile2)ModelItem).VWAPs[i]);
                            if (first == false)
                            {
                                geometrySink.BeginFigure(new Vector2(X, firstLineY), FigureBegin.Hollow);
                                geometrySink.AddLine(new Vector2(X, firstLineY));
                                first = true;
                            }
                            else
                            {
                                geometrySink.AddLine(new Vector2(X, firstLineY));
                                //need last line up to the end
                                if (i == to)
                                {
                                    geometrySink.AddLine(new Vector2(X + Indicator.GetBarSpace(), firstLineY));
                                    geometrySink.EndFigure(FigureEnd.Open);
                                    final = false;
                                }
                            }
                        }
                    }
                    if (!final)//not empty
                    {
                        geometrySink.Close();
                        var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                        e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                        e.Presentation.RenderTarget.DrawGeometry(path, ((mzVolumeProfile)Indicator).VWAPStroke.BrushDX, ((mzVolumeProfile)Indicator).VWAPStroke.Width, ((mzVolumeProfile)Indicator).VWAPStroke.StrokeStyle);
                        e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
                    }
                }
            }
        }

        /// <summary>
        /// Same polyline scheme as the VWAP, offset from each bar's VWAP by that bar's deviation
        /// times sigma. Each bar listed in Deviations must also have a VWAP entry. Deviation1 picks
        /// its stroke; any other type uses the Deviation2 stroke.
        /// </summary>
        protected override void RenderDeviation(RenderArgs e, int sigma, DeviationType deviationType)
        {
            if (Globals.D2DFactory == null)
                return;

            using (PathGeometry path = new PathGeometry(Globals.D2DFactory))
            {
                using (GeometrySink geometrySink = path.Open())
                {
                    var first = false;
                    var final = true;

                    float X = 0;
                    float firstLineY = 0;

                    for (int i = Math.Max(((Profile2)ModelItem).BeginBarIdx, e.FromIndex), to = Math.Min(((Profile2)ModelItem).EndBarIdx, e.ToIndex); i <= to; i++)
                    {
                        if (((Profile2)ModelItem).Deviations.ContainsKey(i))
                        {
                            X = Indicator.GetXByBarIdx(i);
                            firstLineY = Indicator.GetYByPrice(((Profile2)ModelItem).VWAPs[i] + ((Profile2)ModelItem).Deviations[i] * sigma);
                            if (first == false)
                            {
                                geometrySink.BeginFigure(new Vector2(X, firstLineY), FigureBegin.Hollow);
                                geometrySink.AddLine(new Vector2(X, firstLineY));
                                first = true;
                            }
                            else
                            {
                                geometrySink.AddLine(new Vector2(X, firstLineY));
                                if (i == to)
                                {
                                    geometrySink.AddLine(new Vector2(X + Indicator.GetBarSpace(), firstLineY));
                                    geometrySink.EndFigure(FigureEnd.Open);
                                    final = false;
                                }
                            }
                        }
                    }
                    if (!final)//not empty
                    {
                        geometrySink.Close();
                        var antialiasMode = e.Presentation.RenderTarget.AntialiasMode;
                        e.Presentation.RenderTarget.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.Aliased;
                        Stroke stroke = deviationType == DeviationType.Deviation1 ? ((mzVolumeProfile)Indicator).Deviation1Stroke : ((mzVolumeProfile)Indicator).Deviation2Stroke;
                        e.Presentation.RenderTarget.DrawGeometry(path, stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
                        e.Presentation.RenderTarget.AntialiasMode = antialiasMode;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the delete and both resize buttons with the border colour and crosses the delete
        /// button with two diagonals in the chart background colour. The button rectangles come
        /// from the base class.
        /// </summary>
        protected override void RenderControlButtons(RenderArgs e)
        {
            SharpDX.Direct2D1.RenderTarget RenderTarget = e.Presentation.RenderTarget;

            Brush profileBrush = ((mzVolumeProfile)Indicator).ProfileBorderStroke.BrushDX;
            var deleteButtonBounds = DeleteButtonBounds.FromSystemDrawingRetcangleF();
            RenderTarget.FillRectangle(deleteButtonBounds, profileBrush);
            using (Brush dx = e.Presentation.ChartControl.Properties.ChartBackground.ToDxBrush(e.Presentation.RenderTarget))
            {
                RenderTarget.DrawLine(new Vector2(deleteButtonBounds.Left, deleteButtonBounds.Top), new Vector2(deleteButtonBounds.Right, deleteButtonBounds.Bottom), dx);
                RenderTarget.DrawLine(new Vector2(deleteButtonBounds.Right, deleteButtonBounds.Top), new Vector2(deleteButtonBounds.Left, deleteButtonBounds.Bottom), dx);                
            }
            RenderTarget.FillRectangle(ResizeButtonLeftBounds.FromSystemDrawingRetcangleF(), profileBrush);
            RenderTarget.FillRectangle(ResizeButtonRightBounds.FromSystemDrawingRetcangleF(), profileBrush);
        }

        /// <summary>
        /// Places one captioned button in a row above the profile and draws its caption and frame.
        /// An empty prevBounds (height 0) marks the first button, anchored BUTTON_SIZE in from the
        /// profile edge. Later buttons sit 5 pixels beyond the previous one, so calls must be
        /// chained through the ref bounds. For a right-positioned profile with prev.Left 400 and a
        /// 20-pixel caption, left is 400 - 5 - 6 - 20 = 369 and the 26-pixel button ends at 395.
        /// </summary>
        protected override void DrawControlButton(RenderArgs e, string caption, ref RectangleF bounds, System.Drawing.RectangleF prevBounds)
        {
            using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, caption, ((VolumeProfileRenderArgs)e).tfControlButton, 100, CONTROL_BUTTON_HEIGHT))
            {
                var left = prevBounds.Height == 0 ? (ProfilePosition != ProfilePosition.Left ? Bounds.Right - ProfileViewItemBase.BUTTON_SIZE - textLayout.Metrics.Width : Bounds.Left + ProfileViewItemBase.BUTTON_SIZE) : (ProfilePosition == ProfilePosition.Left ? prevBounds.Right + 5 : prevBounds.Left - 5 - CONTROL_BUTTON_PADDING * 2 - textLayout.Metrics.Width);
                // The row sits CONTROL_BUTTON_HEIGHT plus half a BUTTON_SIZE above the profile
                // top.
                bounds = new RectangleF(left, Bounds.Top - CONTROL_BUTTON_HEIGHT - ProfileViewItemBase.BUTTON_SIZE / 2, textLayout.Metrics.Width + CONTROL_BUTTON_PADDING * 2, CONTROL_BUTTON_HEIGHT);
                e.Presentation.RenderTarget.DrawTextLayout(new Vector2(bounds.X + CONTROL_BUTTON_PADDING, bounds.Y), textLayout, ((mzVolumeProfile)Indicator).ProfileBorderStroke.BrushDX, SharpDX.Direct2D1.DrawTextOptions.NoSnap);
                e.Presentation.RenderTarget.DrawRectangle(bounds.FromSystemDrawingRetcangleF(), ((mzVolumeProfile)Indicator).ProfileBorderStroke.BrushDX);
            }
        }

        /// <summary>
        /// Statistics lines are compared against the full profile width.
        /// </summary>
        private bool FitsWidth(float width)
        {
            return width <= Bounds.Width;
        }


        /// <summary>
        /// Stacks statistics lines below the profile, starting half a bar width plus 10 pixels
        /// under its bottom edge. The order is total volume, bid-by-ask or delta, high/low/range,
        /// POC/VAH/VAL/VWAP, then begin and end. Each drawn line moves the next one down by its
        /// height plus 2. A line wider than the profile is skipped and takes no space.
        /// </summary>
        protected override void RenderStatistics(RenderArgs e)
        {
            SharpDX.RectangleF dxbounds = (SharpDX.RectangleF)GetBoundsDx();
            string text;
            // Right-positioned text is laid out in a 500-pixel box ending at the profile's right
            // edge; its placement inside that box depends on tfTotalRight.
            var left = ProfilePosition == ProfilePosition.Left ? dxbounds.Left + SPACE * 2 : dxbounds.Right - 500;
            var top = dxbounds.Bottom + Indicator.GetBarWidth() / 2 + 10;
                
            TextFormat textFormat = ProfilePosition == ProfilePosition.Left ? ((VolumeProfileRenderArgs)e).tfTotalLeft : ((VolumeProfileRenderArgs)e).tfTotalRight;
            if (((IVolumeProfileIndicator)Indicator).ShowTotalVolume)
            {
                string labelStr = string.Format("Ʃ {1}", ((Profile2)ModelItem).Id, __getValueString(((Profile2)ModelItem).Volume));
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, labelStr, textFormat, 500, 50))
                {
                    if (FitsWidth(textLayout.Metrics.Width))
                    {
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, top), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX);
                        top += textLayout.Metrics.Height + 2;
                    }
                }
            }

            if (((IVolumeProfileIndicator)Indicator).TotalDeltaMode == TotalDeltaMode.BidAsk)
            {                
                // Printed as bid volume, then ask volume.
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, string.Format("{0} x {1}", __getValueString(((Profile2)ModelItem).GetVolume(TradeSide.Bid)), __getValueString(((Profile2)ModelItem).GetVolume(TradeSide.Ask))), textFormat, 500, 50))
                {
                    if (FitsWidth(textLayout.Metrics.Width))
                    {
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, top), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX);
                        top += textLayout.Metrics.Height + 2;
                    }
                }
            }
            else if (((IVolumeProfileIndicator)Indicator).TotalDeltaMode == TotalDeltaMode.Delta)
            {
                // Delta is ask minus bid and picks the positive or negative colour by sign; zero
                // uses the axis colour.
                var delta = ((Profile2)ModelItem).GetVolume(TradeSide.Ask) - ((Profile2)ModelItem).GetVolume(TradeSide.Bid);
                Brush deltaTextColor;
                if (delta > 0)
                {
                    deltaTextColor = ((mzVolumeProfile)Indicator).PositiveDeltaBrushDx;
                }
                else if (delta < 0)
                {
                    deltaTextColor = ((mzVolumeProfile)Indicator).NegativeDeltaBrushDx;
                }
                else//no difference
                {
                    deltaTextColor = e.Presentation.ChartControl.Properties.AxisPen.BrushDX;
                }                
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, __getValueString(delta), textFormat, 500, 50))
                {
                    if (FitsWidth(textLayout.Metrics.Width))
                    {
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, top), textLayout, deltaTextColor);
                        top += textLayout.Metrics.Height + 2;
                    }
                }
            }
            // text starts null; in C#, += onto null yields only the appended string, so each part
            // may appear alone.
            text = null;
            if (((IVolumeProfileIndicator)Indicator).StatisticShowHighLow)
            {
                text = string.Format("High:{0} Low:{1} ", ((Profile2)ModelItem).High, ((Profile2)ModelItem).Low);
            }
            if (((IVolumeProfileIndicator)Indicator).StatisticShowRange)
            {
                text += string.Format("Range:{0}", ((Profile2)ModelItem).RangeTicksSafe);
            }
            if (!string.IsNullOrEmpty(text))
            {
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, text, textFormat, 500, 50))
                {
                    if (FitsWidth(textLayout.Metrics.Width))
                    {
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, top), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX);
                        top += textLayout.Metrics.Height + 2;
                    }
                }
            }
            text = null;
            if (((IVolumeProfileIndicator)Indicator).StatisticShowPOC)
            {
                text = string.Format("POC:{0} ", ((Profile2)ModelItem).POC);
            }
            if (((IVolumeProfileIndicator)Indicator).StatisticShowVAHVAL)
            {
                text += string.Format("VAH:{0} VAL:{1} ", ((Profile2)ModelItem).VAH, ((Profile2)ModelItem).VAL);
            }
            if (((IVolumeProfileIndicator)Indicator).StatisticShowVWAP)
            {
                // Formatted with the invariant culture and at most two decimals, so 4123.456
                // prints as 4123.46 and a zero VWAP prints nothing after "VWAP:".
                text += string.Format(CultureInfo.InvariantCulture, "VWAP:{0:#.##}", new object[]
				{
					((Profile2)ModelItem).VWAP
				});
            }
            if (!string.IsNullOrEmpty(text))
            {
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, text, textFormat, 500, 50))
                {
                    if (FitsWidth(textLayout.Metrics.Width))
                    {
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, top), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX);
                        top += textLayout.Metrics.Height + 2;
                    }
                }
            }
            if (((IVolumeProfileIndicator)Indicator).StatisticShowBeginEnd)
            {                
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, string.Format("Begin:{0}", ((Profile2)ModelItem).Begin), textFormat, 500, 50))
                {
                    if (FitsWidth(textLayout.Metrics.Width))
                    {

                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, top), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX);
                        top += textLayout.Metrics.Height + 2;
                    }
                }
                // The End line is the last one, so it does not move top.
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, string.Format("End:{0}", ((Profile2)ModelItem).End), textFormat, 500, 50))
                {
                    if (FitsWidth(textLayout.Metrics.Width))
                    {
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, top), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX);
                    }
                }
            }
        }

        /// <summary>
        /// For a stacked profile, shows the slot's creation scheme and value as "scheme[value]",
        /// placed 6 times SPACE above the ladder top. It is skipped when the scheme is None or the
        /// text is wider than the ladders. It indexes the per-slot arrays with StackedSlot, so it
        /// needs a non-negative slot.
        /// </summary>
        protected override void RenderStackedLegend(RenderArgs e,System.Drawing.RectangleF profileLaddersBounds)
        {
            ProfileCreation scheme = ((IVolumeProfileIndicator)Indicator).StackedProfileCreation[StackedSlot];
            if (scheme != ProfileCreation.None)
            {
                using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, string.Format(@"{0}[{1}]", scheme, ((IVolumeProfileIndicator)Indicator).StackedCreationValue[StackedSlot]), ((VolumeProfileRenderArgs)e).tfTotalLeft, 200, 50))
                {
                    if (textLayout.Metrics.Width <= profileLaddersBounds.Width)
                    {
                        var top = profileLaddersBounds.Top - textLayout.Metrics.Height - ProfileViewItem.SPACE * 6;
                        e.Presentation.RenderTarget.DrawTextLayout(new Vector2(profileLaddersBounds.Left + ProfileViewItem.SPACE * 2, top), textLayout, e.Presentation.ChartControl.Properties.AxisPen.BrushDX);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the abbreviation on the side facing away from the profile edge: with value 12.5,
        /// delimiter " " and abbreviation "K", a left profile gets "12.5 K" and a right profile
        /// gets "K 12.5".
        /// </summary>
        protected override string GetLabelString(double value, string abbr, string delim)
        {
            if (ProfilePosition == ProfilePosition.Left)
                return string.Format("{0}{1}{2}", value, delim, abbr);
            else
                return string.Format("{0}{1}{2}", abbr, delim, value);
        }

        #endregion
    }
}
#pragma warning restore 1591
