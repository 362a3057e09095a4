/*
 * Volume alignment choice: Total, Stacked or Opposite; Total is the default.
 */
namespace TelreVan
{
    public enum VolumeAlign
    {
        Total,
        Stacked,
        Opposite
    }
}
