/*
 * Volume coloring uses either UpDown or Delta; UpDown is the default.
 */
namespace TelreVan
{
    public enum VolumeColorCode
    {
        UpDown,
        Delta
    }
}
