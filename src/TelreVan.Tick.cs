/*
 * Price level carrying its total volume plus iceberg, DOM pressure and market-limit volume counts.
 */
using SharpDX;

namespace TelreVan
{
    public struct Tick
    {
        public double Price;
        public int Volume;
        public int IcebergVolume;
        public int DomPressureVolume;
        public int MarketLimitVolume;
    }
}
