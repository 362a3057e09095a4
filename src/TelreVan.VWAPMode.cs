/*
 * VWAP display: Last, Dynamic, Dynamic with one or two standard deviations, or None.
 */
namespace TelreVan
{
    public enum VWAPMode
    {
        Last,
        Dynamic,
        DynamicStdDev1,
        DynamicStdDev2,
        None
    }
}
