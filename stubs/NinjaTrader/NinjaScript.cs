// Stand-in for the charting platform (NinjaTrader.NinjaScript), which can't be had here: script states, series, the script and
// indicator base classes, and NinjaScriptHost, the few calls through which a program plays the platform's part.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;

namespace NinjaTrader.NinjaScript
{
	/// <summary>Life-cycle states the platform moves a script through, in this order.</summary>
	public enum State
	{
		SetDefaults,
		Configure,
		DataLoaded,
		Historical,
		Realtime,
		Terminated,
	}

	/// <summary>When OnBarUpdate is called in real time.</summary>
	public enum Calculate
	{
		OnBarClose,
		OnEachTick,
	}

	/// <summary>Alert priority.</summary>
	public enum Priority
	{
		High,
	}

	/// <summary>A value per bar, read bars-ago: [0] is the bar being processed (CurrentBar), [1] the one before.</summary>
	public interface ISeries<T>
	{
		T this[int barsAgo] { get; }
	}

	/// <summary>A series over one column of a Bars, read relative to the owner's CurrentBar. Out-of-range reads give default(T).</summary>
	internal sealed class BarsSeries<T> : ISeries<T>
	{
		private readonly NinjaScriptBase owner;
		private readonly Func<Bars, List<T>> column;

		internal BarsSeries(NinjaScriptBase owner, Func<Bars, List<T>> column)
		{
			this.owner = owner;
			this.column = column;
		}

		public T this[int barsAgo] { get { return GetValueAt(owner.CurrentBar - barsAgo); } }

		public T GetValueAt(int barIndex)
		{
			List<T> values = owner.Bars == null ? null : column(owner.Bars);
			return values != null && barIndex >= 0 && barIndex < values.Count ? values[barIndex] : default(T);
		}
	}

	/// <summary>A brush per bar (null = the chart's own), indexed bars-ago like the price series.</summary>
	public class BrushSeries
	{
		private readonly NinjaScriptBase owner;
		private readonly Dictionary<int, Brush> brushes = new Dictionary<int, Brush>();

		public BrushSeries(NinjaScriptBase owner)
		{
			this.owner = owner;
		}

		public Brush this[int barsAgo]
		{
			set { Set(owner.CurrentBar - barsAgo, value); }
		}

		public void Set(int barIndex, Brush brush)
		{
			if (brush == null)
				brushes.Remove(barIndex);
			else
				brushes[barIndex] = brush;
		}
	}

	/// <summary>Type converter the platform's property grid uses for indicators: the indicator's properties, in a collection
	/// the derived converters may change.</summary>
	public class IndicatorBaseConverter : TypeConverter
	{
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			if (value == null)
				return null;
			PropertyDescriptorCollection properties = attributes == null ? TypeDescriptor.GetProperties(value) : TypeDescriptor.GetProperties(value, attributes);
			return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().ToArray());
		}
	}

	/// <summary>Base of every script: state, data series of the primary bars, instrument, output and alerts, and the platform's
	/// call-backs OnStateChange, OnBarUpdate, OnMarketData and OnMarketDepth.</summary>
	public abstract class NinjaScriptBase
	{
		private readonly Dictionary<string, DateTime> alertRearm = new Dictionary<string, DateTime>();

		protected NinjaScriptBase()
		{
			State = State.SetDefaults;
			Calculate = Calculate.OnBarClose;
			Name = GetType().Name;
			Bars = new Bars();
			CurrentBar = -1;
			CurrentBars = new[] { -1 };
			Close = new BarsSeries<double>(this, b => b.closes);
			Time = new BarsSeries<DateTime>(this, b => b.times);
			Volume = new BarsSeries<double>(this, b => b.volumes);
			Dispatcher = Dispatcher.CurrentDispatcher;
		}

		public State State { get; internal set; }

		public Calculate Calculate { get; set; }

		public string Name { get; set; }

		/// <summary>Index of the bar being processed (0 = oldest), -1 before the first.</summary>
		public int CurrentBar { get; internal set; }

		/// <summary>CurrentBar of each bar series (only the primary one here).</summary>
		public int[] CurrentBars { get; private set; }

		/// <summary>The bar series an OnBarUpdate call is for (always 0: one series).</summary>
		public int BarsInProgress { get; internal set; }

		/// <summary>True on the first OnBarUpdate call of a bar.</summary>
		public bool IsFirstTickOfBar { get; internal set; }

		public Bars Bars { get; internal set; }

		public ISeries<double> Close { get; private set; }

		public ISeries<DateTime> Time { get; private set; }

		public ISeries<double> Volume { get; private set; }

		public Instrument Instrument { get; set; }

		/// <summary>The instrument's tick size (0 without an instrument).</summary>
		public double TickSize { get { return Instrument == null ? 0 : Instrument.MasterInstrument.TickSize; } }

		/// <summary>The dispatcher of the thread that created the script.</summary>
		public Dispatcher Dispatcher { get; private set; }

		/// <summary>Writes to the platform's output window (the stand-in: the console).</summary>
		public void Print(object value)
		{
			NinjaTrader.Code.Output.Process(value == null ? string.Empty : value.ToString());
		}

		/// <summary>Raises an alert. An alert with the same id is not raised again until rearmSeconds have passed. The stand-in
		/// plays no sound and shows no window: it writes the alert to Trace.</summary>
		public void Alert(string id, Priority priority, string message, string soundLocation, int rearmSeconds, Brush backBrush, Brush foreBrush)
		{
			DateTime now = DateTime.Now;
			DateTime rearmAt;
			if (id != null && alertRearm.TryGetValue(id, out rearmAt) && now < rearmAt)
				return;
			if (id != null)
				alertRearm[id] = now.AddSeconds(Math.Max(0, rearmSeconds));
			Trace.WriteLine(string.Format("Alert [{0}] {1}: {2} (sound {3})", id, priority, message, soundLocation));
		}

		protected virtual void OnStateChange() { }

		protected virtual void OnBarUpdate() { }

		protected virtual void OnMarketData(MarketDataEventArgs marketDataUpdate) { }

		protected virtual void OnMarketDepth(MarketDepthEventArgs marketDepthUpdate) { }

		public override string ToString()
		{
			return Name;
		}

		// Entry points for NinjaScriptHost (the protected call-backs are out of its reach).
		internal void HostStateChange() { OnStateChange(); }
		internal void HostBarUpdate() { OnBarUpdate(); }
		internal void HostMarketData(MarketDataEventArgs e) { OnMarketData(e); }
		internal void HostMarketDepth(MarketDepthEventArgs e) { OnMarketDepth(e); }
	}
}

namespace NinjaTrader.NinjaScript.Indicators
{
	/// <summary>Base of the platform's indicators: chart objects, render target, value range, bar brushes, and the chart
	/// call-backs OnRender, OnRenderTargetChanged and OnCalculateMinMax.</summary>
	public abstract class Indicator : NinjaScriptBase
	{
		protected Indicator()
		{
			IsVisible = true;
			ChartBars = new ChartBars(Bars);
			BarBrushes = new BrushSeries(this);
			CandleOutlineBrushes = new BrushSeries(this);
		}

		/// <summary>The primary bars as shown on the chart.</summary>
		public ChartBars ChartBars { get; internal set; }

		/// <summary>The chart the indicator is on (null when not on a chart).</summary>
		public ChartControl ChartControl { get; internal set; }

		/// <summary>WPF elements the script lays over the chart; it adds and removes them on the chart's thread.</summary>
		public System.Collections.ObjectModel.ObservableCollection<System.Windows.FrameworkElement> UserControlCollection { get; } = new System.Collections.ObjectModel.ObservableCollection<System.Windows.FrameworkElement>();

		/// <summary>The scale of the indicator's panel (its panel is ChartScale.ChartPanel).</summary>
		public ChartScale ChartScale { get; internal set; }

		/// <summary>The Direct2D target of the chart (null while there is no device).</summary>
		public SharpDX.Direct2D1.RenderTarget RenderTarget { get; internal set; }

		/// <summary>True when drawn over the price bars rather than in a panel of its own.</summary>
		public bool IsOverlay { get; set; }

		public bool IsVisible { get; set; }

		public ScaleJustification ScaleJustification { get; set; }

		/// <summary>The value range the indicator wants its scale to show (set in OnCalculateMinMax).</summary>
		public double MinValue { get; set; }

		public double MaxValue { get; set; }

		/// <summary>Fill brush per bar.</summary>
		public BrushSeries BarBrushes { get; private set; }

		/// <summary>Outline brush per bar.</summary>
		public BrushSeries CandleOutlineBrushes { get; private set; }

		/// <summary>Called before each render to set MinValue/MaxValue for the visible bars. The stand-in has no plots to
		/// measure, so by default the range is left as it is.</summary>
		public virtual void OnCalculateMinMax() { }

		protected virtual void OnRender(ChartControl chartControl, ChartScale chartScale) { }

		/// <summary>Called when RenderTarget has changed, so device resources can be made again.</summary>
		public virtual void OnRenderTargetChanged() { }

		internal bool hostRenderTargetSet;

		internal void HostRender(ChartControl chartControl, ChartScale chartScale) { OnRender(chartControl, chartScale); }
	}
}

namespace NinjaTrader.NinjaScript
{
	using NinjaTrader.NinjaScript.Indicators;

	/// <summary>The platform's part, for a program that drives a script without the platform: states, bars, market data,
	/// depth and rendering.</summary>
	public static class NinjaScriptHost
	{
		/// <summary>Sets the state and calls OnStateChange. The platform goes SetDefaults, Configure, DataLoaded, Historical,
		/// Realtime, Terminated.</summary>
		public static void SetState(NinjaScriptBase script, State state)
		{
			script.State = state;
			script.HostStateChange();
		}

		/// <summary>Puts the indicator on a chart: instrument, chart control and the scale of its panel. The indicator's bars are
		/// added to the chart's BarsArray when missing.</summary>
		public static void Attach(Indicator indicator, Instrument instrument, ChartControl chartControl, ChartScale chartScale)
		{
			indicator.Instrument = instrument;
			indicator.ChartControl = chartControl;
			indicator.ChartScale = chartScale;
			if (chartControl != null && !chartControl.BarsArray.Contains(indicator.ChartBars))
				chartControl.BarsArray.Add(indicator.ChartBars);
		}

		/// <summary>Adds a bar, makes it the current bar (first tick) and calls OnBarUpdate. On a chart the visible range
		/// follows the last bar.</summary>
		public static void AddBar(NinjaScriptBase script, DateTime time, double open, double high, double low, double close, long volume)
		{
			script.Bars.Add(time, open, high, low, close, volume);
			int current = script.Bars.Count - 1;
			script.CurrentBar = current;
			script.CurrentBars[0] = current;
			script.Bars.CurrentBar = current;
			script.BarsInProgress = 0;
			script.IsFirstTickOfBar = true;
			var indicator = script as Indicator;
			if (indicator != null && indicator.ChartBars != null)
			{
				ChartBars chartBars = indicator.ChartBars;
				chartBars.ToIndex = current;
				ChartControl chartControl = indicator.ChartControl;
				int visible = chartControl == null || chartControl.Properties.BarDistance <= 0
					? current + 1
					: Math.Max(1, (int)((chartControl.CanvasRight - chartControl.CanvasLeft) / chartControl.Properties.BarDistance));
				chartBars.FromIndex = Math.Max(0, current - visible + 1);
				if (time.Date > chartBars.Properties.To)
					chartBars.Properties.To = time.Date;
			}
			script.HostBarUpdate();
		}

		/// <summary>A trade on the current bar (real time, OnEachTick): updates its close/high/low/volume and calls OnBarUpdate.</summary>
		public static void UpdateBar(NinjaScriptBase script, double price, long volume)
		{
			if (script.Bars.Count == 0)
				return;
			script.Bars.UpdateLast(price, volume);
			script.IsFirstTickOfBar = false;
			script.HostBarUpdate();
		}

		/// <summary>Calls OnMarketData with a level I item.</summary>
		public static void MarketData(NinjaScriptBase script, MarketDataType type, double price, long volume, DateTime time, double bid, double ask)
		{
			script.HostMarketData(new MarketDataEventArgs(type, price, volume, time, bid, ask));
		}

		/// <summary>Calls OnMarketDepth with a level II change.</summary>
		public static void MarketDepth(NinjaScriptBase script, MarketDataType type, Operation operation, int position, double price,
			long volume, string marketMaker, DateTime time, bool isReset = false)
		{
			script.HostMarketDepth(new MarketDepthEventArgs(type, operation, position, price, volume, marketMaker, time, isReset));
		}

		/// <summary>Renders one frame: sets the chart objects, hands a changed render target (may be null: no device) to the
		/// bar style and axis pen and calls OnRenderTargetChanged (also on the first frame), then OnCalculateMinMax and, when visible, OnRender.</summary>
		public static void Render(Indicator indicator, ChartControl chartControl, ChartScale chartScale, SharpDX.Direct2D1.RenderTarget renderTarget = null)
		{
			indicator.ChartControl = chartControl;
			indicator.ChartScale = chartScale;
			if (!indicator.hostRenderTargetSet || !ReferenceEquals(indicator.RenderTarget, renderTarget))
			{
				indicator.hostRenderTargetSet = true;
				indicator.RenderTarget = renderTarget;
				indicator.ChartBars.Properties.ChartStyle.RenderTarget = renderTarget;
				if (chartControl != null && chartControl.Properties.AxisPen != null)
					chartControl.Properties.AxisPen.RenderTarget = renderTarget;
				indicator.OnRenderTargetChanged();
			}
			indicator.OnCalculateMinMax();
			if (indicator.IsVisible)
				indicator.HostRender(chartControl, chartScale);
		}
	}
}
