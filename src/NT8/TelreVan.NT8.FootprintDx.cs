/*
 * Groups the Direct2D brushes and the border stroke that are drawn together for a footprint;
 * copying this struct shares the same brush objects.
 */
using NinjaTrader.Gui;
using SharpDX;
using SharpDX.Direct2D1;

namespace TelreVan.NT8
{
    public struct FootprintDx
    {
        public SharpDX.Direct2D1.Brush ValuesBrushDx;
        public SharpDX.Direct2D1.Brush ClusterBrushDx;
        public SharpDX.Direct2D1.Brush BidBrushDx;
        public SharpDX.Direct2D1.Brush AskBrushDx;
        public SharpDX.Direct2D1.Brush NegativeDeltaBrushDx;
        public SharpDX.Direct2D1.Brush PositiveDeltaBrushDx;

        public Stroke ClusterBorderStroke;

        /// <summary>
        /// Extra brushes held in an array; copying the struct copies only the array reference, so
        /// both copies see the same elements.
        /// </summary>
        public SharpDX.Direct2D1.Brush[] CustomBrushDx;
    }
}
