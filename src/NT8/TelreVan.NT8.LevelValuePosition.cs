/*
 * Where a level value is placed: Left, Right or None; Left is the default.
 */
namespace TelreVan.NT8
{
    public enum LevelValuePosition
    {
        Left,
        Right,
        None
    }
}
