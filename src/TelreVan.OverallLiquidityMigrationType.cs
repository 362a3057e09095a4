/*
 * Two overall liquidity migration types, OfferBid (the default) and OfferBidDelta.
 */
namespace TelreVan
{
    public enum OverallLiquidityMigrationType
    {
        OfferBid,
        OfferBidDelta
    }
}
