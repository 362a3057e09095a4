/*
 * Holds the same four volume counters as Tick, but without a price field.
 */
namespace TelreVan
{
    public struct TickVolume
    {
        public int Volume;
        public int IcebergVolume;
        public int DomPressureVolume;
        public int MarketLimitVolume;
    }
}
