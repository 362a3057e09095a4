/*
 * Direction values used by ILevelUI.__Direction: Up, Down, or UpDown for both.
 */
namespace TelreVan
{
    public enum LevelDirection
    {
        Up,
        Down,
        UpDown
    }
}
