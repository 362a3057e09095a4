/*
 * Runs the indicator on a chart. Initialize builds the MarketDepthMVC that holds the order book,
 * OnStartup forces per-tick calculation, and each BarUpdate forwards the latest price, volume and
 * time to the MVC, while depth events go through a wrapper. When the render target changes, the DX
 * brushes are disposed and rebuilt from the WPF settings and each stroke is bound to the new
 * target. In realtime, Render packs those brushes, the saturation presets, the color modes and the
 * panel bounds into MarketDepthRenderArgs for the MVC to draw. The right chart margin follows the
 * MVC's width, and Notify raises a sound alert for large depth quotes.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using SharpDX.Direct2D1;
using NinjaTrader.Core;
using NinjaTrader.NinjaScript;

#endregion
namespace TelreVan.NT8 {
    [CategoryOrder("Common", 10)]
	[CategoryOrder("Realtime DOM", 15)]
	[CategoryOrder("Liquidity migration", 25)]
	[CategoryOrder("Imbalance", 30)]
	[CategoryOrder("Notifications", 35)]
	[CategoryOrder("Historical DOM", 20)]
	
    [BrowsableCategory("Orderflow", false)]
	public partial class mzMarketDepth : LevelsIndicator, IIndicator, IMarketDepthIndicator, ITickIndicator {
		/// <summary>
		/// The upper bound used by CheckMaxMarketDepth; it is hidden from the grid and left out of
		/// saved settings.
		/// </summary>
		[Browsable(false), XmlIgnore]
		public static readonly int  MAX_MARKETDEPTH = 1000;

		/// <summary>
		/// These Direct2D copies of the WPF colors are made for the current RenderTarget in
		/// CreateUnmanagedGraphics, then disposed and set to null in DisposeUnmanagedGraphics, so
		/// they are null until a render target exists.
		/// </summary>
		private SharpDX.Direct2D1.Brush m_BidBaseBrushDX;
		private SharpDX.Direct2D1.Brush m_AskBaseBrushDX;
		private SharpDX.Direct2D1.Brush m_BidAboveExpectedBrushDX;
		private SharpDX.Direct2D1.Brush m_AskAboveExpectedBrushDX;
		private SharpDX.Direct2D1.Brush m_LevelIIImbalanceBidBrushDX;
		private SharpDX.Direct2D1.Brush m_LevelIIImbalanceAskBrushDX;

		// Public properties

		[Browsable(false), XmlIgnore] public bool ShowRealtimeOrderBook {
			// A write-only switch that turns all three realtime ladder parts on or off in one
			// assignment.
			set
			{
				ShowLevelIIHistogram = ShowLevelIIVolumes = ShowCumulativeLevelII = value;
			}
		}

		// ColorRender

		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush BidBaseBrushDx { get { return m_BidBaseBrushDX; } }
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush AskBaseBrushDx { get { return m_AskBaseBrushDX; } }
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush BidAboveExpectedBrushDx { get { return m_BidAboveExpectedBrushDX; } }
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush AskAboveExpectedBrushDx { get { return m_AskAboveExpectedBrushDX; } }

		// ImbalanceRender
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush LevelIIImbalanceBidBrushDx { get { return m_LevelIIImbalanceBidBrushDX; } }
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush LevelIIImbalanceAskBrushDx { get { return m_LevelIIImbalanceAskBrushDX; } }

		// Liquidity migration
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush LiquidityMigrationPlotsBackgroundBrushDx { get; private set; }
		/// <summary>
		/// Replaced by CreateUnmanagedGraphics and disposed and set to null by
		/// DisposeUnmanagedGraphics.
		/// </summary>
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush LiquidityMigrationPlotsUpBrushDx { get; private set; }
		[Browsable(false), XmlIgnore] public SharpDX.Direct2D1.Brush LiquidityMigrationPlotsDownBrushDx { get; private set; }
		
		public override void Initialize() {
			base.Initialize();
			// The MVC is created after base.Initialize, with the bid and ask text brushes as they
			// stand at that moment.
			indicatorMVC = new MarketDepthMVC(this, AskVolumeTextBrush, BidVolumeTextBrush);
		}

		public override void OnStartup() {
			base.OnStartup();
			// Calculating on each tick makes BarUpdate run for every incoming update, not once per
			// bar close.
			if (Calculate != Calculate.OnEachTick)
				Calculate = Calculate.OnEachTick;
		}
		
		public override bool NoTickReplayHistoricalSupport() {
			return false;
		}
		
		public override void BarUpdate() {
			base.BarUpdate();

			// Nothing is forwarded until IsWorking is true and Initialize has created the MVC.
			if (IsWorking && indicatorMVC != null) {
				DateTime t = DateTime.MinValue;

				try
				{
					// Reading Time[0] can throw when bars are missing or wrong; the error is
					// logged with the repair hint and this update is skipped.
					t = Time[0];
				}
				catch (Exception ex)
				{
					LogNinjaException(ex, CoreIndicator.EXTRA_MSG_REPAIRDB);
					return; /// it means missing or wrong bars for common database
				}

				// Side is NA because the bar series carries no trade side, and Volume[0] is
				// narrowed to int.
				indicatorMVC.OnExecution(new PlatformExecutionEventArgs {
					BarIdx = CurrentBar,
					Price = Close[0],
					Time = t,
					TickVolume = (int) Volume[0],
					Side = TradeSide.NA,
					FirstTickOfBar = mainDataSeriesFirstTickOfBar
				});

				// The flag is cleared after forwarding, so later calls pass FirstTickOfBar as
				// false.
				mainDataSeriesFirstTickOfBar = false;
			}
		}

		/// <summary>
		/// Left empty; price and volume reach the MVC through BarUpdate instead.
		/// </summary>
		protected override void OnMarketData(MarketDataEventArgs e)
		{
		}

		protected override void OnMarketDepth(MarketDepthEventArgs e)
		{
			// Each depth event is passed unchanged to OnMarketDepthExceptionWrapper.
			OnMarketDepthExceptionWrapper(e);
		}

		public override void Render(ChartControl chartControl, ChartScale chartScale) {
			// Drawing happens only while the indicator is visible and in State.Realtime; any other
			// state draws nothing here.
			if (Visible && State == State.Realtime) {
				base.Render(chartControl, chartScale);

				if (CheckLicense(8)) {
					// With LevelIIControlMargin on, the margin is adjusted before the panel bounds are
					// read, so the bounds below reflect it.
					if (LevelIIControlMargin)
						ControlMargin(chartControl);

					// Presets are 1-based in the settings and 0-based in Helper.SaturationPreset,
					// so preset 3 reads entry 2; the realtime and historical args below differ
					// only in preset and color mode.
					var panel = GetChartPanel();

					/// OrderBook
					ColorRenderArgs realtimeOrderBookArgs = new ColorRenderArgs {
						BidBrush = BidBaseBrush,
						AskBrush = AskBaseBrush,
						BidExtremalBrush = BidAboveExpectedBrush,
						AskExtremalBrush = AskAboveExpectedBrush,
						BidBrushDx = BidBaseBrushDx,
						AskBrushDx = AskBaseBrushDx,
						BidExtremalBrushDx = BidAboveExpectedBrushDx,
						AskExtremalBrushDx = AskAboveExpectedBrushDx,
						MinAlpha = (byte) Helper.SaturationPreset[LevelIISaturationPresetNumber - 1].MinAlpha,
						MaxAlpha = (byte) Helper.SaturationPreset[LevelIISaturationPresetNumber - 1].MaxAlpha,
						ColorFunctionDx = Helper.GetColorFunctionDx(this.LevelIIColorMode, false),
					};


					/// HistoricalOrderBook
					ColorRenderArgs historicalOrderBookArgs = new ColorRenderArgs {
						BidBrush = BidBaseBrush,
						AskBrush = AskBaseBrush,
						BidExtremalBrush = BidAboveExpectedBrush,
						AskExtremalBrush = AskAboveExpectedBrush,
						BidBrushDx = BidBaseBrushDx,
						AskBrushDx = AskBaseBrushDx,
						BidExtremalBrushDx = BidAboveExpectedBrushDx,
						AskExtremalBrushDx = AskAboveExpectedBrushDx,
						MinAlpha = (byte) Helper.SaturationPreset[SaturationPresetNumber - 1].MinAlpha,
						MaxAlpha = (byte) Helper.SaturationPreset[SaturationPresetNumber - 1].MaxAlpha,
						ColorFunctionDx = Helper.GetColorFunctionDx(this.ColorMode, false),
					};

					// The width excludes the bar right margin; for example, a 1000 px panel with a
					// 200 px margin gives 800 px. The adjusted indices start out equal to the
					// visible bar range.
					MarketDepthRenderArgs args = new MarketDepthRenderArgs {
						Bounds = new System.Drawing.Rectangle(
							panel.X,
							panel.Y,
							panel.W - chartControl.Properties.BarMarginRight,
							panel.H),
						BoundsDx = new SharpDX.RectangleF(
							panel.X,
							panel.Y,
							panel.W - chartControl.Properties.BarMarginRight,
							panel.H),
						CanvasRight = GetCanvasRight(),
						ChartRightMargin = ChartRightMargin,
						FromIndex = base.ChartBars.FromIndex,
						FromIndexAdjusted = base.ChartBars.FromIndex,
						ToIndex = base.ChartBars.ToIndex,
						ToIndexAdjusted = base.ChartBars.ToIndex,
						Presentation = new Presentation {
							ChartControl = chartControl,
							ChartScale = chartScale,
							ChartPanel = panel,
							RenderTarget = RenderTarget,
						},
					};
					// Both arrays are indexed by the MVC's REALTIME_DOM and HISTORICAL_DOM slots,
					// pairing each color set with its own extremal flag.
					args.ColorRender[MarketDepthMVC.REALTIME_DOM] = realtimeOrderBookArgs;
					args.ColorRender[MarketDepthMVC.HISTORICAL_DOM] = historicalOrderBookArgs;
					args.CodeExtremal[MarketDepthMVC.REALTIME_DOM] = CodeExtremeVolume;
					args.CodeExtremal[MarketDepthMVC.HISTORICAL_DOM] = HistoricalDOMCodeExtremeVolume;
					IndicatorMVC.Render(args);
					
					// Base rendering runs again after the MVC has drawn, as well as once before
					// it.
					base.Render(chartControl, chartScale);
				}
			}
		}
		
		public override ChartMargin GetCustomChartRightMargin(ChartControl chartControl) {
			// Min is the MVC's current width when any realtime ladder part is shown and 0
			// otherwise; with no MVC the method returns null.
			if (IndicatorMVC != null)
				return new ChartMargin
				{
					Min = (!ShowLevelIIHistogram && !ShowLevelIIVolumes && !ShowCumulativeLevelII ? 0 : (int) ((MarketDepthMVC)IndicatorMVC).Width),
					Max = 0,
				};
			else
				return null;
		}		
		
		public override void RenderTargetChanged() {
			if (RenderTarget != null) {
				// The old DX brushes belong to the previous target, so they are disposed before
				// new ones are created on this one.
				DisposeUnmanagedGraphics();
				CreateUnmanagedGraphics();

				AskImbalanceStroke.RenderTarget = RenderTarget;
				BidImbalanceStroke.RenderTarget = RenderTarget;
				NoImbalanceStroke.RenderTarget = RenderTarget;
				LevelIILadderBorderStroke.RenderTarget = RenderTarget;
				LevelIICumulativeBidStroke.RenderTarget = RenderTarget;
				LevelIICumulativeAskStroke.RenderTarget = RenderTarget;
				LiquidityMigrationPlotsBidUpStroke.RenderTarget = RenderTarget;
				LiquidityMigrationPlotsOfferDownStroke.RenderTarget = RenderTarget;

				// The MVC is told last, after this class's brushes and strokes are bound to the
				// new target.
				if (IndicatorMVC != null) {
					((MarketDepthMVC) IndicatorMVC).RenderTargetChanged();
				}
			}
		}

		protected override void CreateUnmanagedGraphics() {
			m_BidBaseBrushDX = BidBaseBrush.ToDxBrush(RenderTarget);
			m_AskBaseBrushDX = AskBaseBrush.ToDxBrush(RenderTarget);

			m_BidAboveExpectedBrushDX = BidAboveExpectedBrush.ToDxBrush(RenderTarget);
			m_AskAboveExpectedBrushDX = AskAboveExpectedBrush.ToDxBrush(RenderTarget);
			
			m_LevelIIImbalanceBidBrushDX = LevelIIImbalanceBidBrush.ToDxBrush(RenderTarget);
			m_LevelIIImbalanceAskBrushDX = LevelIIImbalanceAskBrush.ToDxBrush(RenderTarget);

			// The background uses the opacity setting, while the up and down plot brushes take
			// their stroke colors at a fixed 60 on the same 0..100 scale.
			LiquidityMigrationPlotsBackgroundBrushDx = Helper.BrushDxByValue(RenderTarget, LiquidityMigrationPlotsBackgroundBrush, 0, 100, LiquidityMigrationPlotsBackgroundBrushOpacity); 
			LiquidityMigrationPlotsUpBrushDx = Helper.BrushDxByValue(RenderTarget, LiquidityMigrationPlotsBidUpStroke.Brush, 0, 100, 60);
			LiquidityMigrationPlotsDownBrushDx = Helper.BrushDxByValue(RenderTarget, LiquidityMigrationPlotsOfferDownStroke.Brush, 0, 100, 60);
		}

		protected override void FreezeCustomBrushes() {
			// A frozen WPF brush is read-only and can be used across threads; the CanFreeze tests
			// leave brushes that cannot be frozen as they are.
			base.FreezeCustomBrushes();
			if (AskVolumeTextBrush.CanFreeze)
				AskVolumeTextBrush.Freeze();
			if (BidVolumeTextBrush.CanFreeze)
				BidVolumeTextBrush.Freeze();

			if (AskAboveExpVolumeTextBrush.CanFreeze)
				AskAboveExpVolumeTextBrush.Freeze();
			if (BidAboveExpVolumeTextBrush.CanFreeze)
				BidAboveExpVolumeTextBrush.Freeze();


			if (AddedAskVolumeBrush.CanFreeze)
				AddedAskVolumeBrush.Freeze();
			if (AddedBidVolumeBrush.CanFreeze)
				AddedBidVolumeBrush.Freeze();
			if (RemovedAskVolumeBrush.CanFreeze)
				RemovedAskVolumeBrush.Freeze();
			if (RemovedBidVolumeBrush.CanFreeze)
				RemovedBidVolumeBrush.Freeze();


			if (LevelIIImbalanceBidBrush.CanFreeze)
				LevelIIImbalanceBidBrush.Freeze();
			if (LevelIIImbalanceAskBrush.CanFreeze)
				LevelIIImbalanceAskBrush.Freeze();


			if (LiquidityMigrationPlotsBackgroundBrush.CanFreeze)
				LiquidityMigrationPlotsBackgroundBrush.Freeze();


			AskImbalanceStroke.Brush.Freeze();
			BidImbalanceStroke.Brush.Freeze();
			NoImbalanceStroke.Brush.Freeze();

			LevelIICumulativeBidStroke.Brush.Freeze();
			LevelIICumulativeAskStroke.Brush.Freeze();

			LiquidityMigrationPlotsBidUpStroke.Brush.Freeze();
			LiquidityMigrationPlotsOfferDownStroke.Brush.Freeze();
		}

		protected override void DisposeUnmanagedGraphics() {
			// Each brush is disposed and set to null behind a null test, so a repeat call, or a
			// call before any target exists, does nothing.
			if (m_BidBaseBrushDX != null) {
				m_BidBaseBrushDX.Dispose();
				m_BidBaseBrushDX = null;
			}

			if (m_AskBaseBrushDX != null) {
				m_AskBaseBrushDX.Dispose();
				m_AskBaseBrushDX = null;
			}

			if (m_BidAboveExpectedBrushDX != null) {
				m_BidAboveExpectedBrushDX.Dispose();
				m_BidAboveExpectedBrushDX = null;
			}

			if (m_AskAboveExpectedBrushDX != null) {
				m_AskAboveExpectedBrushDX.Dispose();
				m_AskAboveExpectedBrushDX = null;
			}

			if (m_LevelIIImbalanceBidBrushDX != null) {
				m_LevelIIImbalanceBidBrushDX.Dispose();
				m_LevelIIImbalanceBidBrushDX = null;
			}

			if (m_LevelIIImbalanceAskBrushDX != null) {
				m_LevelIIImbalanceAskBrushDX.Dispose();
				m_LevelIIImbalanceAskBrushDX = null;
			}

			if (LiquidityMigrationPlotsBackgroundBrushDx != null) {
				LiquidityMigrationPlotsBackgroundBrushDx.Dispose();
				LiquidityMigrationPlotsBackgroundBrushDx = null;
			}

			if (LiquidityMigrationPlotsUpBrushDx != null) {
				LiquidityMigrationPlotsUpBrushDx.Dispose();
				LiquidityMigrationPlotsUpBrushDx = null;
			}

			if (LiquidityMigrationPlotsDownBrushDx != null) {
				LiquidityMigrationPlotsDownBrushDx.Dispose();
				LiquidityMigrationPlotsDownBrushDx = null;
			}
		}

		public override void OnCalculateMinMax()
		{
			// Forwards the visible bar index range to the MVC.
			IndicatorMVC.OnCalculateMinMax(base.ChartBars.FromIndex, base.ChartBars.ToIndex);
		}

		public int CheckMaxMarketDepth(int value) {
			// Worked through: 0 gives 1, 25 stays 25, 1500 gives 1000, and -7 gives -1.
			return Math.Min(MAX_MARKETDEPTH, Math.Max(-1, value == 0 ? 1 : value));
		}
		
		
		
		public override void Notify(QuoteEventArgs e) {
			// An alert needs chart mode, alerts switched on and a non-empty sound name.
			if (UsageMode == IndicatorMode.Chart && UseAboveExpectedAlert &&
				!String.IsNullOrEmpty(AboveExpectedAlert)) {

				// Both MVC thresholds must be reached: with 500 and 50, a 600-lot quote alerts and
				// a 300-lot quote does not. The id built from DateTime.Now.Ticks differs on each
				// call.
				if (e.Volume >= ((MarketDepthMVC) IndicatorMVC).ExtremeVolume &&
					e.Volume >= ((MarketDepthMVC) IndicatorMVC).DisplayVolume)
					Alert(string.Format("telroNo {0}", DateTime.Now.Ticks), Priority.High,
						string.Format("Market depth {2}: {0}-Lot @{1}", e.Volume, e.Price, e.Side),
						Globals.InstallDir + @"\sounds\" + AboveExpectedAlert, 0, Brushes.Black,
						Brushes.LightGray);

			}
		}

		/// <summary>
		/// Executions and trades get no handling in this indicator.
		/// </summary>
		public override void Notify(ExecutionEventArgs e) {
		}

		public override void Notify(Trade trade) {
		}

		public override string IndicatorName()
		{
			return "mzMarketDepth";
		}

		public override string WarningString()
		{
			// An empty string means there is no warning text.
			return "";
		}
	}
}
