/*
 * Iceberg algorithm choice: Hard, Soft, Fuzzy or None; Hard is the default.
 */
namespace TelreVan
{
    public enum IcebergAlgo
    {
        Hard,
        Soft,
        Fuzzy,
        None
    }
}
