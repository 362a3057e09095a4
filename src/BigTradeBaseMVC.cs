/*
 * Controller for big-trade markers. Each incoming event is first checked with
 * Indicator.CheckLicense(4). ValidateFilters decides which trades qualify, using aggression,
 * smart, volume, iceberg and order-type ranges combined with ANY or ALL logic. Live trades that
 * pass become views through OnFiltersValidated. RefreshView rebuilds every view from the stored
 * trade list, keeping at most ShowLastNTrades of the newest ones. Render records the visible bar
 * range, and VisualsAtPosition later uses that range for hit-testing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace TelreVan
{
	public abstract class BigTradeBaseMVC : OrderFlowBaseMVC
	{
		protected abstract BigTradeViewItemBase CreateAddView(Trade trade);

        BigTradesViewBase _TradesView;
		public BigTradesViewBase TradesView
		{
			get { return _TradesView; }
			private set { _TradesView = value; }
		}

		public static readonly int MAX_VIEWITEMS_COUNT = 3000;
		protected static readonly int MAX_TRADES_COUNT = 30000;

		/// <summary>
		/// Keeps the trades for RefreshView and holds their markers in a view limited to
		/// ShowLastNTrades.
		/// </summary>
		public BigTradeBaseMVC(IIndicator Indicator)
			: base(Indicator, STORE_TRADES)
		{
			// The view is capped at ShowLastNTrades. PropertyChangedEventHandler resets this cap
			// before each rebuild.
			TradesView = new BigTradesViewBase(Indicator as IBigTradesIndicator, (Indicator as IBigTradesIndicator).ShowLastNTrades);
		}

		/// <summary>
		/// When CheckLicense(4) fails, the event is dropped before the base class sees it.
		/// OnExecution and OnMarketDepth follow the same rule.
		/// </summary>
		public override void OnQuote(QuoteEventArgs e)
		{
			if (Indicator.CheckLicense(4) == false)
				return;

			base.OnQuote(e);
		}

		public override void OnExecution(ExecutionEventArgs e)
		{
			if (Indicator.CheckLicense(4) == false)
				return;

			base.OnExecution(e);
		}

		public override void OnMarketDepth(Object e)
		{
			if (Indicator.CheckLicense(4) == false)
				return;

			base.OnMarketDepth(e);
		}

		public override void OnCalculateMinMax(int fromIndex, int toIndex)
		{
		}


		/// <summary>
		/// The base handler runs first. A changed model property triggers RefreshModel(null). A
		/// rebuilt model or a changed view property then resets the view cap and rebuilds the view.
		/// If more trades passed the filters than the cap allows, a message is shown. For example,
		/// with a cap of 100 and 150 passing trades, the message reports 150 and only the 100
		/// rightmost trades are drawn.
		/// </summary>
		public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			base.PropertyChangedEventHandler(sender, e);

			if (Model.HasModelAttribute(sender.GetType(), e.PropertyName))
			{
				RefreshModel(null);
			}
			if (this.modelRebuilded || View.HasViewAttribute(sender.GetType(), e.PropertyName))
			{
				TradesView.MaxViewsCount = (Indicator as IBigTradesIndicator).ShowLastNTrades;
				RefreshView();

				if (showTradesCnt > (Indicator as IBigTradesIndicator).ShowLastNTrades)
				{
					Indicator.ShowMessage(String.Format("Too many trades selected {0}. Only {1} rightmost trades on the screen will be shown.", showTradesCnt, (Indicator as IBigTradesIndicator).ShowLastNTrades), MessageBoxImage.Information);
				}
			}
		}

		/// <summary>
		/// Counts every trade that passed the filters in the last RefreshView, including those
		/// beyond the cap. It is compared with the cap afterwards.
		/// </summary>
		int showTradesCnt;

		/// <summary>
		/// Clears the view and rebuilds it from the reconstructed trades or the single trades,
		/// chosen by ReconstructTape. For example, with trades t0 to t4, a cap of 2 and all
		/// passing, shown becomes [t4, t3] and showTradesCnt becomes 5. The second loop then adds
		/// t3 and then t4.
		/// </summary>
		public override void RefreshView()
		{
			TradesView.Clear();
			this.modelRebuilded = false;

            var trades = (Indicator as IOrderFlowIndicator).ReconstructTape == true ? ReconstructedTrades : SingleTrades;
			if (trades != null)
			{
                showTradesCnt = 0;
                Boolean show = true;
                var shown = new List<Trade>();
				// Goes from newest to oldest so that when the limit is hit, the rightmost trades
				// are the ones kept; they are added oldest first, as live trades come.
				for (int i = trades.Count - 1; i >= 0; i--)
                {
                    show = showTradesCnt < (Indicator as IBigTradesIndicator).ShowLastNTrades;
                    var trade = trades[i] as Trade;
					if (ValidateFilters(trade, END_OF_RECONSTRUCTED_TRADE))
                    {
                        if (show == true)
                        {
                            shown.Add(trade);
                        }
                        showTradesCnt++;
                    }
				}
				for (int i = shown.Count - 1; i >= 0; i--)
					CreateAddView(shown[i]);
			}

			TradesView.RefreshView();
		}

		/// <summary>
		/// Reconstructed-tape mode rejects partial trades. The RangeTicks aggression filter and the
		/// Smart requirement must pass before any volume check runs. The order-type range is the
		/// DOM-pressure range for Market orders and the market-limit range otherwise. ANY passes if
		/// the trade-volume, iceberg or order-type check passes. ALL needs all three. Any other
		/// FilterLogic value returns false.
		/// </summary>
		protected override bool ValidateFilters(Trade trade, Boolean endOfReconstructedTrade)
		{
			var properties = Indicator as IBigTradesIndicator;

			if (endOfReconstructedTrade == false && properties.ReconstructTape == true)
				return false;

			if (Helper.CheckFilter(trade.RangeTicks, properties.AggressionFilterMin, properties.AggressionFilterMax) == true)
			{
				if (properties.Smart == true)
					if (trade.Smart == false)
						return false;

                Int64 orderTypeVolume, orderTypeMin, orderTypeMax;
                if (properties.OrderType == OrderFlowOrderType.Market)
                {
                    orderTypeVolume = trade.DomPressureVolume;
                    orderTypeMin = properties.DomPressureFilterMin;
                    orderTypeMax = properties.DomPressureFilterMax;
                }
                else
                {
                    orderTypeVolume = trade.MarketLimitVolume;
                    orderTypeMin = properties.MarketLimitFilterMin;
                    orderTypeMax = properties.MarketLimitFilterMax;
                }

				if (properties.FilterLogic == TradeFilterLogic.ANY)
				{
                    return Helper.CheckFilter(trade.Volume, properties.TradeFilterMin, properties.TradeFilterMax) == true ||
                        Helper.CheckFilter(trade.IcebergVolume, properties.IcebergFilterMin, -1L) == true ||
                        Helper.CheckFilter(orderTypeVolume, orderTypeMin, orderTypeMax) == true;
				}
				else
				{
					if (properties.FilterLogic == TradeFilterLogic.ALL &&
                        Helper.CheckFilter(trade.Volume, properties.TradeFilterMin, properties.TradeFilterMax) == true &&
                        Helper.CheckFilter(trade.IcebergVolume, properties.IcebergFilterMin, -1L) == true &&
                        Helper.CheckFilter(orderTypeVolume, orderTypeMin, orderTypeMax) == true)
						return true;
				}
			}
			return false;
		}

        /// <summary>
        /// A view is added only for completed reconstructed trades, or for every trade when the
        /// tape is not reconstructed. Notify is called only in realtime, so historical loading
        /// raises no notifications.
        /// </summary>
        protected override void OnFiltersValidated(Trade trade, Boolean endOfReconstructedTrade)
        {
            if (endOfReconstructedTrade == true || (Indicator as IBigTradesIndicator).ReconstructTape == false)
			{
				CreateAddView(trade);
				if (Indicator.IsRealtime == true)
					Indicator.Notify(trade);
			}
        }

		/// <summary>
		/// Fills slot 0 of the shared scale arrays: the maximum and colour maximum come from the
		/// largest trade volume, the display range from the trade filter, and the extreme is one
		/// above the maximum. For example, a MaxVolume of 500 gives 501. The bar range is stored
		/// for VisualsAtPosition.
		/// </summary>
		public override void Render(RenderArgs e)
		{
			e.MaxValue[0] = e.MaxColorValue[0] = TradesView.MaxVolume;
			e.DisplayValueMin[0] = (Indicator as IBigTradesIndicator).TradeFilterMin;
			e.DisplayValueMax[0] = (Indicator as IBigTradesIndicator).TradeFilterMax;
			e.ExtremeValue[0] = TradesView.MaxVolume + 1;
			fromIndex = e.FromIndex;
			toIndex = e.ToIndex;

			base.Render(e);

		}

		/// <summary>
		/// Trade markers are drawn after the base rendering, so they appear on top of it.
		/// </summary>
		public override void OptimizedRender(RenderArgs e)
		{
			base.OptimizedRender(e);

			TradesView.Render(e);
		}

		int fromIndex, toIndex;

		public override int GetViewItemsCount()
		{
			return TradesView.ViewsCount;
		}

		/// <summary>
		/// Scans the bars of the last Render from right to left and collects every visible marker
		/// that contains the point. The result therefore lists the rightmost bars first.
		/// </summary>
		public override void VisualsAtPosition(System.Drawing.Point pos, List<ISimpleVisual> visuals)
		{
			for (int i = toIndex; i >= fromIndex; i--)
			{
				List<ITrade> viewList;
                if (TradesView.TryGetValue(i, out viewList) == true)
                {
                    foreach (BigTradeViewItemBase view in viewList)
                    {
                        if (view.Visible == true && view.IsInside(pos.X, pos.Y))
                        {
                            visuals.Add(view);
                        }
                    }
                }
			}
		}
	}
}
