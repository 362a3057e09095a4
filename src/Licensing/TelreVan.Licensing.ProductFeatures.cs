/*
 * Bit-flag set of licensable product features; the power-of-two values let members combine with
 * bitwise OR.
 */
using System;

namespace TelreVan.Licensing
{
    [Flags]
    public enum ProductFeatures
    {
        Undefined = 0,
        mzVolumeProfile = 1,
        mzFootprint = 2,
        mzBigTrade = 4,
        mzMarketDepth = 8,
        mzVolumeDelta = 16,
        Full = 61
    }
}
