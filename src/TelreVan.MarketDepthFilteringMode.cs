/*
 * Market depth filter threshold given as a Percentage or as an Absolute amount.
 */
namespace TelreVan
{
    public enum MarketDepthFilteringMode
    {
        Percentage,
        Absolute
    }
}
