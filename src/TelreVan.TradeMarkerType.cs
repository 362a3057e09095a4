/*
 * Trade marker shapes: Line, Bubble, Box or Bar; Line is the default.
 */
namespace TelreVan
{
    public enum TradeMarkerType
    {
        Line,
        Bubble,
        Box,
        Bar
    }
}
