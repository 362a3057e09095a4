/*
 * Carries market depth render data: an iteration counter, row points keyed by a double, and
 * minimum sizes for historical volume.
 */
using System.Collections.Generic;
using NinjaTrader.Data;
using System.Drawing;

namespace TelreVan
{
    public class MarketDepthBaseRenderArgs : RenderArgs
    {
        public long Iteration;
        public Dictionary<double, Point> RowCoords;
        public float HistoricalVolumeMinWidth;
        public float HistoricalVolumeMinHeight;
    }
}
