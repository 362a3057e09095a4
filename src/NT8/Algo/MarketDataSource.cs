/*
 * Market data levels as flags, where Level1 | Level2 gives 3.
 */
using System;

namespace TelreVan.NT8.Algo
{
    [Flags]
    public enum MarketDataSource
    {
        Level1 = 1,
        Level2 = 2
    }
}
