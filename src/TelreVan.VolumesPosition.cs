/*
 * Volume placement: Inside, OutsideLeft, OutsideRight or Off; Inside is the default.
 */
namespace TelreVan
{
    public enum VolumesPosition
    {
        Inside,
        OutsideLeft,
        OutsideRight,
        Off
    }
}
