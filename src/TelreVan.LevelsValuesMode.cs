/*
 * Value shown with levels: Price, Volume, Delta or None; Price is the default.
 */
namespace TelreVan
{
    public enum LevelsValuesMode
    {
        Price,
        Volume,
        Delta,
        None
    }
}
