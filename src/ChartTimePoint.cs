/*
 * Pairs a time with a bar index for one chart position.
 */
using System;
using NinjaTrader.Gui.Chart;

namespace TelreVan
{
    public class ChartTimePoint
    {
        public DateTime Time;
        public int BarIdx;
    }
}
