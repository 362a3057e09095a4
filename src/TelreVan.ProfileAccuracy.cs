/*
 * Profile data accuracy at Tick or Minute level; Tick is the default.
 */
namespace TelreVan
{
    public enum ProfileAccuracy
    {
        Tick,
        Minute
    }
}
