/*
 * Volume delta display showing Volume, which is the default, or Delta.
 */
namespace TelreVan
{
    public enum VolumeDeltaMode
    {
        Volume,
        Delta
    }
}
