/*
 * Adaptive render throttle for views sharing a chart: each Render times the drawn views and, with
 * OptimizeRenderPerformance on, limits the next pass to about as many views as fit in
 * MaximalRenderMs. A partial pass starts the chart's shared timer; when it fires after 300 ms,
 * each subscribed view is flagged for a full render and the chart is invalidated once, so the next
 * pass draws every item and clears the flag. Per-chart state lives in a static dictionary keyed by
 * ChartUID, with flags per indicator keyed by its hash code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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

namespace TelreVan {
	public abstract class OptimizedRenderBaseMVC : LevelsBaseMVC {
		/// <summary>
		/// Learned cap on views per pass; -1 means none yet, and any property change resets it to
		/// -1.
		/// </summary>
		private int maxRenderViewsCount;

		/// <summary>
		/// Shared by all instances across charts; created by the first constructor call.
		/// </summary>
		private static Dictionary<int, RenderManagement> renderManagements;

		private bool timerSubscribed;

		private static readonly int FullRenderDelayMs = 300;

		private static readonly int HeadroomViewsCount = 3;
		public OptimizedRenderBaseMVC(IIndicator Indicator) : base(Indicator) {
			if (OptimizedRenderBaseMVC.renderManagements == null) {
				OptimizedRenderBaseMVC.renderManagements = new Dictionary<int, RenderManagement>();
			}
			lock (OptimizedRenderBaseMVC.renderManagements) {
				if (!OptimizedRenderBaseMVC.renderManagements.ContainsKey(Indicator.ChartUID())) {
					OptimizedRenderBaseMVC.renderManagements[Indicator.ChartUID()] = (new RenderManagement());
				}
				// Registers this indicator's flag as false, so the first pass may be partial.
				OptimizedRenderBaseMVC.renderManagements[Indicator.ChartUID()].IsFullRender[Indicator.GetHashCode()] = false;
			}
			this.maxRenderViewsCount = -1;
		}
		public override void OnStartup() {
			base.OnStartup();
			SubscribeTimer();
		}

		public abstract int GetViewItemsCount();

		public bool __isFullRender() {
			RenderManagement renderManagement;
			return OptimizedRenderBaseMVC.renderManagements.TryGetValue(Indicator.ChartUID(), out renderManagement) && renderManagement.IsFullRender.ContainsKey(Indicator.GetHashCode()) && renderManagement.IsFullRender[Indicator.GetHashCode()];
		}

		/// <summary>
		/// The timerSubscribed guard keeps repeated calls from OptimizedRender from adding the
		/// handler more than once.
		/// </summary>
		private void SubscribeTimer() {
			RenderManagement renderManagement;
			if (!this.timerSubscribed && OptimizedRenderBaseMVC.renderManagements.TryGetValue(Indicator.ChartUID(), out renderManagement)) {
				renderManagement.Timer.Elapsed += this.OnTimerElapsed;
				this.timerSubscribed = true;
			}
		}

		public override void OnTermination() {
			base.OnTermination();
			if (OptimizedRenderBaseMVC.renderManagements.ContainsKey(Indicator.ChartUID())) {
				OptimizedRenderBaseMVC.renderManagements[Indicator.ChartUID()].Timer.Elapsed -= this.OnTimerElapsed;
			}
		}
		private static void OnFullRenderTimer(object sender, OptimizedRenderBaseMVC view) {
			RenderManagement renderManagement;
			if (OptimizedRenderBaseMVC.renderManagements.TryGetValue(view.Indicator.ChartUID(), out renderManagement)) {
				// Stopping makes the timer fire once per scheduled full render.
				renderManagement.Timer.Stop();
				renderManagement.TimerStarted = false;
				renderManagement.IsFullRender[view.Indicator.GetHashCode()] = true;
				// Several views share the timer, so only the first handler of a firing invalidates
				// the chart.
				if (!renderManagement.Invalidated) {
					view.Indicator.InvalidateChartVisual();
					renderManagement.Invalidated = true;
				}
			}
		}
		public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e) {
			this.maxRenderViewsCount = -1;
		}
		public override void Render(RenderArgs e) {
			this.RenderArgs = e;
			System.DateTime startTime = System.DateTime.Now;
			bool partialRender = false;
			if (Indicator.OptimizeRenderPerformance && !__isFullRender()) {
				// For example a learned cap of 40 with 100 items draws 40 and marks the pass as
				// partial.
				e.RenderViewsCount = (this.maxRenderViewsCount > -1 ? System.Math.Min(this.maxRenderViewsCount, this.GetViewItemsCount()) : this.GetViewItemsCount());
				partialRender = (e.RenderViewsCount < this.GetViewItemsCount());
			} else {
				e.RenderViewsCount = this.GetViewItemsCount();
			}
			this.OptimizedRender(e);
			RenderManagement renderManagement;
			if (Indicator.OptimizeRenderPerformance && !__isFullRender()) {
				double elapsedMs = System.DateTime.Now.Subtract(startTime).TotalMilliseconds;
				double msPerView = (e.RenderedViewsCount > 0) ? (elapsedMs / (double)e.RenderedViewsCount) : 0.0;
				// When nothing was drawn the rate is unknown, so the cap is lifted to all items.
				if (msPerView == 0.0) {
					this.maxRenderViewsCount = this.GetViewItemsCount();
				} else if (elapsedMs > Indicator.MaximalRenderMs) {
					this.maxRenderViewsCount = System.Math.Max(1, (int)System.Math.Round(Indicator.MaximalRenderMs / msPerView));
				} else if (elapsedMs + msPerView * (double)OptimizedRenderBaseMVC.HeadroomViewsCount <= Indicator.MaximalRenderMs) {
					this.maxRenderViewsCount = System.Math.Max(1, (int)System.Math.Round(Indicator.MaximalRenderMs / msPerView));
				}
			}
			if (OptimizedRenderBaseMVC.renderManagements.TryGetValue(Indicator.ChartUID(), out renderManagement)) {
				if (partialRender) {
					// Restarting on each partial pass delays the full render until 300 ms after
					// the latest one.
					renderManagement.Timer.Stop();
					renderManagement.Timer.Interval = (double)OptimizedRenderBaseMVC.FullRenderDelayMs;
					renderManagement.TimerStarted = true;
					renderManagement.Timer.Start();
				} else {
					// A full pass clears the flag so later passes are throttled again.
					renderManagement.IsFullRender[Indicator.GetHashCode()] = false;
				}
				// Cleared so the next timer firing may invalidate the chart again.
				renderManagement.Invalidated = false;
			}
			base.Render(e);
		}
		public virtual void OptimizedRender(RenderArgs e) {
			SubscribeTimer();
		}

		private void OnTimerElapsed(object sender, ElapsedEventArgs e) {
			OnFullRenderTimer(sender, this);
		}
	}
}
