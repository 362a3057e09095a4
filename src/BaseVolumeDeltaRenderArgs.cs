/*
 * Adds the volume delta bars, keyed by int, to the render arguments.
 */
using System.Collections.Generic;

namespace TelreVan
{
    public class BaseVolumeDeltaRenderArgs : RenderArgs
    {
        public Dictionary<int, IVolumeDeltaBar> ChartBars;
    }
}
