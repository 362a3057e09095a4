/*
 * Side a profile sits on, Left or Right; Left is the default.
 */
namespace TelreVan
{
    public enum ProfilePosition
    {
        Left,
        Right
    }
}
