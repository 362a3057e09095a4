/*
 * Profile content: Volume, BuySell, Delta, VolumeDelta or None; Volume is the default.
 */
namespace TelreVan
{
    public enum ProfileMode
    {
        Volume,
        BuySell,
        Delta,
        VolumeDelta,
        None
    }
}
