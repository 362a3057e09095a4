/*
 * Level lifetime choice: Infinite, which is the default, or Custom.
 */
namespace TelreVan
{
    public enum LevelDuration
    {
        Infinite,
        Custom
    }
}
