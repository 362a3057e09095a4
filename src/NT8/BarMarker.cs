using System;
using System.Windows;
using NT = NinjaTrader.Gui.Chart;
using SharpDX;
using SharpDX.Direct2D1;
using System.Windows.Media;

namespace TelreVan.NT8
{
    public class BarMarker : BarMarkerBase
    {
        static int PaddingX = 1;
        static int PaddingY = 0;
        public BarMarker(IIndicator Indicator, IVisual Owner) : base(Indicator, Owner)
        {
            BarIdx = ((CandleBase)Owner).BarIdx;
            Bounds = new RectangleF();
        }

        public override object GetBoundsDx()
        {
            return Bounds;
        }

        public override void CalcBounds(RenderArgs e)
        {
            float yOpenTop, yOpenBottom;
            // Takes the Y just above and just below each price, so the marker body covers the
            // whole tick row of both open and close.
            Indicator.GetYsAroundPrice(Open, out yOpenTop, out yOpenBottom);
            float yCloseTop, yCloseBottom;
            Indicator.GetYsAroundPrice(Close, out yCloseTop, out yCloseBottom);

            // Screen Y grows downward: the smaller Y of the two upper edges is the top and the
            // larger lower edge is the bottom.
            float top = Math.Min(yOpenTop, yCloseTop);
            float bottom = Math.Max(yOpenBottom, yCloseBottom);

            // The body is centred on the bar X and inset by PaddingX on each side; widths and
            // heights are clamped at 0 so a narrow bar gives an empty rectangle rather than a
            // negative one.
            Bounds = new RectangleF(
                Indicator.GetXByBarIdx(BarIdx) - e.BarWidth / 2 + PaddingX,
                top + PaddingY,
                Math.Max(0, e.BarWidth - PaddingX * 2),
                Math.Max(0, bottom - top - PaddingY * 2)
            );
        }

        public override void Render(RenderArgs e)
        {
            // Bars left of the view are rendered for their S/R zones; their markers are not drawn.
            if (((mzFootprint)Indicator).ShowBarMarker && BarIdx >= e.FromIndex)
            {
                base.Render(e);

                SharpDX.Direct2D1.Brush brush = null;
                try
                {
                    // Rectangle is invisible if its width or height is 0,
                    // in this case get_BrushDX throws an exception
                    if (((RectangleF)Bounds).Width > 0 && ((RectangleF)Bounds).Height > 0)
                    {
                        // Open equal to Close falls through to the stroke brush, so a flat bar is
                        // filled in the outline colour.
                        if (Open > Close) // Down
                            brush = ((CoreIndicator)Indicator).__ChartBars.Properties.ChartStyle.DownBrushDX;
                        else if (Open < Close) // Up
                            brush = ((CoreIndicator)Indicator).__ChartBars.Properties.ChartStyle.UpBrushDX;
                        else // transparent
                            brush = ((CoreIndicator)Indicator).__ChartBars.Properties.ChartStyle.Stroke.BrushDX;
                    }
                }
                catch
                {
                }

                if (brush != null)
                {
                    e.Presentation.RenderTarget.FillRectangle((RectangleF)Bounds, brush);
                    // The outline is drawn only when the body is wider than 4 pixels, which keeps
                    // thin markers from being filled entirely by their border.
                    if (((RectangleF)Bounds).Width > 4)
                        e.Presentation.RenderTarget.DrawRectangle((RectangleF)Bounds, ((CoreIndicator)Indicator).__ChartBars.Properties.ChartStyle.Stroke.BrushDX);
                }
            }
        }

        public override bool IsInside(int x, int y)
        {
            return ((RectangleF)Bounds).Contains(x, y);
        }

        public override string ToPopupString()
        {
            return "";
        }
    }
}
