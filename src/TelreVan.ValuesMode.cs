/*
 * Values shown: Volume, Delta, BidAsk or None; Volume is the zero default.
 */
namespace TelreVan
{
    public enum ValuesMode
    {
        Volume,
        Delta,
        BidAsk,
        None
    }
}
