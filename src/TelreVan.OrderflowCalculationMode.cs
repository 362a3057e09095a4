namespace TelreVan
{
    /// <summary>
    /// BidAskSide classifies trades by bid and ask, and UpDownTick by tick direction.
    /// </summary>
    public enum OrderflowCalculationMode
    {
        BidAskSide,
        UpDownTick
    }
}
