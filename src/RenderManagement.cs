/*
 * Per-chart state shared by the OptimizedRenderBaseMVC views on that chart: the timer that
 * schedules the delayed full render, full-render flags keyed by indicator hash code, and whether
 * the timer is running and the chart has already been invalidated for the current firing.
 */
using System.Collections.Generic;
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
using System.Threading;
using System.Timers;


namespace TelreVan
{
	public class RenderManagement {
		public System.Timers.Timer Timer { get; set; }

		public Dictionary<int, bool> IsFullRender { get; set; }

		public bool TimerStarted { get; set; }

		public bool Invalidated { get; set; }
		public RenderManagement() {
			this.Timer = new System.Timers.Timer();
			this.IsFullRender = new Dictionary<int, bool>();
		}
	}
}
