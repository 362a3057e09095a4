using NinjaTrader.Gui;
using SharpDX;

namespace TelreVan.NT8
{
	/// <summary>
	/// Draws a binary line as one horizontal segment per visible bar, in the active or inactive
	/// stroke of that bar's state.
	/// </summary>
	public class PerBarBinaryLine : BinaryLineBase
	{
		public class BinaryLineRenderDetails
		{
			public Stroke InactiveStateStroke;
			public Stroke ActiveStateStroke;
		}

		public PerBarBinaryLine(IIndicator indicator) : base(indicator)
		{
		}

		public override void Render(BinaryLineBaseRenderArgs args)
		{
			RenderArgs e = args._RenderAgrs;
			float half = Indicator.GetBarSpace() / 2f;
			lock (series)
			{
				foreach (var item in series)
				{
					if (item.Key < e.FromIndex || item.Key > e.ToIndex) continue;
					Stroke stroke = item.Value.State == SerieItemState.Active ? args.RenderDetails.ActiveStateStroke : args.RenderDetails.InactiveStateStroke;
					if (stroke == null || stroke.BrushDX == null) continue;
					float x = Indicator.GetXByBarIdx(item.Key);
					float y = Indicator.GetYByPrice(item.Value.Value);
					e.Presentation.RenderTarget.DrawLine(new Vector2(x - half, y), new Vector2(x + half, y), stroke.BrushDX, stroke.Width, stroke.StrokeStyle);
				}
			}
		}
	}
}
