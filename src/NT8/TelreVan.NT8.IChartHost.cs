/*
 * Read-only access to a host's NinjaTrader chart control, scale, justification, panel and bar
 * brush series.
 */
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;

namespace TelreVan.NT8
{
    public interface IChartHost
    {
        ChartControl __ChartControl { get; }
        ChartScale __ChartScale { get; }
        ScaleJustification __ScaleJustification { get; }
        ChartPanel __ChartPanel { get; }
        BrushSeries __BarBrushes { get; }
    }
}
