/*
 * Gradient orientation, Horizontal or Vertical; Horizontal is the zero default.
 */
namespace TelreVan.NT8
{
    public enum GradienType
    {
        Horizontal,
        Vertical
    }
}
