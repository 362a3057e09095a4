using System.Collections;
using System.Linq;

namespace TelreVan.NT8
{
    /// <summary>
    /// Offers the saturation preset numbers, 1 to the number of presets, as the choices in the
    /// property grid.
    /// </summary>
    public class SaturationPresetCollectionConverter : __IntegerCollectionConverter
    {
        public SaturationPresetCollectionConverter() : base()
        {
            this.values = new ArrayList(Enumerable.Range(1, Helper.SaturationPreset.Length).ToArray());
        }
    }
}
