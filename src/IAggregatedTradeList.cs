/*
 * Read-only indexed access to aggregated trades, with a count.
 */
namespace TelreVan
{
    public interface IAggregatedTradeList
    {
        IAggregatedTrade this[int index] { get; }
        int Count { get; }
    }
}
