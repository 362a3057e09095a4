namespace TelreVan.NT8
{
	/// <summary>
	/// The brushes, alpha range and colour function of one colour slot of a render pass.
	/// </summary>
	public class ColorRenderArgs
	{
		public System.Windows.Media.Brush BidBrush, AskBrush, BidExtremalBrush, AskExtremalBrush;
		/// <summary>
		/// The WPF brush chosen for the current cell, when the caller chooses it itself.
		/// </summary>
		public System.Windows.Media.Brush NABrush;
		public SharpDX.Direct2D1.Brush BidBrushDx, AskBrushDx, BidExtremalBrushDx, AskExtremalBrushDx;
		public SharpDX.Direct2D1.Brush ClusterBrushDx, NegativeDeltaBrushDx, PositiveDeltaBrushDx;
		public SharpDX.Direct2D1.Brush[] CustomBrushDx;
		/// <summary>
		/// Brush for values under the display filter.
		/// </summary>
		public SharpDX.Direct2D1.Brush BelowFilterBrushDx;
		public byte MinAlpha, MaxAlpha;
		public ColorFunctionDx ColorFunctionDx;
	}
}
