namespace TelreVan
{
    /// <summary>
    /// The kinds of level line a profile draws.
    /// </summary>
    public enum LevelType
    {
        POC,
        VAHVAL,
        VWAP
    }
}
