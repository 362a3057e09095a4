/*
 * Holds a minimum and a maximum alpha, which together make up one saturation preset.
 */
namespace TelreVan.NT8
{
    public struct SaturationPreset
    {
        public int MinAlpha;
        public int MaxAlpha;
    }
}
