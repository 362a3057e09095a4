/*
 * Draws a hint text near the top-left of the chart panel with a 32-point Arial format that is made
 * once in the constructor and released in Dispose. Each render builds a layout sized to the render
 * bounds and a half-transparent grey brush, and disposes both right after drawing.
 */
using NinjaTrader.Core;
using NinjaTrader.Gui;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;

namespace TelreVan.NT8
{
    public class ChartHint : ChartHintBase
    {

        public TextFormat tfHint { get; private set; } = null;

        public ChartHint (IIndicator Indicator) : base (Indicator)
        {
            tfHint = new TextFormat(
                Globals.DirectWriteFactory, "Arial", 32
            );
            tfHint.TextAlignment = TextAlignment.Leading;
            tfHint.ParagraphAlignment = ParagraphAlignment.Near;
        }


        protected override void RenderHint(RenderArgs e)
        {
            if (tfHint != null)
            {
                using (TextLayout tl = new TextLayout(Globals.DirectWriteFactory, Text, tfHint, e.Bounds.Width, e.Bounds.Height))
                {
                    using (SharpDX.Direct2D1.Brush brush = new SolidColorBrush(e.Presentation.RenderTarget, new Color4(new Color3(0.5f, 0.5f, 0.5f), 0.8f)))
                    {
                        // The text sits 40 px right of the panel's X and 60 px from the top,
                        // whatever the bounds are.
                        e.Presentation.RenderTarget.DrawTextLayout(
                            new Vector2((Indicator as IChartHost).__ChartPanel.X + 40, 60),
                            tl, brush
                        );
                    }
                }
            }
        }


        public override void Dispose()
        {
            base.Dispose();
            tfHint.Dispose();
            tfHint = null;
        }
    }
}
