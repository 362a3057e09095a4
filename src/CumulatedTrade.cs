/*
 * Turns execution events into two kinds of trade records and passes them to subclass filters; the
 * other types here are small helpers for netting trades, price alerts, property-grid integers,
 * modifier keys and toolbar buttons. OrderFlowBaseMVC creates a single Trade for each execution
 * and keeps a ReconstructedTrade open across executions until a side change, a later timestamp or
 * a realtime quote ends it. In realtime it compares each print with the order book volume at its
 * price to estimate iceberg volume. The fields Trade, ReconstructedTrade,
 * currentReconstrTradeVolume, remainingOnBookVolume and the two check flags are shared between
 * OnExecution, OnQuote and OnEndOfTrade. OnQuote acts only after OnExecution has opened a
 * ReconstructedTrade. OnEndOfTrade optionally stores finished trades in SingleTrades or
 * ReconstructedTrades, sends them to ValidateFilters and OnFiltersValidated, and then clears them.
 */
#region Using declarations
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using SharpDX;
#endregion

namespace TelreVan
{
    /// <summary>
    /// Class for cumulated trade
    /// </summary>
    public class CumulatedTrade : AggregatedTrade
    {
        /// <summary>
        /// Side whose volume outweighs the other after netting opposite-side trades.
        /// </summary>
        public TradeSide CumulatedSide { get; protected set; }
        public long CumulatedVolume { get; protected set; }
        public long CumulatedIcebergVolume { get; protected set; }

        public CumulatedTrade(Trade trade)
            : base(trade)
        {
            this.CumulatedSide = trade.Side;
            this.CumulatedVolume = trade.Volume;
            this.CumulatedIcebergVolume = trade.IcebergVolume;
        }

        /// <summary>
        /// The base aggregation is updated first; Lo and Hi are read only after that, when the
        /// start and stop prices are set.
        /// </summary>
        public override void Add(Trade trade)
        {
            base.Add(trade);

            if (this.CumulatedSide == trade.Side)
            {
                this.CumulatedVolume += trade.Volume;
                this.CumulatedIcebergVolume += trade.IcebergVolume;
            }
            else
            {
                // An opposite-side trade nets against the running total. With Ask 10 and an
                // incoming Bid 4, the total becomes Ask 6; an incoming Bid 15 gives Bid 5. When
                // the volumes are equal (10 and 10), the side becomes the incoming one and the
                // volume becomes 0.
                TradeSide netSide = this.CumulatedVolume > trade.Volume ? this.CumulatedSide : trade.Side;
                this.CumulatedVolume = Math.Abs(this.CumulatedVolume - trade.Volume);
                // Iceberg volume is netted on its own with Math.Abs and does not follow the chosen
                // side; iceberg 2 against 5 gives 3.
                this.CumulatedIcebergVolume = Math.Abs(this.CumulatedIcebergVolume - trade.IcebergVolume);
                this.CumulatedSide = netSide;
            }

            // A net Ask trade runs from Lo up to Hi, and a net Bid trade runs from Hi down to Lo.
            if (this.CumulatedSide == TradeSide.Ask)
            {
                this.StartPrice = this.Lo;
                this.StopPrice = this.Hi;
            }
            else
            {
                this.StartPrice = this.Hi;
                this.StopPrice = this.Lo;
            }
        }
    }

    /// <summary>
    /// Class for Integer Collection Converter
    /// </summary>
    public class __IntegerCollectionConverter : StringConverter
    {
        /// <summary>
        /// Entries handed to GetStandardValues; it is protected so derived converters can fill it.
        /// </summary>
        protected ArrayList values;

        public __IntegerCollectionConverter() { }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Not exclusive, so a typed value outside the list is still accepted and goes through
            // ConvertFrom.
            return false;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Convert.ToInt32 ignores the culture argument and parses the string as a number;
            // non-numeric text throws FormatException, and values beyond Int32 throw
            // OverflowException.
            if (value is string)
                return Convert.ToInt32(value);

            return base.ConvertFrom(context, culture, value);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(values);
        }
    }

    /// <summary>
    /// Translates user's key from enum to inner implementation object.
    /// </summary>
    public class KeyTranslator : KeyTranslatorBase
    {
        /// <summary>
        /// Only the six left/right Ctrl, Alt and Shift keys map to WPF keys; every other KeyBase
        /// value returns Key.None, boxed as object.
        /// </summary>
        public override object ToWindowsKey(KeyBase key)
        {
            switch (key)
            {
                case KeyBase.LeftCtrl: return System.Windows.Input.Key.LeftCtrl;
                case KeyBase.RightCtrl: return System.Windows.Input.Key.RightCtrl;
                case KeyBase.LeftAlt: return System.Windows.Input.Key.LeftAlt;
                case KeyBase.RightAlt: return System.Windows.Input.Key.RightAlt;
                case KeyBase.LeftShift: return System.Windows.Input.Key.LeftShift;
                case KeyBase.RightShift: return System.Windows.Input.Key.RightShift;
            }

            return System.Windows.Input.Key.None;
        }
    }

    /// <summary>
    /// OrderFlow Model View Controller base class.
    /// </summary>
    public abstract class OrderFlowBaseMVC : OptimizedRenderBaseMVC
    {
        #region Vars

        /// <summary>
        /// Aggregation of trades
        /// </summary>
        public List<ITrade> SingleTrades
        {
            // Every processed single trade while the current apply mode stores them; otherwise
            // null.
            get;
            private set;
        }
        public List<ITrade> ReconstructedTrades
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds resting book volume: OnMarketDepth feeds it, and OnExecution reads it at the first
        /// print on each new price.
        /// </summary>
        protected OrderBookBase orderBook;

        /// <summary>
        /// Current single print; it is created per execution and set to null once OnEndOfTrade
        /// processes it.
        /// </summary>
        protected Trade Trade;
        /// <summary>
        /// Trade spanning several executions; it is null between an end-of-trade and the next
        /// execution.
        /// </summary>
        protected Trade ReconstructedTrade;

        /// <summary>
        /// Set when setupTradesStore creates or drops a trade list.
        /// </summary>
        protected bool modelRebuilded = false;
        /// <summary>
        /// Named booleans used as OnEndOfTrade arguments.
        /// </summary>
        protected static readonly bool STORE_TRADES = true;
        protected static readonly bool END_OF_RECONSTRUCTED_TRADE = true;
        protected static readonly bool PART_OF_RECONSTRUCTED_TRADE = false;
        protected static readonly bool PROCESS_TRADE = true;
        protected static readonly bool DONOT_PROCESS_TRADE = false;

        /// <summary>
        /// Sum of book volume found at each new price reached by the reconstructed trade;
        /// OnEndOfTrade marks the trade Smart when this sum equals its volume.
        /// </summary>
        private int currentReconstrTradeVolume = 0;
        /// <summary>
        /// Book volume at the current price not yet filled; each tick subtracts from it, and a
        /// negative value means more traded than was shown.
        /// </summary>
        private int remainingOnBookVolume = 0;
        private bool storeTrades = false;
        /// <summary>
        /// In MarketLimit mode these record whether the same-side and the opposite-side quote at
        /// the stop price were already handled; each is handled once per reconstructed trade.
        /// </summary>
        private bool checkedReconstructedTradeOnBuy = false;
        private bool checkedReconstructedTradeOnSell = false;


        #endregion

        /// <summary>
        /// storeTrades is fixed here; RefreshModel reruns the list setup under the same setting.
        /// </summary>
        public OrderFlowBaseMVC(IIndicator Indicator, bool storeTrades)
            : base(Indicator)
        {
            this.storeTrades = storeTrades;

            this.setupTradesStore();
        }

        /// <summary>
        /// OnTheFly keeps both lists. ChartReload with ReconstructTape keeps only
        /// ReconstructedTrades, and ChartReload without it keeps only SingleTrades. Any other mode
        /// drops both. Existing lists are reused, so stored trades survive a refresh that keeps
        /// them. With storeTrades false, nothing here runs and the lists stay null.
        /// </summary>
        private void setupTradesStore()
        {
            if (this.storeTrades)
            {
                if (((IOrderFlowIndicator)Indicator).OrderflowApplyMode == OrderflowApplyMode.OnTheFly
                    || (((IOrderFlowIndicator)Indicator).OrderflowApplyMode == OrderflowApplyMode.ChartReload && !((IOrderFlowIndicator)Indicator).ReconstructTape))
                {
                    // The flag is read before the list is created, so it is true only when a new
                    // list is made.
                    this.modelRebuilded = this.SingleTrades == null;
                    if (this.SingleTrades == null)
                    {
                        this.SingleTrades = new List<ITrade>();
                    }
                }
                else
                {
                    // Dropping a list also counts as a rebuild.
                    this.SingleTrades = null;
                    this.modelRebuilded = true;
                }

                if (((IOrderFlowIndicator)Indicator).OrderflowApplyMode == OrderflowApplyMode.OnTheFly
                    || (((IOrderFlowIndicator)Indicator).OrderflowApplyMode == OrderflowApplyMode.ChartReload && ((IOrderFlowIndicator)Indicator).ReconstructTape))
                {
                    // Keeps the flag set for SingleTrades above, so a list created by either check
                    // marks the model as rebuilt.
                    this.modelRebuilded = this.modelRebuilded || this.ReconstructedTrades == null;
                    if (this.ReconstructedTrades == null)
                    {
                        this.ReconstructedTrades = new List<ITrade>();
                    }
                }
                else
                {
                    this.ReconstructedTrades = null;
                    this.modelRebuilded = true;
                }
            }
        }

        public override void Dispose()
        {
            this.SingleTrades = null;
            this.ReconstructedTrades = null;
            base.Dispose();
        }

        /// <summary>
        /// When the reconstructed trade already has iceberg volume at this price, the whole quoted
        /// volume counts as DOM pressure; otherwise the iceberg formula is used.
        /// </summary>
        private long getDomPressureVolumeQty(QuoteEventArgs e)
        {
            if (this.ReconstructedTrade.GetIcebergVolume(e.Price) > 0)
            {
                return e.Volume;
            }

            return this.getIcebergVolumeQty(e);
        }

        /// <summary>
        /// A quote counts only inside a time window. Soft accepts quotes at or before the trade
        /// time. Fuzzy accepts quotes at most FuzzyTimeFilter ms after it; with a filter of 50, a
        /// quote 30 ms later counts and one 80 ms later gives 0. Any other algorithm returns 0.
        /// </summary>
        private long checkIceberg(QuoteEventArgs e)
        {
            long newIcebergQty = 0;
            if (((IOrderFlowIndicator)Indicator).IcebergAlgo == IcebergAlgo.Soft)
            {
                if (e.Time <= this.ReconstructedTrade.Time)
                {
                    newIcebergQty = this.getIcebergVolumeQty(e);
                }
            }
            else if (((IOrderFlowIndicator)Indicator).IcebergAlgo == IcebergAlgo.Fuzzy)
            {
                if (e.Time.Subtract(this.ReconstructedTrade.Time).TotalMilliseconds <= ((IOrderFlowIndicator)Indicator).FuzzyTimeFilter)
                {
                    newIcebergQty = this.getIcebergVolumeQty(e);
                }
            }

            return newIcebergQty;
        }

        /// <summary>
        /// Calculates iceberg volume base on difference between total book volume and reconstructed trade volume
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private long getIcebergVolumeQty(QuoteEventArgs e)
        {
            // Quoted volume minus the book volume not yet filled, both floored at 0. Example: book
            // total 10, filled 8, quote 5 gives 5-(10-8) = 3; filled 15, quote 7 gives 7.
            return Math.Max(0, e.Volume - Math.Max(0, this.currentReconstrTradeVolume - this.ReconstructedTrade.Volume));
        }

        /// <summary>
        /// This is the opposite of the checkIceberg window: Fuzzy ends past the filter, and any
        /// other algorithm ends on a strictly later quote time.
        /// </summary>
        private bool validateQuoteEndReconstructedTradeCondition(QuoteEventArgs e)
        {
            if (((IOrderFlowIndicator)Indicator).IcebergAlgo == IcebergAlgo.Fuzzy)
            {
                return e.Time.Subtract(this.ReconstructedTrade.Time).TotalMilliseconds > ((IOrderFlowIndicator)Indicator).FuzzyTimeFilter;
            }

            return e.Time > this.ReconstructedTrade.Time;
        }

        /// <summary>
        /// Handle incoming quote. On quote may follow iceberg trade or start of new trade.
        /// Handle only on realtime.
        /// </summary>
        /// <param name="e"></param>
        public override void OnQuote(QuoteEventArgs e)
        {
            // Quotes do nothing unless the chart is realtime and a reconstructed trade is open.
            bool isEndOfTrade = false;

            if (Indicator.IsRealtime && this.ReconstructedTrade != null)
            {
                if (((IOrderFlowIndicator)Indicator).OrderType == OrderFlowOrderType.Market)
                {
                    // Market mode reacts to a quote on the trade's own side at its stop price,
                    // then always ends the trade.
                    if (this.ReconstructedTrade.Side == e.Side && this.ReconstructedTrade.StopPrice == e.Price)
                    {
                        long icebergQty = this.checkIceberg(e);
                        long domPressureQty = this.getDomPressureVolumeQty(e);

                        // In realtime, OnExecution processes each print at once, which sets Trade
                        // to null, so usually only the reconstructed trade receives these
                        // quantities.
                        if (this.Trade != null)
                        {
                            if (icebergQty > 0)
                                this.Trade.AddIcebergQty(e.Price, (int)icebergQty);
                            if (domPressureQty > 0)
                                this.Trade.SetDomPressureQty(e.Price, (int)domPressureQty);
                        }

                        if (icebergQty > 0)
                            this.ReconstructedTrade.AddIcebergQty(e.Price, (int)icebergQty);
                        if (domPressureQty > 0)
                            this.ReconstructedTrade.SetDomPressureQty(e.Price, (int)domPressureQty);

                        isEndOfTrade = true;
                    }
                }
                else if (((IOrderFlowIndicator)Indicator).OrderType == OrderFlowOrderType.MarketLimit)
                {
                    // The first same-side quote at the stop price adds iceberg volume. The first
                    // opposite-side quote at the stop price records its whole volume as
                    // market-limit quantity.
                    if (!this.checkedReconstructedTradeOnBuy && this.ReconstructedTrade.Side == e.Side && this.ReconstructedTrade.StopPrice == e.Price)
                    {
                        long icebergQty = this.checkIceberg(e);
                        if (icebergQty > 0)
                            this.ReconstructedTrade.AddIcebergQty(e.Price, (int)icebergQty);

                        this.checkedReconstructedTradeOnBuy = true;
                    }
                    else if (!this.checkedReconstructedTradeOnSell && this.ReconstructedTrade.Side != e.Side && this.ReconstructedTrade.StopPrice == e.Price)
                    {
                        if (e.Volume > 0)
                            this.ReconstructedTrade.AddMarketLimitQty(e.Price, (int)e.Volume);

                        this.checkedReconstructedTradeOnSell = true;
                    }


                    // The trade ends once both sides were checked, or when the quote falls outside
                    // the time window.
                    isEndOfTrade = (this.checkedReconstructedTradeOnBuy && this.checkedReconstructedTradeOnSell)
                                 || this.validateQuoteEndReconstructedTradeCondition(e);
                }

            }


            if (isEndOfTrade)
            {
                // DONOT_PROCESS_TRADE leaves any pending single trade unstored; the reconstructed
                // trade is stored, filtered and cleared.
                this.OnEndOfTrade(DONOT_PROCESS_TRADE, END_OF_RECONSTRUCTED_TRADE);
            }
        }

        /// <summary>
        /// Handles execution of trade.
        /// </summary>
        /// <param name="e"></param>
        public override void OnExecution(ExecutionEventArgs e)
        {
            // A side change closes whatever is open first, so the new print starts fresh trades on
            // the new side.
            if (((ITickIndicator)Indicator).SideChanged)
            {
                if (this.Trade != null || this.ReconstructedTrade != null)
                    this.OnEndOfTrade(PROCESS_TRADE, END_OF_RECONSTRUCTED_TRADE); // SideChanged
            }
            // NA executions create no trades but still reach the base handler.
            if (e.Side != TradeSide.NA)
            {
                this.Trade = new Trade(e.Side, e.Time, Trade.SINGLE_TRADE);
                // A new reconstructed trade resets the book-volume sum and both quote checks.
                if (this.ReconstructedTrade == null)
                {
                    this.ReconstructedTrade = new Trade(e.Side, e.Time, Trade.RECONSTRUCTED_TRADE);
                    this.currentReconstrTradeVolume = 0;
                    this.checkedReconstructedTradeOnBuy = false;
                    this.checkedReconstructedTradeOnSell = false;
                }

                if (Indicator.IsRealtime)
                {
                    bool isFirstTradeOnPrice;
                    // The book is read only at the first print on a price that differs from the
                    // trade's current stop price; later prints at that price draw down the same
                    // remaining volume.
                    if (isFirstTradeOnPrice = this.ReconstructedTrade.StopPrice != e.Price)
                    {
                        // work only first time when new price achieved
                        this.remainingOnBookVolume = (int)this.orderBook.GetVolume(e.Price, e.Side);
                        this.currentReconstrTradeVolume += this.remainingOnBookVolume;
                    }

                    int iceberg;
                    // Iceberg volume is whatever trades beyond the shown book volume. With book
                    // 10, a tick of 4 leaves 6 (iceberg 0). A next tick of 8 leaves -2 (iceberg
                    // 2). A further tick of 3 finds the book already used up, so all 3 counts.
                    // With IcebergAlgo.None, the iceberg is always 0.
                    if (this.remainingOnBookVolume <= 0)
                    {
                        iceberg = ((IOrderFlowIndicator)Indicator).IcebergAlgo != IcebergAlgo.None ? (int)e.TickVolume : 0;
                    }
                    else
                    {
                        this.remainingOnBookVolume -= (int)e.TickVolume;
                        iceberg = ((IOrderFlowIndicator)Indicator).IcebergAlgo != IcebergAlgo.None ? Math.Abs(Math.Min(0, this.remainingOnBookVolume)) : 0;
                    }

                    this.Trade.AddTick(e.Price, (int)e.TickVolume, iceberg, 0, 0, e.BarIdx);
                    // Smart only when this first print at a new price exactly used up the shown
                    // volume, such as a tick of 5 against a book of 5.
                    this.Trade.Smart = isFirstTradeOnPrice && this.remainingOnBookVolume == 0;
                    this.ReconstructedTrade.AddTick(e.Price, (int)e.TickVolume, iceberg, 0, 0, e.BarIdx);
                    // Each realtime print is processed right away as a single trade, while the
                    // reconstructed trade stays open.
                    this.OnEndOfTrade(PROCESS_TRADE, PART_OF_RECONSTRUCTED_TRADE); // SINGLE TRADE
                }
                else
                {
                    // Historical data has no book, so there is no iceberg; prints sharing a
                    // timestamp are grouped, and a later timestamp starts a new reconstructed
                    // trade.
                    this.Trade.AddTick(e.Price, (int)e.TickVolume, 0, 0, 0, e.BarIdx);
                    if (this.ReconstructedTrade.Time < e.Time)
                    {
                        // This stores the current print and closes the old reconstructed trade,
                        // which is then replaced. The book-volume sum is not reset on this path.
                        this.OnEndOfTrade(PROCESS_TRADE, END_OF_RECONSTRUCTED_TRADE); // New long tick
                        this.ReconstructedTrade = new Trade(e.Side, e.Time, Trade.RECONSTRUCTED_TRADE);
                        this.ReconstructedTrade.AddTick(e.Price, (int)e.TickVolume, 0, 0, 0, e.BarIdx);
                        this.checkedReconstructedTradeOnBuy = false;
                        this.checkedReconstructedTradeOnSell = false;
                    }
                    else
                    {
                        this.ReconstructedTrade.AddTick(e.Price, (int)e.TickVolume, 0, 0, 0, e.BarIdx);
                        this.OnEndOfTrade(PROCESS_TRADE, PART_OF_RECONSTRUCTED_TRADE); // PART OF LONG TICK
                    }
                }

            }

            // The base handler runs for every execution, including NA ones.
            base.OnExecution(e);
        }

        /// <summary>
        /// Handles OnEndOfTrade event. Sets iceberg trade to buffer if filters are validated and resets flags.
        /// </summary>
        protected virtual void OnEndOfTrade(bool processSingleTrade, bool endOfReconstructedTrade)
        {
            if (this.ReconstructedTrade != null)
            {
                // On a 1-tick chart, partial reconstructed trades also go through the filters, but
                // they are added to the list only at their end.
                if (endOfReconstructedTrade || Indicator.Is1TickChart)
                {
                    this.ReconstructedTrade.Smart = this.currentReconstrTradeVolume == this.ReconstructedTrade.Volume;

                    if (endOfReconstructedTrade && this.ReconstructedTrades != null)
                    {
                        this.ReconstructedTrades.Add(this.ReconstructedTrade);
                    }

                    // ReconstructTape decides which kind reaches the filters: reconstructed trades
                    // when set, single trades otherwise, never both.
                    if (((IOrderFlowIndicator)Indicator).ReconstructTape && this.ValidateFilters(this.ReconstructedTrade, endOfReconstructedTrade))
                    {
                        this.OnFiltersValidated(this.ReconstructedTrade, endOfReconstructedTrade);
                    }
                }
            }

            if (processSingleTrade && this.Trade != null)
            {
                if (this.SingleTrades != null)
                {
                    this.SingleTrades.Add(this.Trade);
                }

                if (!((IOrderFlowIndicator)Indicator).ReconstructTape && this.ValidateFilters(this.Trade, endOfReconstructedTrade))
                {
                    this.OnFiltersValidated(this.Trade, endOfReconstructedTrade);
                }

                // The single trade is cleared only when processed, so a DONOT_PROCESS_TRADE call
                // leaves it in place.
                this.Trade = null;
            }

            if (endOfReconstructedTrade)
            {
                this.ReconstructedTrade = null;
            }
        }

        /// <summary>
        ///  Refresh model
        /// </summary>
        /// <param name="args"></param>
        public override void RefreshModel(RefreshModelArgs args)
        {
            // Reruns the list setup so a change of apply mode or ReconstructTape takes effect,
            // keeping lists that remain needed.
            this.setupTradesStore();
        }

        public override void OnMarketDepth(object e)
        {
            this.orderBook.OnMarketDepth(e);
        }

        protected abstract bool ValidateFilters(Trade trade, bool endOfReconstructedTrade);
        protected abstract void OnFiltersValidated(Trade trade, bool endOfReconstructedTrade);
    }

    /// <summary>
    /// Price alert
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// Latch that makes an alert fire once per threshold crossing; it rearms when the value
        /// drops below the threshold or on Reset.
        /// </summary>
        private bool _notifed;
        private IIndicator _indicator;

        public string Description;
        public bool IsActive;
        public bool IsAbsolute;
        public bool HasPrice;
        public double Price;
        public double Value;
        public double Threshold;
        public string Sound;
        public bool SendEmail;
        public string Email;

        public Notification(IIndicator indicator)
        {
            _indicator = indicator;
        }

        /// <summary>
        /// Returns true only on the call that notifies. With threshold 100 and IsAbsolute set, -120
        /// fires, -130 does not fire again, and 50 rearms. When inactive, the latch is left
        /// unchanged.
        /// </summary>
        public bool Check(double value, double price)
        {
            bool ret = false;

            if (this.IsActive)
            {
                if ((this.IsAbsolute ? Math.Abs(value) : value) >= this.Threshold)
                {
                    if (!this._notifed)
                    {
                        // Price and Value keep the figures from the last firing, which GetMessage
                        // reports.
                        this.Price = price;
                        this.Value = value;
                        this._indicator.Notify(this);
                        ret = true;
                    }
                    this._notifed = true;
                }
                else
                {
                    this._notifed = false;
                }
            }

            return ret;
        }

        public bool Check(double value)
        {
            // Without a price, 0 is stored as the alert price.
            return this.Check(value, 0d);
        }

        public void Reset()
        {
            this._notifed = false;
        }

        public string GetMessage()
        {
            // " @price" is appended only when HasPrice is set; otherwise Price is not shown.
            return string.Format("{0}: {1} = {2}", this._indicator.IndicatorName(), Description, Value) + (this.HasPrice ? string.Format(" @{0}", Price) : "");
        }
    }

    public class ToolbarButtonDescriptor
    {
        public string Text;
        public System.Windows.RoutedEventHandler Handler;
        public System.Windows.Controls.Button Button;

        /// <summary>
        /// Every call builds a new styled button; Handler is attached only at this point, so
        /// setting it later does not reach this button.
        /// </summary>
        public void CreateButton(System.Windows.Media.Brush TextBrush)
        {
            System.Windows.Style style = new System.Windows.Style { TargetType = typeof(System.Windows.Controls.Button) };
            style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.FontSizeProperty, 12.0));
            style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.ForegroundProperty, TextBrush));
            style.Setters.Add(new System.Windows.Setter(System.Windows.Controls.Control.FontFamilyProperty, new System.Windows.Media.FontFamily("Arial")));

            Button = new System.Windows.Controls.Button
            {
                Style = style,
                Content = Text,
                IsEnabled = true,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            };

            Button.Click += Handler;
            Button.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
