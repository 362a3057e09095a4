using NinjaTrader.Gui.Chart;

namespace TelreVan.NT8
{
	/// <summary>
	/// The platform's render context, carried through the platform-independent RenderArgs.
	/// </summary>
	public class Presentation
	{
		public ChartControl ChartControl;
		public ChartScale ChartScale;
		public ChartPanel ChartPanel;
		public SharpDX.Direct2D1.RenderTarget RenderTarget;
	}
}
