namespace TelreVan
{
    /// <summary>
    /// The first or second standard-deviation band around the VWAP.
    /// </summary>
    public enum DeviationType
    {
        Deviation1,
        Deviation2
    }
}
