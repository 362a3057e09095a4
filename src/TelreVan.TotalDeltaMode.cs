/*
 * Total delta display: Delta, BidAsk or None; Delta is the default.
 */
namespace TelreVan
{
    public enum TotalDeltaMode
    {
        Delta,
        BidAsk,
        None
    }
}
