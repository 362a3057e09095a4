/*
 * Profile level kinds: point of control, value area high and value area low.
 */
namespace TelreVan
{
    public enum ProfileLevelType
    {
        POC,
        VAH,
        VAL
    }
}
