/*
 * Zone role of the ask side: support or resistance; AskIsSupport is the default.
 */
namespace TelreVan
{
    public enum SRZoneType
    {
        AskIsSupport,
        AskIsResistance
    }
}
