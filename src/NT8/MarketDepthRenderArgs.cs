/*
 * Render arguments for the depth view, carrying two colour-render slots, a DirectX bounds
 * rectangle and both volume text formats.
 */
using SharpDX;
using SharpDX.DirectWrite;

namespace TelreVan.NT8
{
    public class MarketDepthRenderArgs : MarketDepthBaseRenderArgs
    {
        public MarketDepthRenderArgs()
        {
            this.ColorRender = new ColorRenderArgs[2];
        }

        public RectangleF BoundsDx;

        public TextFormat tfVolume;
        public TextFormat tfLevelIIVolume;
    }
}
