/*
 * Flags marking a profile model as Chart, Stacked or both; All equals 1 | 2 = 3.
 */
using System;

namespace TelreVan
{
    [Flags]
    public enum ProfileModelAttribute
    {
        None = 0,
        Chart = 1,
        Stacked = 2,
        All = Chart | Stacked
    }
}
