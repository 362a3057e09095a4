/*
 * Carries the text formats, TPO period brushes and POC and value-area strokes that a chart render
 * pass hands to each profile item.
 */
namespace TelreVan.NT8
{
    using NinjaTrader.Gui;
    using NinjaTrader.Gui.Tools;
    using SharpDX.Direct2D1;
    using SharpDX.DirectWrite;

    public class VolumeProfileRenderArgs : VolumeProfileBaseRenderArgs
    {
        public TextFormat tfLadderValue;
        public TextFormat tfLabelLeft;
        public TextFormat tfLabelRight;
        public TextFormat tfTotalLeft;
        public TextFormat tfTotalRight;
        public TextFormat tfControlButton;
        public TextFormat tfTPOLetter;
        public Brush[] TPOPeriodBrushes;
        public Stroke POCStroke;
        public Stroke VAHVALStroke;
        public Stroke[] StackedPOCStrokes;
        public Stroke[] StackedVAHVALStrokes;

        public Brush TPOPeriodIndexToBrush(int index)
        {
            // Wraps the index into the brush table: with 6 brushes, 7 maps to 1 and -1 maps to 5,
            // while indexes below -6 stay negative.
            return TPOPeriodBrushes[(index + TPOPeriodBrushes.Length) % TPOPeriodBrushes.Length];
        }
        public VolumeProfileRenderArgs()
        {
            TPOPeriodBrushes = new Brush[6];
        }
    }
}
