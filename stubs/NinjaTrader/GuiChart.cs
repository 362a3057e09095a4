// Stand-in for the charting platform (NinjaTrader.Gui.Chart), which can't be had here: chart window, control, panels, scale, bars.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using NinjaTrader.Data;
using D2D = SharpDX.Direct2D1;

namespace NinjaTrader.Gui.Chart
{
	/// <summary>Side of the panel a price scale sits on (Right is the default an indicator has).</summary>
	public enum ScaleJustification
	{
		Right,
	}

	/// <summary>The chart window.</summary>
	public class Chart : Window
	{
		/// <summary>The chart window's toolbar items; indicators add their buttons here.</summary>
		public System.Collections.ObjectModel.ObservableCollection<object> MainMenu { get; } = new System.Collections.ObjectModel.ObservableCollection<object>();
	}

	/// <summary>Look of the chart control: right margin behind the last bar, distance between bars, colours, axis pen.</summary>
	public class ChartControlProperties
	{
		public ChartControlProperties()
		{
			BarMarginRight = 8;
			BarDistance = 8f;
			ChartBackground = Brushes.White;
			ChartText = Brushes.Black;
			AxisPen = new Stroke(Brushes.Black);
		}

		/// <summary>Pixels between the canvas' right edge and the centre of the last visible bar.</summary>
		public int BarMarginRight { get; set; }

		/// <summary>Pixels from one bar's centre to the next.</summary>
		public float BarDistance { get; set; }

		public Brush ChartBackground { get; set; }

		public Brush ChartText { get; set; }

		public Stroke AxisPen { get; set; }
	}

	/// <summary>The chart's drawing surface. Bars are laid out right-aligned: the last visible bar (ChartBars.ToIndex) is centred
	/// at CanvasRight - Properties.BarMarginRight, and each earlier bar Properties.BarDistance pixels to its left.</summary>
	public class ChartControl : FrameworkElement
	{
		public ChartControl()
		{
			Properties = new ChartControlProperties();
			BarWidth = 3;
			CanvasLeft = 0;
			CanvasRight = 800;
			BarsArray = new List<ChartBars>();
		}

		public ChartControlProperties Properties { get; private set; }

		private Chart ownerChart;

		/// <summary>The chart window that holds this control (null when it stands alone). Setting it puts the control in the
		/// window, so Window.GetWindow(Parent) finds the chart as on the platform.</summary>
		public Chart OwnerChart
		{
			get { return ownerChart; }
			set
			{
				ownerChart = value;
				if (value != null && value.Content != this)
					value.Content = this;
			}
		}

		/// <summary>Width of one bar's body in pixels.</summary>
		public double BarWidth { get; set; }

		public int CanvasLeft { get; set; }

		public int CanvasRight { get; set; }

		/// <summary>The bar series shown on the chart; the first is the primary one.</summary>
		public List<ChartBars> BarsArray { get; private set; }

		/// <summary>X of the centre of a bar.</summary>
		public int GetXByBarIndex(ChartBars chartBars, int barIndex)
		{
			int toIndex = chartBars == null ? barIndex : chartBars.ToIndex;
			return CanvasRight - Properties.BarMarginRight - (int)Math.Round((toIndex - barIndex) * Properties.BarDistance);
		}

		/// <summary>X of the bar that holds the time (the first bar at or after it) on the primary bars.</summary>
		public int GetXByTime(DateTime time)
		{
			ChartBars chartBars = BarsArray.Count > 0 ? BarsArray[0] : null;
			if (chartBars == null || chartBars.Bars == null || chartBars.Count == 0)
				return CanvasRight - Properties.BarMarginRight;
			return GetXByBarIndex(chartBars, chartBars.Bars.GetBar(time));
		}

		/// <summary>Time of the primary bar under x (clamped to the bars that exist); DateTime.MinValue without bars.</summary>
		public DateTime GetTimeByX(int x)
		{
			ChartBars chartBars = BarsArray.Count > 0 ? BarsArray[0] : null;
			if (chartBars == null || chartBars.Bars == null || chartBars.Count == 0)
				return DateTime.MinValue;
			int index = Math.Max(0, Math.Min(chartBars.Count - 1, chartBars.GetBarIdxByX(this, x)));
			return chartBars.Bars.GetTime(index);
		}
	}

	/// <summary>A panel of the chart: its rectangle in the control and the value range it shows.</summary>
	public class ChartPanel
	{
		public ChartPanel(int x, int y, int w, int h)
		{
			X = x;
			Y = y;
			W = w;
			H = h;
		}

		public int X { get; set; }
		public int Y { get; set; }
		public int W { get; set; }
		public int H { get; set; }

		public double MaxValue { get; set; }
	}

	/// <summary>The value axis of a panel: value &lt;-&gt; y, MaxValue at the panel's top (Y) and MinValue at its bottom (Y + H).
	/// Setting MaxValue sets the panel's too.</summary>
	public class ChartScale
	{
		private double minValue, maxValue;

		public ChartScale(ChartPanel chartPanel, double minValue, double maxValue)
		{
			ChartPanel = chartPanel;
			MinValue = minValue;
			MaxValue = maxValue;
		}

		/// <summary>The panel this scale belongs to.</summary>
		public ChartPanel ChartPanel { get; private set; }

		public double MinValue
		{
			get { return minValue; }
			set { minValue = value; }
		}

		public double MaxValue
		{
			get { return maxValue; }
			set { maxValue = value; if (ChartPanel != null) ChartPanel.MaxValue = value; }
		}

		public double MaxMinusMin { get { return maxValue - minValue; } }

		/// <summary>Height of the scale in pixels (the panel's).</summary>
		public int Height { get { return ChartPanel == null ? 0 : ChartPanel.H; } }

		public int GetYByValue(double value)
		{
			int top = ChartPanel == null ? 0 : ChartPanel.Y;
			double range = MaxMinusMin;
			if (range == 0 || double.IsNaN(range) || double.IsInfinity(range))
				return top + Height / 2;
			return top + (int)Math.Round(Height * (maxValue - value) / range);
		}

		public double GetValueByY(float y)
		{
			int top = ChartPanel == null ? 0 : ChartPanel.Y;
			if (Height == 0)
				return maxValue;
			return maxValue - (y - top) * MaxMinusMin / Height;
		}
	}

	/// <summary>Colours of the bars: up/down fills and the outline, with their Direct2D brushes for the current render target.</summary>
	public class ChartStyle
	{
		private D2D.RenderTarget renderTarget;

		public ChartStyle()
		{
			UpBrush = Brushes.LimeGreen;
			DownBrush = Brushes.Red;
			Stroke = new Stroke(Brushes.Black);
		}

		public Brush UpBrush { get; set; }
		public Brush DownBrush { get; set; }
		public Stroke Stroke { get; set; }

		public D2D.Brush UpBrushDX { get; private set; }
		public D2D.Brush DownBrushDX { get; private set; }

		/// <summary>Setting it (re)creates UpBrushDX, DownBrushDX and the Stroke's Direct2D resources; null releases them.</summary>
		public D2D.RenderTarget RenderTarget
		{
			get { return renderTarget; }
			set
			{
				renderTarget = value;
				if (UpBrushDX != null) { UpBrushDX.Dispose(); UpBrushDX = null; }
				if (DownBrushDX != null) { DownBrushDX.Dispose(); DownBrushDX = null; }
				UpBrushDX = UpBrush.ToDxBrush(value);
				DownBrushDX = DownBrush.ToDxBrush(value);
				if (Stroke != null)
					Stroke.RenderTarget = value;
			}
		}
	}

	/// <summary>Settings of a bar series on the chart: the last loaded date and the style.</summary>
	public class ChartBarsProperties
	{
		public ChartBarsProperties()
		{
			To = DateTime.Today;
			ChartStyle = new ChartStyle();
		}

		/// <summary>Last date loaded (the host moves it forward as bars are added).</summary>
		public DateTime To { get; set; }

		public ChartStyle ChartStyle { get; set; }
	}

	/// <summary>A bar series as shown on a chart: the bars, the visible index range and the display settings.</summary>
	public class ChartBars
	{
		public ChartBars(Bars bars)
		{
			Bars = bars;
			Properties = new ChartBarsProperties();
			FromIndex = 0;
			ToIndex = -1;
		}

		public Bars Bars { get; private set; }

		public int Count { get { return Bars == null ? 0 : Bars.Count; } }

		/// <summary>First visible bar index.</summary>
		public int FromIndex { get; set; }

		/// <summary>Last visible bar index.</summary>
		public int ToIndex { get; set; }

		public ChartBarsProperties Properties { get; private set; }

		/// <summary>Index of the bar whose slot holds x (may lie outside 0..Count-1).</summary>
		public int GetBarIdxByX(ChartControl chartControl, int x)
		{
			if (chartControl == null || chartControl.Properties.BarDistance <= 0)
				return ToIndex;
			double slots = (chartControl.CanvasRight - chartControl.Properties.BarMarginRight - x) / (double)chartControl.Properties.BarDistance;
			return ToIndex - (int)Math.Round(slots);
		}
	}
}
