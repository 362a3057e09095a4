/*
 * Candle whose bounds, price updates and drawing pass on to a bar marker. Subclasses must assign
 * BarMarker before AddVolume, CalcBounds or Render is called.
 */
namespace TelreVan
{
	public abstract class CompositeBarBase : CandleBase
	{
		public BarMarkerBase BarMarker
		{
			get { return _BarMarker; }
			protected set { _BarMarker = value; }
		}

		private BarMarkerBase _BarMarker;

		public CompositeBarBase(IIndicator Indicator, IVisual Owner) : base(Indicator, Owner)
		{
		}

		public virtual void AddVolume(ExecutionEventArgs e)
		{
			BarMarker.OnBarUpdate(e.Price);
		}

		public override void CalcBounds(RenderArgs e)
		{
			BarMarker.CalcBounds(e);
		}

		public override void Render(RenderArgs e)
		{
			base.Render(e);
			BarMarker.Render(e);
		}
	}
}
