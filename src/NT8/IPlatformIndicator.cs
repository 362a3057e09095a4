/*
 * Exposes an indicator's NinjaTrader chart control, scale, scale justification, panel and bar
 * brushes.
 */
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;

namespace TelreVan.NT8
{
    public interface IPlatformIndicator
    {
        ChartControl __ChartControl { get; }
        ChartScale __ChartScale { get; }
        ScaleJustification __ScaleJustification { get; }
        ChartPanel __ChartPanel { get; }
        BrushSeries __BarBrushes { get; }
    }
}
