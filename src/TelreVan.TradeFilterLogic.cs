/*
 * Trade filters combine using ANY or ALL logic; ANY is the default.
 */
namespace TelreVan
{
    public enum TradeFilterLogic
    {
        ANY,
        ALL
    }
}
