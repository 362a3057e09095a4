/*
 * Three-way choice of Horizontal, Vertical or Both for autoscaled text formatting.
 */
namespace TelreVan.NT8
{
    public enum AutoscaleTextFormatType
    {
        Horizontal,
        Vertical,
        Both
    }
}
