/*
 * Opens a topmost window that shows an indicator's properties in a property grid, centred over the
 * chart window that hosts it. Closing only hides the window, so the same instance can be shown
 * again.
 */
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using System.ComponentModel;

namespace TelreVan.NT8
{
    public class SettingsWindow : NTWindow
    {

        public SettingsWindow(IIndicator indicator)
        {
            Caption = indicator + " settings";
            Width	= 400;
            Height	= 800;
            Topmost	= true;

            // The owner is whichever window contains the indicator's chart control, cast to Chart.
            // A parent window that is not a Chart gives null.
            Chart chart = Window.GetWindow(((IChartHost)indicator).__ChartControl.Parent) as Chart;
            Owner 					= chart;
            WindowStartupLocation	= WindowStartupLocation.CenterOwner;

            PropertyGrid pg = new PropertyGrid();
            pg.SelectedObject = indicator;

            GroupBox gbParams = new GroupBox();
            gbParams.Header  		= "Properties";
            gbParams.Content 		= pg;
            Content 				= gbParams;

		    Closing += new CancelEventHandler(SettingsWindow_Closing);
        }

        private void SettingsWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window object usable, because a WPF window that has
            // been closed cannot be shown again.
            e.Cancel = true;
            Hide();    
        }
    }
}
