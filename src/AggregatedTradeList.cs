/*
 * A list of aggregated trades that also serves them through IAggregatedTradeList's read-only
 * indexer.
 */
using System.Collections.Generic;

namespace TelreVan
{
    public class AggregatedTradeList : List<AggregatedTrade>, IAggregatedTradeList
    {
        IAggregatedTrade IAggregatedTradeList.this[int index] { get { return base[index]; } }
    }
}
