using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Tools;
using SharpDX;
using SharpDX.Direct2D1;
using NinjaTrader.Core.FloatingPoint;

namespace TelreVan
{
	/// <summary>
	/// Holds trade markers by bar index and draws at most the budgeted count per frame.
	/// </summary>
	public class BigTradesViewBase : TradesViewBase
	{
		public IBigTradesIndicator Indicator { get; private set;}
		public BigTradesViewBase(IBigTradesIndicator Indicator, int maxCount) : base(Indicator, maxCount)
		{
			this.Indicator = Indicator;
		}
		public override void Dispose()
		{
			base.Dispose();
			this.Indicator = null;
		}
		public virtual void Render(RenderArgs e)
		{
			int count = 0;
			List<BigTradeViewItemBase> items = new List<BigTradeViewItemBase>();
			// Walking from the newest bar backwards means the cap keeps the most recent trades;
			// once the count is reached, both the current bar and the walk over bars stop.
			for (int i = e.ToIndex; i >= e.FromIndex; i--) {
				List<ITrade> trades;
				if (this.TryGetValue(i, out trades)) {
					for (int j = 0; j < trades.Count; j++) {
						items.Add((BigTradeViewItemBase)trades[j]);
						count++;
						if (count >= e.RenderViewsCount) {
							break;
						}
					}
				}
				if (count >= e.RenderViewsCount) {
					break;
				}
			}
			// Drawn in reverse collection order, oldest first, so newer markers paint on top.
			for (int k = items.Count - 1; k >= 0; k--) {
				items[k].Render(e);
			}
		}
	}
}
