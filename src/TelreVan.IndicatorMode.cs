/*
 * Two operating contexts, Chart and Strategy; Chart is zero and so the default.
 */
namespace TelreVan
{
    public enum IndicatorMode
    {
        Chart,
        Strategy
    }
}
