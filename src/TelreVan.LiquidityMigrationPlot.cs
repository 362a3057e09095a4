/*
 * Plot style for liquidity migration: Line, which is the default, or Candle.
 */
namespace TelreVan
{
    public enum LiquidityMigrationPlot
    {
        Line,
        Candle
    }
}
