/*
 * Sets the inherited values list to the integers 1 through 5, the choices offered for triangle
 * line thickness.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls.WpfPropertyGrid;

namespace TelreVan
{
    public class TriangleLineThicknessCollectionConverter : __IntegerCollectionConverter
    {
        public TriangleLineThicknessCollectionConverter() : base()
        {
            this.values = new ArrayList(new int[5]
            {
               1,
               2,
               3,
               4,
               5
            });
        }
    }

}
