/*
 * Spread trade handling: HalfVolume, LastKnownSide or Ignore; HalfVolume is the default.
 */
namespace TelreVan
{
    public enum SpreadTradesProcessing
    {
        HalfVolume,
        LastKnownSide,
        Ignore
    }
}
