/*
 * Order flow settings are applied either by a ChartReload or OnTheFly.
 */
namespace TelreVan
{
    public enum OrderflowApplyMode
    {
        ChartReload,
        OnTheFly
    }
}
