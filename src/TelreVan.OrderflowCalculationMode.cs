namespace TelreVan
{
    /// <summary>
    /// BidAsk classifies trades by bid and ask, and UpDownTick by tick direction.
    /// </summary>
    public enum OrderflowCalculationMode
    {
        BidAsk,
        UpDownTick
    }
}
