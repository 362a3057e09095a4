/*
 * Profile kinds: TPO, VP, All for both, or None.
 */
namespace TelreVan
{
    public enum ProfileType
    {
        TPO,
        VP,
        All,
        None
    }
}
