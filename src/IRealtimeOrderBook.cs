/*
 * Order book with a configurable depth, row lists of positions, and per-side volume queries.
 */
using System.Collections.Generic;

namespace TelreVan
{
    public interface IRealtimeOrderBook
    {
        int MarketDepth { get; set; }
        bool MultipleMarketMaker { get; set; }
        List<OrderBookPosition>[] Rows { get; }

        /// <summary>
        /// Returns a list for one side, which is separate from the Rows lists.
        /// </summary>
        List<OrderBookPosition> AggregateCloneRows(TradeSide side);
        long GetVolume(TradeSide side);
        long GetTotalVolume(TradeSide side);
    }
}
