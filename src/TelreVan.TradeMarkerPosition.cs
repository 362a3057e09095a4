/*
 * Trade marker anchor: First, Last, Hi, Lo or POC; First is the default.
 */
namespace TelreVan
{
    public enum TradeMarkerPosition
    {
        First,
        Last,
        Hi,
        Lo,
        POC
    }
}
