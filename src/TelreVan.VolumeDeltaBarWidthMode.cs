/*
 * Volume delta bar width set Auto, which is the default, or Custom.
 */
namespace TelreVan
{
    public enum VolumeDeltaBarWidthMode
    {
        Auto,
        Custom
    }
}
