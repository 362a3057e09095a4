/*
 * Base for tick-driven orderflow indicators: turns the platform's market-data stream into best
 * bid/ask state and classified trades. Quotes update the best prices and sizes, then go to
 * IndicatorMVC.OnQuote. Trades go through MarketDataTest, which tracks tick direction, picks the
 * aggressor side by the chosen calculation mode, and passes one or two executions to
 * IndicatorMVC.OnExecution with a bar index and a first-tick flag. BarUpdate feeds a synthetic
 * trade for zero-volume bars and records the first-tick state that MarketDataTest consumes and
 * clears. Market data enters through a wrapper that holds the sync lock and terminates the script
 * on any exception.
 */
using NinjaTrader.Cbi;
using NinjaTrader.Core;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.NinjaScript;
using NinjaTrader.NinjaScript;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SysAttr = System.Attribute;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace TelreVan.NT8
{
	[CategoryOrder("Orderflow", 200)]
	[Browsable(false)]
	public abstract class TickIndicator : CoreIndicator, IIndicator, ITickIndicator
	{

		protected double 		bestAsk;
		protected double 		bestBid				= double.MaxValue;
		protected long 			bestBidVolume;
		protected long 			bestAskVolume;
		protected long 			bestBidPriorVolume;
		protected long 			bestAskPriorVolume;
		protected double 		priorPrice;
		protected double 		lastPrice;
		protected TradeSide		lastTradeSide			= TradeSide.NA;
		/// <summary>
		/// Unlike lastTradeSide, a spread trade never resets this to NA. It keeps the side of the
		/// last trade classified as Ask or Bid and feeds the LastKnownSide mode.
		/// </summary>
		protected TradeSide		lastKnownTradeSide		= TradeSide.NA;
		protected TradeSide		priorTradeSide			= TradeSide.NA;
		protected bool			isUpTick;
		protected bool			isDownTick;
		protected bool			isFirstBestUpdate;
		private bool			stateFlag;
		/// <summary>
		/// -2 lies below any bar index MarketDataTest receives here, so the first tick-replay trade
		/// is taken as the first tick of a bar.
		/// </summary>
		private int				currentBar				= -2;
		private int				firstTickOfBarBar		= -2;

		/// <summary>
		/// Set from the platform's first-tick flag in BarUpdate, or from bar-index changes under
		/// tick replay. It is cleared after each trade, so only the first trade reported for a bar
		/// carries the flag.
		/// </summary>
		protected bool			mainDataSeriesFirstTickOfBar		= true;
		protected int			mainDataSeriesCurrentBarFromBarUpdate	= -2;

		protected bool			intradayData				= true;

		protected bool 			reconstructTape		= true;
		
		protected OrderflowApplyMode		orderflowApplyMode;
		protected SpreadTradesProcessing	spreadTradesProcessing;
		protected OrderflowCalculationMode	orderflowCalculationMode;

		private OrderflowApplyMode			currentOrderflowApplyMode;

		protected static readonly string MSG_INTERNAL_ERROR_RELOAD_SCRIPT = "Internal error occurred. Reload NinjaScript please.";
		protected static readonly string MSG_RELOAD_SCRIPT					=  "Reload NinjaScript (F5) to take effect.";
		protected static readonly string MSG_RELOAD_SCRIPT_HISTORICAL		=  "Reload indicator (F5) to take effect for historical data.";
		protected static readonly string MSG_MEMORY							=  "This significantly will increase memory consumption!";
		protected static readonly string MSG_USE_ONBARCLOSE					=  "Set Calculate option to 'OnBarClose' to reduce chart load time.";
		protected static readonly string MSG_USE_ONEACHTICK					=  "Set Calculate option to 'OnEachTick'.";

		private struct TradeVolume {
			public TradeSide	Side;
			public int			Volume;
		}

		[Browsable(false)][XmlIgnore]
		public double BestBid {
			get { return bestBid; }
		}

		[Browsable(false)][XmlIgnore]
		public double BestAsk {
			get { return bestAsk; }
		}

		[Browsable(false)][XmlIgnore]
		public long __BestBidVolume {
			get { return bestBidVolume; }
		}

		[Browsable(false)][XmlIgnore]
		public long __BestAskVolume {
			get { return bestAskVolume; }
		}

		[Browsable(false)][XmlIgnore]
		public long BestBidPriorVolume {
			get { return bestBidPriorVolume; }
		}

		[Browsable(false)][XmlIgnore]
		public long BestAskPriorVolume {
			get { return bestAskPriorVolume; }
		}

		[Browsable(false)][XmlIgnore]
		public double PriorPrice {
			get { return priorPrice; }
		}

		[Browsable(false)][XmlIgnore]
		public double LastPrice {
			get { return lastPrice; }
		}

		[Browsable(false)][XmlIgnore]
		public TradeSide LastTradeSide {
			get { return lastTradeSide; }
		}

		[Browsable(false)][XmlIgnore]
		public bool SideChanged {
			// True when the latest trade's side differs from the previous one, including changes
			// to or from NA.
			get { return lastTradeSide != priorTradeSide; }
		}

		[Browsable(false)][XmlIgnore]
		public bool IsFirstBestUpdate {
			get { return isFirstBestUpdate; }
		}

		[Browsable(false)][XmlIgnore]
		public bool IsUpTick {
			get { return isUpTick; }
		}

		[Browsable(false)][XmlIgnore]
		public bool IsDownTick {
			get { return isDownTick; }
		}

		public virtual List<TickIndicator> CrateSlaveIndicators() {
			return null;
		}


		protected TickIndicator() {
			firstTickOfBarBar	= -2;
		}

		public override void BarUpdate() {

			base.BarUpdate();
			if (!IsWorking || __BarsInProgress != 0) return;

	        // A bar with zero volume gets a synthetic trade at its close price and time, so last
	        // price and tick direction still advance. Under OnBarClose the current index is the
	        // last closed bar, so the trade goes to the next index.
	        if (__Volume[0] == 0) {
				MarketDataTest(new MarketDataEventArgs(__Close[0],__Close[0],__Close[0],null, false, MarketDataType.Last, __Close[0], __Time[0], 0,0),
					__Calculate == Calculate.OnBarClose ? __CurrentBar + 1 : __CurrentBar);
			}

			mainDataSeriesFirstTickOfBar = __IsFirstTickOfBar;
			if (mainDataSeriesFirstTickOfBar) {
				mainDataSeriesCurrentBarFromBarUpdate = __CurrentBar;
			}
		}


		protected override void OnMarketData(MarketDataEventArgs e) {
			OnMarketDataExceptionWrapper(e);
		}

		public virtual void MarketData(MarketDataEventArgs e) {
			// Drops events outside the trading session and events at least one day past the
			// chart's end date, before the state and licence checks run.
			if (sessionIterator == null || !sessionIterator.IsInSession(e.Time, true, true)) return;

			if (__ChartBars != null) {
				if (e.Time >= __ChartBars.Properties.To.AddDays(1)) return;
			}

			if (!IsWorking || __CurrentBar < 0 || __BarsInProgress != 0 || !CheckLicense(0)) return;

			if (e.MarketDataType == MarketDataType.Last) {

				MarketDataTest(e, __Calculate == Calculate.OnBarClose ? __CurrentBar + 1 : __CurrentBar);
				return;
			}

			if (e.MarketDataType != MarketDataType.Ask && e.MarketDataType != MarketDataType.Bid) return;

			// Flips on every bid or ask quote and is cleared after each trade. It is true for the
			// first quote after a trade, false for the second and true for the third.
			isFirstBestUpdate = ! isFirstBestUpdate;

			if (e.MarketDataType == MarketDataType.Bid) {
				// The prior size survives only while the best price holds. Bid 100 size 20
				// followed by bid 100 size 15 gives prior 20; a move to 99.75 gives prior 0.
				// Negative sizes are stored as 0.
				bestBidPriorVolume = (bestBid == e.Price) ? bestBidVolume : 0;

				bestBid			= e.Price;
				bestBidVolume	= Math.Max(e.Volume, 0);
			}
			else {
				bestAskPriorVolume = (bestAsk == e.Price) ? bestAskVolume : 0;

				bestAsk			= e.Price;
				bestAskVolume	= Math.Max(e.Volume, 0);
			}

			IndicatorMVC?.OnQuote(new PlatformQuoteEventArgs(e, __CurrentBars[0]));
		}

		private void MarketDataTest(MarketDataEventArgs e, int barIdx) {

			TradeVolume[] sides = null;
			priorTradeSide	= this.lastTradeSide;

			// An unchanged price keeps the previous direction, so trades at 100, 100.25, 100.25
			// and 100 read as up, up, down. The first trade leaves both flags false because
			// lastPrice is still 0.
			if (lastPrice > 0) {
				isUpTick = ( e.Price > lastPrice || (isUpTick && e.Price == lastPrice));
				isDownTick = ( e.Price < lastPrice || (isDownTick && e.Price == lastPrice));
			}

			priorPrice = this.lastPrice;
			lastPrice = e.Price;

			// BidAskSide compares the trade price with the event's ask and bid. UpDownTick uses
			// the tick flags, so a trade with neither flag set falls through to the spread branch.
			// A fill exactly at the best price is subtracted from that side's size.
			if ((this.OrderflowCalculationMode == OrderflowCalculationMode.BidAskSide && (e.Price >= e.Ask)) || (this.OrderflowCalculationMode == OrderflowCalculationMode.UpDownTick && isUpTick)) {
				sides = new[]{new TradeVolume {
					Side		= TradeSide.Ask,
					Volume		= (int) e.Volume
				}};

				this.lastKnownTradeSide = this.lastTradeSide	= TradeSide.Ask;
				if (e.Price == e.Ask) bestAskVolume -= e.Volume;

			}
			else if ((this.OrderflowCalculationMode == OrderflowCalculationMode.BidAskSide && (e.Price <= e.Bid))
				|| (this.OrderflowCalculationMode == OrderflowCalculationMode.UpDownTick && isDownTick)) 
			{
				sides = new[]{new TradeVolume {
					Side = TradeSide.Bid,
					Volume = (int) e.Volume
				}};

				this.lastKnownTradeSide = this.lastTradeSide	= TradeSide.Bid;
				if (e.Price == e.Bid) bestBidVolume -= e.Volume;
			}
			else {
				lastTradeSide	= TradeSide.NA;
				if (this.SpreadTradesProcessing == SpreadTradesProcessing.HalfVolume) {

					// HalfVolume gives the odd lot to the ask: 5 contracts become ask 3 and bid 2,
					// and 1 contract becomes a single ask entry of 1. Any other processing mode
					// leaves sides null, so the trade is not reported.
					long bidVolume = e.Volume / 2;
					long askVolume = bidVolume + (e.Volume % 2);
					sides = (bidVolume == 0)
						? new[]{new TradeVolume {
							Side = TradeSide.Ask,
							Volume = (int) askVolume
						}}
						: new[]{new TradeVolume {
							Side = TradeSide.Ask,
							Volume = (int) askVolume
						}, new TradeVolume {
							Side = TradeSide.Bid,
							Volume = (int) bidVolume
						}};
				}
				else if (this.SpreadTradesProcessing == SpreadTradesProcessing.LastKnownSide) {
					sides = new[]{new TradeVolume {
						// This is still NA until some trade has been classified.
						Side = lastKnownTradeSide,
						Volume = (int) e.Volume
					}};
				}
			}

			// Under tick replay, the first-tick flag comes from a rise in the bar index rather
			// than from BarUpdate.
			if(__Bars.IsTickReplay) {
				mainDataSeriesFirstTickOfBar = (barIdx > currentBar);
				currentBar = barIdx;
			}

			if (sides != null && indicatorMVC != null) {
				bool first = mainDataSeriesFirstTickOfBar;

				foreach(var trd in sides) {
					IndicatorMVC.OnExecution(new PlatformExecutionEventArgs{
						BarIdx				= barIdx,
						Price				= e.Price,
						PriorPrice			= priorPrice,
						Time				= e.Time,
						TickVolume			= trd.Volume,
						BarVolume			= -1,
						Side				= trd.Side,
						FirstTickOfBar		= first,
					});
					// Only the first entry of a split trade carries the first-tick flag.
					first = false;
				}
			}

			// Cleared so later trades in the same bar are not flagged. The quote toggle restarts
			// so the next quote reads true.
			mainDataSeriesFirstTickOfBar	= false;
			isFirstBestUpdate = false;
		}

		public abstract bool NoTickReplayHistoricalSupport();

		public override string WarningString() {
			return "TelreVan: Turn on Tick Replay option for historical data processing.";
		}

		public void OnMarketDataExceptionWrapper(MarketDataEventArgs e) {
			// Holds the sync lock during processing and ignores events outside the Historical and
			// Realtime states. Any exception goes to HandleThrowExceptionAndTerminate.
			try {lock(sync) {
				if (__State == State.Historical || __State == State.Realtime) MarketData(e);
			}} catch (Exception ex) {
				HandleThrowExceptionAndTerminate(ex);
			}
		}

		public override void Render(ChartControl chartControl, ChartScale chartScale)
		{
			base.Render(chartControl, chartScale);

			bool showWarning;
			try {
				showWarning = ! __Bars.IsTickReplay;
			}
			catch {
				return;
			}
			
			if (showWarning && CheckShowWarning()) {				//--- show warning text
				ChartPanel panel = GetChartPanel();
				if (panel == null) return;

				using (var textFormat = new SharpDX.DirectWrite.TextFormat(Globals.DirectWriteFactory, "Arial", 16)
						{TextAlignment = SharpDX.DirectWrite.TextAlignment.Leading, ParagraphAlignment = SharpDX.DirectWrite.ParagraphAlignment.Near}) {

					using (var textLayout = new TextLayout(Globals.DirectWriteFactory, WarningString(), textFormat, panel.W, panel.H))
					using (var warningBrush = new SolidColorBrush(__RenderTarget, new Color4(new Color3(1, 0, 0), 1)))
					{
						// Draws red text 40 pixels in from the panel's left edge, at the y of the
						// panel's top value plus WarningOffset.
						__RenderTarget.DrawTextLayout(new Vector2(panel.X + 40, WarningOffset(chartScale) + chartScale.GetYByValue(panel.MaxValue)), textLayout, warningBrush);
					}
				}
			}
		}

		public virtual bool CheckShowWarning() {
			return ShowWarning;
		}

		[Display(Name="Historical calculation mode", GroupName = "Orderflow", Order = 1, Description="")]
		public OrderflowCalculationMode OrderflowCalculationMode
		{
			get{ return orderflowCalculationMode; }
			set{
				if (orderflowCalculationMode == value) return;
				orderflowCalculationMode = value;
				OnPropertyChanged("OrderflowCalculationMode");
				// mzMarketDepth gets no reload prompt. Other types are told to reload when the
				// mode changes while running.
				if (!(this is mzMarketDepth)) {
					if (__State == State.Realtime || __State == State.Historical) {
						NTMessageBox.Show(MSG_RELOAD_SCRIPT_HISTORICAL, ProductName);
					}
				}
			}
		}

		[Display(Name="Spread trades", GroupName = "Orderflow", Order = 2, Description="")]
		public SpreadTradesProcessing SpreadTradesProcessing {
			get { return spreadTradesProcessing; }
			set {
				if (spreadTradesProcessing == value) return;

				// While running, a message is shown before the value is stored; the value is stored
				// in every state.
				if (__State == State.Realtime || __State == State.Historical) {
					NTMessageBox.Show(this is mzMarketDepth ? "'Spread trades' option is not supported here" : MSG_RELOAD_SCRIPT_HISTORICAL, ProductName);
				}
				spreadTradesProcessing = value;
				OnPropertyChanged("SpreadTradesProcessing");
			}
		}

		[Model][Display(Name="Reconstruct tape", GroupName = "Orderflow", Order = 3, Description="")]
		public bool ReconstructTape {
			get { return reconstructTape; }
			set {
				if (reconstructTape == value) return;

				if (__State == State.Realtime || __State == State.Historical)
				{
					// While running, switching these three types on leaves the field unchanged.
					// Switching them off reaches the final branch and is stored.
					if (((this is mzMarketDepth || this is mzFootprint || this is mzVolumeProfile) && value)) {
						// hardcoded ReconstructTape == TRUE
					}
					else if (this is mzBigTrade && OrderflowApplyMode == OrderflowApplyMode.ChartReload) {
						reconstructTape = value;
						OnPropertyChanged("ReconstructTape");
						NTMessageBox.Show((!value ? MSG_MEMORY : "") + " " + MSG_RELOAD_SCRIPT, ProductName);
					}
					else if (this is mzVolumeDelta) {
						// On any chart other than a 1-tick chart, the option is forced off
						// whatever value was requested.
						if (!Is1TickChart) {
							reconstructTape = false;
							OnPropertyChanged("ReconstructTape");
							NTMessageBox.Show("'Reconstruct tape' option is for 1 Tick charts only", ProductName);
						}
						else {
							reconstructTape = value;
							OnPropertyChanged("ReconstructTape");
							NTMessageBox.Show(MSG_RELOAD_SCRIPT, ProductName);
						}
					}
					else {
						reconstructTape = value;
						OnPropertyChanged("ReconstructTape");
					}
				}
				else {
					reconstructTape = value;
					OnPropertyChanged("ReconstructTape");
				}
			}
		}

		[Browsable(false)]
		public virtual OrderflowApplyMode OrderflowApplyMode {
			// Reads and writes only currentOrderflowApplyMode.
			get { return currentOrderflowApplyMode; }
			set {
				if (currentOrderflowApplyMode == value) return;
				currentOrderflowApplyMode = value;
				OnPropertyChanged("OrderflowApplyMode");
			}
		}
	}
}
