// Stand-in for the property-grid control the charting platform ships (System.Windows.Controls.WpfPropertyGrid), which can't be had here.
namespace System.Windows.Controls.WpfPropertyGrid
{
	/// <summary>A control that edits the properties of SelectedObject. The stand-in keeps the object and shows its name.</summary>
	public class PropertyGrid : ContentControl
	{
		private object selectedObject;

		public object SelectedObject
		{
			get { return selectedObject; }
			set
			{
				selectedObject = value;
				Content = value == null ? null : value.ToString();
			}
		}
	}
}
