#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;
using TelreVan.Licensing;
#endregion

namespace TelreVan.NT8
{
	/// <summary>
	/// Bridge between the platform's indicator and the project's IIndicator: it turns the platform
	/// lifecycle into the project's hooks, drives the MVC, wraps the platform members as __X, does the
	/// chart geometry and holds the licence gate shared by every indicator.
	/// </summary>
	[TypeConverter(typeof(CoreIndicatorTypeConverter))]
	[Browsable(false)]
	public abstract class CoreIndicator : Indicator, IIndicator, IChartHost, INotifyPropertyChanged
	{
		public static readonly string EXTRA_MSG_REPAIRDB = "Repair the historical database and reload the chart.";

		private static readonly ProductDescriptor[] productDescriptors = new[] {
			new ProductDescriptor { Id = (int) ProductFeatures.mzVolumeProfile, Name = "mzVolumeProfile" },
			new ProductDescriptor { Id = (int) ProductFeatures.mzFootprint, Name = "mzFootprint" },
			new ProductDescriptor { Id = (int) ProductFeatures.mzBigTrade, Name = "mzBigTrade" },
			new ProductDescriptor { Id = (int) ProductFeatures.mzMarketDepth, Name = "mzMarketDepth" },
			new ProductDescriptor { Id = (int) ProductFeatures.mzVolumeDelta, Name = "mzVolumeDelta" },
		};
		private static ProductFamilyLicensing licensing;
		private static readonly object licensingLock = new object();

		protected readonly object sync = new object();
		protected IIndicatorMVC indicatorMVC;
		protected SessionIterator sessionIterator;
		protected bool updatePlatformBarBrushes;
		protected bool showPopupInfo;
		private bool terminated;
		private bool workingTimeFilter;
		private TimeSpan startTime, stopTime = new TimeSpan(23, 59, 59);
		private bool optimizeRenderPerformance;
		private int maximalRenderMs = 100;
		private System.Windows.Forms.Integration.WindowsFormsHost popupHost;
		private const int PopupOffset = 16;

		public event PropertyChangedEventHandler PropertyChanged;

		#region Lifecycle
		protected override void OnStateChange()
		{
			try
			{
				switch (State)
				{
					case State.SetDefaults:
						SetDefaults();
						break;
					case State.DataLoaded:
						lock (licensingLock)
						{
							if (licensing == null)
								licensing = new ProductFamilyLicensing(productDescriptors, (int) ProductFeatures.mzVolumeProfile);
						}
						licensing.Validate();
						sessionIterator = new SessionIterator(Bars);
						Initialize();
						PropertyChanged += OnIndicatorPropertyChanged;
						break;
					case State.Historical:
						if (indicatorMVC != null)
						{
							indicatorMVC.InitializeControls();
							if (__Dispatcher != null && ChartControl != null)
								__Dispatcher.InvokeAsync(AttachEventHandlers);
						}
						OnStartup();
						break;
					case State.Realtime:
						indicatorMVC?.PrepareViewModel();
						indicatorMVC?.TryRefreshChart();
						break;
					case State.Terminated:
						terminated = true;
						PropertyChanged -= OnIndicatorPropertyChanged;
						IIndicatorMVC mvc = indicatorMVC;
						if (__Dispatcher != null && ChartControl != null)
							__Dispatcher.InvokeAsync(() => DetachEventHandlers(mvc));
						indicatorMVC?.OnTermination();
						DisposeUnmanagedGraphics();
						indicatorMVC?.Dispose();
						indicatorMVC = null;
						break;
				}
				StateChange(State);
			}
			catch (Exception ex)
			{
				HandleThrowExceptionAndTerminate(ex);
			}
		}

		protected override void OnBarUpdate()
		{
			try
			{
				lock (sync) BarUpdate();
			}
			catch (Exception ex)
			{
				HandleThrowExceptionAndTerminate(ex);
			}
		}

		protected override void OnRender(ChartControl chartControl, ChartScale chartScale)
		{
			try
			{
				Render(chartControl, chartScale);
			}
			catch (Exception ex)
			{
				HandleThrowException(ex);
			}
		}

		public override void OnRenderTargetChanged()
		{
			try
			{
				RenderTargetChanged();
			}
			catch (Exception ex)
			{
				HandleThrowException(ex);
			}
		}

		public override void OnCalculateMinMax()
		{
			base.OnCalculateMinMax();
			__CalculateMinMax();
		}

		protected virtual void SetDefaults()
		{
			Name = IndicatorName();
			Calculate = Calculate.OnEachTick;
			IsOverlay = true;
			showPopupInfo = true;
			updatePlatformBarBrushes = true;
		}

		public virtual void StateChange(State State) { }

		public virtual void Initialize()
		{
			FreezeCustomBrushes();
		}

		public virtual void OnStartup()
		{
			indicatorMVC?.OnStartup();
		}

		public virtual void BarUpdate() { }

		public virtual void Render(ChartControl chartControl, ChartScale chartScale) { }

		public virtual void RenderTargetChanged()
		{
			indicatorMVC?.RenderTargetChanged();
		}

		protected virtual void CreateUnmanagedGraphics() { }

		protected virtual void DisposeUnmanagedGraphics() { }

		/// <summary>
		/// Brushes shared with the render thread are frozen so WPF lets other threads read them.
		/// </summary>
		protected virtual void FreezeCustomBrushes()
		{
			foreach (var property in GetType().GetProperties().Where(p => typeof(System.Windows.Media.Brush).IsAssignableFrom(p.PropertyType) && p.CanRead && p.GetIndexParameters().Length == 0))
			{
				var brush = property.GetValue(this) as System.Windows.Media.Brush;
				if (brush != null && brush.CanFreeze && !brush.IsFrozen)
					brush.Freeze();
			}
		}

		public virtual void __CalculateMinMax()
		{
			indicatorMVC?.OnCalculateMinMax(ChartBars != null ? ChartBars.FromIndex : 0, ChartBars != null ? ChartBars.ToIndex : 0);
		}

		public virtual ChartMargin GetCustomChartRightMargin(ChartControl chartControl)
		{
			return new ChartMargin();
		}

		/// <summary>
		/// Widens the chart's right margin to what the indicator asks for and returns that request.
		/// </summary>
		protected virtual ChartMargin ControlMargin(ChartControl chartControl)
		{
			ChartMargin margin = GetCustomChartRightMargin(chartControl) ?? new ChartMargin();
			if (chartControl != null)
			{
				if (chartControl.Properties.BarMarginRight < margin.Min)
					chartControl.Properties.BarMarginRight = margin.Min;
			}
			return margin;
		}

		private void OnIndicatorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			lock (sync) indicatorMVC?.PropertyChangedEventHandler(sender, e);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public void OnMarketDepthExceptionWrapper(MarketDepthEventArgs e)
		{
			try
			{
				lock (sync)
				{
					if (State == State.Historical || State == State.Realtime) OnMarketDepthX(e);
				}
			}
			catch (Exception ex)
			{
				HandleThrowExceptionAndTerminate(ex);
			}
		}

		public virtual void OnMarketDepthX(MarketDepthEventArgs e)
		{
			if (IsWorking) indicatorMVC?.OnMarketDepth(e);
		}
		#endregion

		#region Settings
		[Browsable(false), XmlIgnore]
		public virtual string ProductName { get { return "TelreVan " + IndicatorName(); } }

		[Browsable(false), XmlIgnore]
		public string Version { get { return ProductFamilyLicensing.Version; } }

		public abstract string IndicatorName();

		public virtual string WarningString() { return string.Empty; }

		[Browsable(false), XmlIgnore]
		public IndicatorMode UsageMode { get { return IndicatorMode.Chart; } }

		/// <summary>
		/// The platform's visibility: a hidden indicator is not rendered.
		/// </summary>
		[Browsable(false), XmlIgnore]
		public bool Visible
		{
			get { return IsVisible; }
			set
			{
				if (IsVisible == value) return;
				IsVisible = value;
				OnPropertyChanged("Visible");
				ForceRefreshChart();
			}
		}

		[Display(Name = "Working time filter", GroupName = "Working time", Order = 0)]
		public bool WorkingTimeFilter
		{
			get { return workingTimeFilter; }
			set { workingTimeFilter = value; OnPropertyChanged("WorkingTimeFilter"); }
		}

		[Display(Name = "Start time", GroupName = "Working time", Order = 1)]
		[XmlIgnore]
		public TimeSpan StartTime
		{
			get { return startTime; }
			set { startTime = value; OnPropertyChanged("StartTime"); }
		}

		[Browsable(false)]
		public string StartTimeSerializable
		{
			get { return StartTime.ToString(); }
			set { StartTime = TimeSpan.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
		}

		[Display(Name = "Stop time", GroupName = "Working time", Order = 2)]
		[XmlIgnore]
		public TimeSpan StopTime
		{
			get { return stopTime; }
			set { stopTime = value; OnPropertyChanged("StopTime"); }
		}

		[Browsable(false)]
		public string StopTimeSerializable
		{
			get { return StopTime.ToString(); }
			set { StopTime = TimeSpan.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
		}

		[Browsable(false)]
		public virtual bool OptimizeRenderPerformance
		{
			get { return optimizeRenderPerformance; }
			set { optimizeRenderPerformance = value; OnPropertyChanged("OptimizeRenderPerformance"); }
		}

		[Browsable(false)]
		public virtual int MaximalRenderMs
		{
			get { return maximalRenderMs; }
			set { maximalRenderMs = value; OnPropertyChanged("MaximalRenderMs"); }
		}

		[Browsable(false), XmlIgnore]
		public bool ShowWarning { get; set; } = true;

		[Browsable(false), XmlIgnore]
		public bool SmoothRender { get; set; }

		[Browsable(false), XmlIgnore]
		public ModelIncrementRefresh ModelIncrementRefresh { get; set; }

		[Browsable(false), XmlIgnore]
		public ToolbarButtonDescriptor[] ToolbarButtons { get; set; }

		/// <summary>
		/// The chart's right margin: pixels between the end of the bars and the canvas' right edge.
		/// </summary>
		[Browsable(false), XmlIgnore]
		public int ChartRightMargin
		{
			get { return ChartControl != null ? ChartControl.Properties.BarMarginRight : 0; }
			set { if (ChartControl != null) ChartControl.Properties.BarMarginRight = value; }
		}
		#endregion

		#region State
		[Browsable(false), XmlIgnore]
		public IIndicatorMVC IndicatorMVC { get { return indicatorMVC; } }

		[Browsable(false), XmlIgnore]
		public object Sync { get { return sync; } }

		/// <summary>
		/// False once terminated, and outside the working time when the filter is on.
		/// </summary>
		[Browsable(false), XmlIgnore]
		public bool IsWorking
		{
			get
			{
				if (terminated) return false;
				if (!workingTimeFilter || CurrentBar < 0) return true;
				TimeSpan t = Time[0].TimeOfDay;
				return startTime <= stopTime ? (t >= startTime && t <= stopTime) : (t >= startTime || t <= stopTime);
			}
		}

		[Browsable(false), XmlIgnore] public bool IsRealtime { get { return State == State.Realtime; } }
		[Browsable(false), XmlIgnore] public bool IsOnBarClose { get { return Calculate == Calculate.OnBarClose; } }
		[Browsable(false), XmlIgnore] public bool IsHistoricalBidAsk { get { return false; } }
		[Browsable(false), XmlIgnore] public bool HasInstrument { get { return Instrument != null; } }
		[Browsable(false), XmlIgnore] public bool Is1TickChart { get { return Bars != null && Bars.BarsPeriod.BarsPeriodType == BarsPeriodType.Tick && Bars.BarsPeriod.Value == 1; } }
		[Browsable(false), XmlIgnore] public bool IsMinuteChart { get { return Bars != null && Bars.BarsPeriod.BarsPeriodType == BarsPeriodType.Minute; } }
		[Browsable(false), XmlIgnore] public bool HasPresentationControl { get { return ChartControl != null; } }
		[Browsable(false), XmlIgnore] public bool ShowHint { get { return State == State.Realtime || State == State.Historical; } }

		public bool CheckModelIncrementalRefresh(bool refreshEventOccured)
		{
			return refreshEventOccured || ModelIncrementRefresh == ModelIncrementRefresh.HistoricalRealtime
				|| (ModelIncrementRefresh == ModelIncrementRefresh.Realtime && State == State.Realtime);
		}

		public int ChartUID()
		{
			return ChartControl != null ? ChartControl.GetHashCode() : GetHashCode();
		}
		#endregion

		#region Licence
		/// <summary>
		/// True when a valid licence of a product the feature bits name covers them (0 = any product).
		/// </summary>
		public bool CheckLicense(int features)
		{
			ProductFamilyLicensing l = licensing;
			return l != null && l.CheckLicense(features == 0 ? productDescriptors : productDescriptors.Where(d => (d.Id & features) != 0).ToArray(), features);
		}

		[Browsable(false), XmlIgnore]
		public bool IsLicenseCheckerReady { get { return licensing != null && licensing.IsReady(); } }
		#endregion

		#region Platform wrappers
		[Browsable(false), XmlIgnore] public ISeries<double> __Close { get { return Close; } }
		[Browsable(false), XmlIgnore] public ISeries<double> __Volume { get { return Volume; } }
		[Browsable(false), XmlIgnore] public ISeries<DateTime> __Time { get { return Time; } }
		[Browsable(false), XmlIgnore] public Calculate __Calculate { get { return Calculate; } }
		[Browsable(false), XmlIgnore] public int __CurrentBar { get { return CurrentBar; } }
		[Browsable(false), XmlIgnore] public int[] __CurrentBars { get { return CurrentBars; } }
		[Browsable(false), XmlIgnore] public Bars __Bars { get { return Bars; } }
		[Browsable(false), XmlIgnore] public ChartBars __ChartBars { get { return ChartBars; } }
		[Browsable(false), XmlIgnore] public State __State { get { return State; } }
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.RenderTarget __RenderTarget { get { return RenderTarget; } }
		[Browsable(false), XmlIgnore] public bool __IsFirstTickOfBar { get { return IsFirstTickOfBar; } }
		[Browsable(false), XmlIgnore] public bool __IsFirstBarOfSession { get { return Bars != null && Bars.IsFirstBarOfSession; } }
		[Browsable(false), XmlIgnore] public int __BarsInProgress { get { return BarsInProgress; } }
		[Browsable(false), XmlIgnore] public bool __IsOverlay { get { return IsOverlay; } set { IsOverlay = value; } }
		[Browsable(false), XmlIgnore] public bool __IsVisible { get { return IsVisible; } }
		[Browsable(false), XmlIgnore] public bool __ShowPopupInfo { get { return showPopupInfo; } set { showPopupInfo = value; } }
		[Browsable(false), XmlIgnore] public Instrument __Instrument { get { return Instrument; } }
		[Browsable(false), XmlIgnore] public string __Name { get { return Name; } }
		[Browsable(false), XmlIgnore] public double __TickSize { get { return TickSize; } }
		[Browsable(false), XmlIgnore] public double __MinValue { get { return MinValue; } set { MinValue = value; } }
		[Browsable(false), XmlIgnore] public double __MaxValue { get { return MaxValue; } set { MaxValue = value; } }
		[Browsable(false), XmlIgnore] public ChartControl __ChartControl { get { return ChartControl; } }
		[Browsable(false), XmlIgnore] public ChartScale __ChartScale { get { return ChartScale; } }
		[Browsable(false), XmlIgnore] public ScaleJustification __ScaleJustification { get { return ScaleJustification; } }
		[Browsable(false), XmlIgnore] public ChartPanel __ChartPanel { get { return GetChartPanel(); } }
		[Browsable(false), XmlIgnore] public BrushSeries __BarBrushes { get { return BarBrushes; } }
		[Browsable(false), XmlIgnore] public BrushSeries __CandleOutlineBrushes { get { return CandleOutlineBrushes; } }
		[Browsable(false), XmlIgnore] public System.Windows.Threading.Dispatcher __Dispatcher { get { return Dispatcher; } }

		public void __Alert(string id, Priority priority, string message, string soundLocation, int rearmSeconds, System.Windows.Media.Brush backBrush, System.Windows.Media.Brush forBrush)
		{
			Alert(id, priority, message, soundLocation, rearmSeconds, backBrush, forBrush);
		}

		public void __Print(string str)
		{
			Print(str);
		}
		#endregion

		#region Chart geometry
		public ChartPanel GetChartPanel()
		{
			return ChartScale != null ? ChartScale.ChartPanel : null;
		}

		public ChartControl GetChartControl()
		{
			return ChartControl;
		}

		public double RoundToTickSize(double price)
		{
			return Instrument != null ? Instrument.MasterInstrument.RoundToTickSize(price) : price;
		}

		public int Compare(double price1, double price2)
		{
			return RoundToTickSize(price1).ApproxCompare(RoundToTickSize(price2));
		}

		public float GetBarWidth() { return ChartControl != null ? (float) ChartControl.BarWidth : 0; }

		public void SetBarWidth(double value) { if (ChartControl != null) ChartControl.BarWidth = value; }

		public float GetBarSpace() { return ChartControl != null ? ChartControl.Properties.BarDistance : 0; }

		public void SetBarSpace(float value) { if (ChartControl != null) ChartControl.Properties.BarDistance = value; }

		public int GetCanvasRight() { return ChartControl != null ? (int) ChartControl.CanvasRight : 0; }

		public int GetChartLeft() { ChartPanel p = GetChartPanel(); return p != null ? p.X : 0; }

		/// <summary>
		/// Where the bars end and the right margin begins.
		/// </summary>
		public int GetChartRight() { return GetCanvasRight() - ChartRightMargin; }

		public System.Drawing.RectangleF GetChartBounds()
		{
			ChartPanel p = GetChartPanel();
			return p != null ? new System.Drawing.RectangleF(p.X, p.Y, p.W, p.H) : System.Drawing.RectangleF.Empty;
		}

		public int GetBarIdXByTime(DateTime time) { return Bars != null ? Bars.GetBar(time) : -1; }

		public int GetXByTime(DateTime time) { return ChartControl != null ? ChartControl.GetXByTime(time) : 0; }

		public DateTime GetTimeByX(int x) { return ChartControl != null ? ChartControl.GetTimeByX(x) : DateTime.MinValue; }

		public int GetBarIdxByX(float X)
		{
			bool onMargin;
			return GetBarIdxByX(X, out onMargin);
		}

		public int GetBarIdxByX(float X, out bool onMargin)
		{
			onMargin = ChartControl != null && X > ChartControl.CanvasRight - ChartRightMargin;
			return ChartControl != null && ChartBars != null ? ChartBars.GetBarIdxByX(ChartControl, (int) X) : -1;
		}

		public float GetXByBarIdx(int idx) { return ChartControl != null ? ChartControl.GetXByBarIndex(ChartBars, idx) : 0; }

		public DateTime GetBarTime(int idx) { return Bars.GetTime(idx); }

		public double GetBarHigh(int idx) { return Bars.GetHigh(idx); }

		public double GetBarLow(int idx) { return Bars.GetLow(idx); }

		public double GetValueByY(int y) { return ChartScale != null ? ChartScale.GetValueByY(y) : 0; }

		public float GetYByPrice(double price) { return ChartScale != null ? ChartScale.GetYByValue(price) : 0; }

		public float GetTickHeight() { return ChartScale != null ? (float) Math.Abs(ChartScale.GetYByValue(0) - ChartScale.GetYByValue(TickSize)) : 0; }

		public float GetVerticalScale() { return ChartScale != null ? (float) ChartScale.MaxMinusMin : 0; }

		/// <summary>
		/// y0/y1 are the ys of the two prices; the result is the distance between them.
		/// </summary>
		public float GetYsByPrice(double price0, double price1, out float y0, out float y1)
		{
			y0 = GetYByPrice(price0);
			y1 = GetYByPrice(price1);
			return Math.Abs(y1 - y0);
		}

		/// <summary>
		/// The band of one tick below the price: y0 at the price, y1 a tick lower; the result is its height.
		/// </summary>
		public float GetYsByPricePerTick(double price0, out float y0, out float y1)
		{
			return GetYsByPrice(price0, price0 - TickSize, out y0, out y1);
		}

		/// <summary>
		/// The band of one tick centred on the price, top (y0) first; the result is its height.
		/// </summary>
		public float GetYsAroundPrice(double price0, out float y0, out float y1)
		{
			return GetYsByPrice(price0 + TickSize / 2, price0 - TickSize / 2, out y0, out y1);
		}

		public float GetYsAroundPrices(double high, double low, out float yHigh, out float yLow)
		{
			return GetYsByPrice(high + TickSize / 2, low - TickSize / 2, out yHigh, out yLow);
		}

		public int WarningOffset(ChartScale chartScale)
		{
			return 20;
		}
		#endregion

		#region Chart interaction
		public void AttachEventHandlers()
		{
			if (ChartControl == null || indicatorMVC == null) return;
			ChartControl.MouseMove += indicatorMVC.OnMouseMove;
			ChartControl.PreviewMouseLeftButtonDown += indicatorMVC.OnMouseDown;
			ChartControl.PreviewMouseLeftButtonUp += indicatorMVC.OnMouseUp;
			ChartControl.PreviewMouseLeftButtonDown += OnChartMouseDown;
			ChartControl.PreviewKeyDown += indicatorMVC.OnKeyDown;
			ChartControl.PreviewKeyUp += indicatorMVC.OnKeyUp;
			if (ToolbarButtons != null && ChartControl.OwnerChart != null)
				foreach (ToolbarButtonDescriptor button in ToolbarButtons)
				{
					button.CreateButton(System.Windows.Media.Brushes.Black);
					ChartControl.OwnerChart.MainMenu.Add(button.Button);
				}
			HostPopup(indicatorMVC.PopupControl);
		}

		/// <summary>
		/// Lays the MVC's hover popup over the chart: the host takes the label's place (chart pixels), moved PopupOffset right
		/// and down so that the chart under the cursor keeps the mouse, and its visibility; the label sits at the host's origin.
		/// </summary>
		private void HostPopup(System.Windows.Forms.Label popup)
		{
			if (popup == null) return;
			var host = popupHost = new System.Windows.Forms.Integration.WindowsFormsHost { Child = popup, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Top, Visibility = System.Windows.Visibility.Collapsed };
			popup.LocationChanged += (s, e) =>
			{
				if (popup.Location.IsEmpty) return;
				host.Margin = new System.Windows.Thickness(popup.Left + PopupOffset, popup.Top + PopupOffset, 0, 0);
				popup.Location = System.Drawing.Point.Empty;
			};
			popup.VisibleChanged += (s, e) =>
			{
				var visibility = popup.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
				host.Dispatcher.InvokeAsync(() => host.Visibility = visibility);
			};
			UserControlCollection.Add(host);
		}

		public void DetachEventHandlers()
		{
			DetachEventHandlers(indicatorMVC);
		}

		/// <summary>
		/// Detaches the handlers of the MVC that was attached; at termination it is already gone from indicatorMVC.
		/// </summary>
		private void DetachEventHandlers(IIndicatorMVC mvc)
		{
			if (ChartControl == null || mvc == null) return;
			ChartControl.MouseMove -= mvc.OnMouseMove;
			ChartControl.PreviewMouseLeftButtonDown -= mvc.OnMouseDown;
			ChartControl.PreviewMouseLeftButtonUp -= mvc.OnMouseUp;
			ChartControl.PreviewMouseLeftButtonDown -= OnChartMouseDown;
			ChartControl.PreviewKeyDown -= mvc.OnKeyDown;
			ChartControl.PreviewKeyUp -= mvc.OnKeyUp;
			if (ToolbarButtons != null && ChartControl.OwnerChart != null)
				foreach (ToolbarButtonDescriptor button in ToolbarButtons)
					if (button.Button != null) ChartControl.OwnerChart.MainMenu.Remove(button.Button);
			if (popupHost != null)
			{
				UserControlCollection.Remove(popupHost);
				popupHost.Dispose();
				popupHost = null;
			}
		}

		private void OnChartMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (e.ClickCount == 2) indicatorMVC?.OnMouseDoubleClick(sender, e);
		}

		/// <summary>
		/// Repaints the chart through its dispatcher, so timer threads may call it.
		/// </summary>
		public void ForceRefreshChart() { ChartControl c = ChartControl; c?.Dispatcher.InvokeAsync(c.InvalidateVisual); }

		public void InvalidateChartVisual() { ForceRefreshChart(); }

		public void RefreshChart() { ForceRefreshChart(); }
		#endregion

		#region Messages and logging
		public void ShowMessage(string text, System.Windows.MessageBoxImage icon)
		{
			NTMessageBox.Show(text, ProductName, icon);
		}

		public void LogInformation(string message) { Print(message); }

		public void LogWarning(string message) { Print("Warning: " + message); }

		public void LogAlert(string message) { Print("Alert: " + message); }

		public void LogError(string str) { Print("Error: " + str); }

		public void LogException(Exception e) { LogError(IndicatorName() + ": " + e); }

		public void LogNinjaException(Exception e, string extraMessage)
		{
			LogError(IndicatorName() + ": " + e.Message + " " + extraMessage);
		}

		public void HandleThrowException(Exception e)
		{
			LogException(e);
		}

		/// <summary>
		/// Logs the failure and stops the indicator: IsWorking is false from here on.
		/// </summary>
		public void HandleThrowExceptionAndTerminate(Exception e)
		{
			terminated = true;
			LogException(e);
		}

		public virtual void Notify(QuoteEventArgs e) { }

		public virtual void Notify(ExecutionEventArgs e) { }

		public virtual void Notify(Trade trade) { }

		public virtual void Notify(Notification n) { }
		#endregion
	}
}
