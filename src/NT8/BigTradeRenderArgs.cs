/*
 * Holds big-trade render options and allocates a single color-render slot.
 */
namespace TelreVan.NT8
{
    public class BigTradeRenderArgs : RenderArgs
    {
        public bool RenderInShapeValues = false;

        public BigTradeRenderArgs()
        {
            ColorRender = new ColorRenderArgs[1];
        }
    }
}
