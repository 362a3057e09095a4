/*
 * Side a trade is attributed to: Ask (the zero default), Bid or NA.
 */
namespace TelreVan
{
    public enum TradeSide
    {
        Ask,
        Bid,
        NA
    }
}
