/*
 * Shows a chart hint for a fixed time: Show starts a timer with Interval in milliseconds, Render
 * draws the hint only while the timer runs, and when it elapses the timer stops and the chart is
 * force-refreshed so the hint disappears.
 */
using System;

namespace TelreVan
{
	public abstract class ChartHintBase : IDisposable
	{
		public int Interval;
		public String Text;

		protected IIndicator Indicator;
		System.Timers.Timer timer;

		public ChartHintBase(IIndicator Indicator)
		{
			this.Indicator = Indicator;
			timer = new System.Timers.Timer();
			timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
		}

		void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			timer.Stop();
			Indicator.ForceRefreshChart();
		}

		public void Show()
		{
			timer.Interval = Interval;
			timer.Start();
		}

		public void Hide()
		{
			timer.Stop();
		}

		public void Render(RenderArgs e)
		{
			if (timer.Enabled == true)
				this.RenderHint(e);
		}

		protected abstract void RenderHint(RenderArgs e);

		public virtual void Dispose()
		{
			timer.Stop();
			timer.Dispose();
		}
	}
}
