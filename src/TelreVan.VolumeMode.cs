/*
 * Volume content shown: Volume, Icebergs or Both; Volume is the default.
 */
namespace TelreVan
{
    public enum VolumeMode
    {
        Volume,
        Icebergs,
        Both
    }
}
