/*
 * Order flow order classification: Market, which is the default, or MarketLimit.
 */
namespace TelreVan
{
    public enum OrderFlowOrderType
    {
        Market,
        MarketLimit
    }
}
