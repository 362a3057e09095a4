/*
 * TPO drawing style with Letter or Block; Letter is the default.
 */
namespace TelreVan
{
    public enum TPOPresentation
    {
        Letter,
        Block
    }
}
