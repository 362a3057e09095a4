/*
 * Flags that combine bitwise; for example, Added | LeftRemoved is 1 + 8 = 9.
 */
using System;

namespace TelreVan
{
    [Flags]
    public enum Migration
    {
        None = 0,
        Added = 1,
        Removed = 2,
        LeftAdded = 4,
        LeftRemoved = 8
    }
}
