/*
 * Order book change kinds that insert, update or remove an entry.
 */
namespace TelreVan
{
    public enum OrderBookOperation
    {
        Insert,
        Update,
        Remove
    }
}
