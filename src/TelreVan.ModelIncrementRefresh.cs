/*
 * Incremental refresh choice: Realtime, HistoricalRealtime or None; Realtime is the default.
 */
namespace TelreVan
{
    public enum ModelIncrementRefresh
    {
        Realtime,
        HistoricalRealtime,
        None
    }
}
