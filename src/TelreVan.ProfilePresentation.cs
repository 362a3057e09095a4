/*
 * Profile drawing style: Ladders, which is the default, Area or Contour.
 */
namespace TelreVan
{
    public enum ProfilePresentation
    {
        Ladders,
        Area,
        Contour
    }
}
