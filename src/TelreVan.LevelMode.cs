/*
 * Level display modes ranging from Off to On, Naked, Extended and the developing variants.
 */
namespace TelreVan
{
    public enum LevelMode
    {
        Off,
        On,
        Naked,
        Extended,
        Developing,
        DevelopingNaked
    }
}
