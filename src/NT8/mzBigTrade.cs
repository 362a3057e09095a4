/*
 * Draws large trades and related order-flow events on a chart (icebergs, DOM pressure,
 * Market-Limit orders, aggression or sweeps) and can raise sound alerts and send email for them.
 * Most of the class is settings: each property keeps a backing field and raises OnPropertyChanged
 * only when its value changes. Enum and WPF brush settings are kept out of XML and carried by
 * hidden int or string twins. Initialize builds a BigTradeMVC over this instance, Render packs
 * chart geometry and colours into BigTradeRenderArgs for IndicatorMVC, RenderTargetChanged
 * rebuilds the Direct2D brushes Render reads, and Notify(Trade) turns each trade into an alert and
 * email text.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using SharpDX;
using SharpDX.Direct2D1;
using AlertPriority = NinjaTrader.NinjaScript.Priority;
using NinjaTrader.NinjaScript;
using NinjaTrader.Core;

namespace TelreVan.NT8 {
    /// <summary>
    /// The category orders 10, 15, 20 and 25 place the property groups as Filters, Presentation,
    /// Other and then Notifications, whatever order these attributes are written in.
    /// </summary>
    [CategoryOrder("Notifications", 25)]
    [CategoryOrder("Filters", 10)]
    [CategoryOrder("Presentation", 15)]
    [CategoryOrder("Other", 20)]
    [TypeConverter(typeof(BigTradeTypeConverter))]
    public class mzBigTrade : LevelsIndicator, IBigTradesIndicator {

        /////////////////////////////////
        // Filters properties

        private int showLastNTrades_ = 3000;
        /// <summary>
        /// Показать последние N сделок
        /// </summary>
        [Display(Name = "Show last N trades", GroupName = "Filters", Order = 23, Description = "Show last N trades only. Valid range is 1..3000")]
        [View]
        public int ShowLastNTrades {
            // Holds the value after clamping, so it stays within 1..MAX_VIEWITEMS_COUNT whatever
            // was assigned.
            get { return showLastNTrades_; }
            set {
                // The check compares the incoming raw value with the stored clamped one. A
                // notification is raised whenever they differ, even if clamping gives back the
                // same number.
                if (showLastNTrades_ != value) {
                    // Min caps large values at BigTradeBaseMVC.MAX_VIEWITEMS_COUNT and Max lifts
                    // anything below 1 to 1. For example, 0 and -7 are both stored as 1.
                    showLastNTrades_ = Math.Max(1, Math.Min(value, BigTradeBaseMVC.MAX_VIEWITEMS_COUNT));
                    OnPropertyChanged("ShowLastNTrades");
                }
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at the default (zero-valued) member of
        /// OrderFlowOrderType.
        /// </summary>
        private OrderFlowOrderType orderType_;

        /// <summary>
        /// Тип ордера для всех трейдов
        /// </summary>
        [Display(Name = "Order type", GroupName = "Filters", Order = 0, Description = "")]
        public OrderFlowOrderType OrderType {
            get { return orderType_; }
            set {
                // Same pattern as the other setters here: assigning the current value again does
                // nothing and raises no change notification.
                if (orderType_ != value) {
                    orderType_ = value;
                    OnPropertyChanged("OrderType");
                }
            }
        }

        /// <summary>
        /// Starts at the zero-valued member of TradeFilterLogic. The Display description calls it
        /// the logic that combines the filters.
        /// </summary>
        private TradeFilterLogic filterLogic_;
        /// <summary>
        /// Тип логики для фильтров
        /// </summary>
        [View]
        [Display(Name = "Logic type", GroupName = "Filters", Order = 1, Description = "Logic of the filters")]
        public TradeFilterLogic FilterLogic {
            get { return filterLogic_; }
            set {
                if (filterLogic_ != value) {
                    filterLogic_ = value;
                    OnPropertyChanged("FilterLogic");
                }
            }
        }

        /// <summary>
        /// Default of 50 contracts. The Range attribute only allows values from 0 upward.
        /// </summary>
        private long tradeFilterMin_ = 50;
        /// <summary>
        /// Вывод сделок объемом от ... контрактов
        /// </summary>
        [Display(Name = "Trade min", GroupName = "Filters", Order = 2, Description = "Minimal trade size")]
        [Range(0, long.MaxValue)]
        [View]
        public long TradeFilterMin {
            get { return tradeFilterMin_; }
            set {
                if (tradeFilterMin_ != value) {
                    tradeFilterMin_ = value;
                    OnPropertyChanged("TradeFilterMin");
                }
            }
        }

        /// <summary>
        /// Default of -1, which is the lowest value the Range attribute on this property allows.
        /// </summary>
        private long tradeFilterMax_ = -1;
        /// <summary>
        /// Вывод сделок объемом до ... контрактов
        /// </summary>
        [Display(Name = "Trade max", GroupName = "Filters", Order = 3, Description = "Maximal trade size")]
        [Range(-1, long.MaxValue)]
        [View]
        public long TradeFilterMax {
            get { return tradeFilterMax_; }
            set {
                if (tradeFilterMax_ != value) {
                    tradeFilterMax_ = value;
                    OnPropertyChanged("TradeFilterMax");
                }
            }
        }

        /// <summary>
        /// Default of 10. Unlike TradeFilterMin, this minimum's Range attribute also allows -1.
        /// </summary>
        private long icebergFilterMin_ = 10;
        /// <summary>
        /// Вывод айсбергов от ... контрактов
        /// </summary>
        [Display(Name = "Iceberg min", GroupName = "Filters", Order = 4, Description = "Minimal iceberg order size")]
        [Range(-1, long.MaxValue)]
        [View]
        public long IcebergFilterMin {
            get { return icebergFilterMin_; }
            set {
                if (icebergFilterMin_ != value) {
                    icebergFilterMin_ = value;
                    OnPropertyChanged("IcebergFilterMin");
                }
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at the zero-valued member of IcebergAlgo.
        /// </summary>
        private IcebergAlgo icebergAlgo_;
        /// <summary>
        /// Per its description the algorithms build on each other: Soft includes Hard, and Fuzzy
        /// includes both.
        /// </summary>
        [Display(Name = "Iceberg algo", GroupName = "Filters", Order = 5, Description = "Iceberg search algo. 'Hard' - in execution time; 'Soft' - post execution + Hard; 'Fuzzy' - liquidity pressure + Hard + Soft")]
        public IcebergAlgo IcebergAlgo {
            get { return icebergAlgo_; }
            set {
                if (icebergAlgo_ != value) {
                    icebergAlgo_ = value;
                    OnPropertyChanged("IcebergAlgo");
                }
            }
        }

        /// <summary>
        /// Time window in milliseconds for the Fuzzy iceberg algorithm, default 100.
        /// </summary>
        private int fuzzyTimeFilter_ = 100;
        /// <summary>
        /// Промежуток времени для нечеткого алгоритма
        /// </summary>
        [Display(Name = "Fuzzy algo period, ms", GroupName = "Filters", Order = 6, Description = "Fuzzy algo time interval, ms")]
        [Range(0, long.MaxValue)]
        public int FuzzyTimeFilter {
            get { return fuzzyTimeFilter_; }
            set {
                if (fuzzyTimeFilter_ != value) {
                    fuzzyTimeFilter_ = value;
                    OnPropertyChanged("FuzzyTimeFilter");
                }
            }
        }

        /// <summary>
        /// The DOM pressure bounds follow the other min/max pairs: the minimum defaults to 5 and
        /// must be at least 0, and the maximum defaults to -1.
        /// </summary>
        private long domPressureFilterMin_ = 5;
        /// <summary>
        /// Минимальный размер DOM pressure
        /// </summary>
        [Display(Name = "Market: DOM pressure min", GroupName = "Filters", Order = 7, Description = "Minimal DOM pressure size")]
        [Range(0, long.MaxValue)]
        [View]
        public long DomPressureFilterMin {
            get { return domPressureFilterMin_; }
            set {
                if (domPressureFilterMin_ != value) {
                    domPressureFilterMin_ = value;
                    OnPropertyChanged("DomPressureFilterMin");
                }
            }
        }

        private long domPressureFilterMax_ = -1;
        /// <summary>
        /// Максимальный размер DOM pressure
        /// </summary>
        [Display(Name = "Market: DOM pressure max", GroupName = "Filters", Order = 8, Description = "Maximal DOM pressure size")]
        [Range(-1, long.MaxValue)]
        [View]
        public long DomPressureFilterMax {
            get { return domPressureFilterMax_; }
            set {
                if (domPressureFilterMax_ != value) {
                    domPressureFilterMax_ = value;
                    OnPropertyChanged("DomPressureFilterMax");
                }
            }
        }

        /// <summary>
        /// Bounds on the limit part of a Market-Limit order. The minimum defaults to 100 and the
        /// maximum to -1, within their Range attributes.
        /// </summary>
        private long marketLimitFilterMin_ = 100;
        /// <summary>
        /// Минимальный размер лимит части Market-Limit ордера
        /// </summary>
        [Display(Name = "MarketLimit: limit part min", GroupName = "Filters", Order = 9, Description = "Minimal size of Limit part of Market-Limit order")]
        [Range(0, long.MaxValue)]
        [View]
        public long MarketLimitFilterMin {
            get { return marketLimitFilterMin_; }
            set {
                if (marketLimitFilterMin_ != value) {
                    marketLimitFilterMin_ = value;
                    OnPropertyChanged("MarketLimitFilterMin");
                }
            }
        }

        private long marketLimitFilterMax_ = -1;
        /// <summary>
        /// Максимальный размер лимит части Market-Limit ордера
        /// </summary>
        [Display(Name = "MarketLimit: limit part max", GroupName = "Filters", Order = 10, Description = "Maximal size of Limit part of Market-Limit order")]
        [Range(-1, long.MaxValue)]
        [View]
        public long MarketLimitFilterMax {
            get { return marketLimitFilterMax_; }
            set {
                if (marketLimitFilterMax_ != value) {
                    marketLimitFilterMax_ = value;
                    OnPropertyChanged("MarketLimitFilterMax");
                }
            }
        }

        /// <summary>
        /// Aggression or sweep size in ticks. The minimum starts at 1, which is also the lowest
        /// value its Range allows.
        /// </summary>
        private int aggressionFilterMin_ = 1;
        /// <summary>
        /// Минимальное значение агрессии в тиках
        /// </summary>
        [Display(Name = "Aggression/Sweep min, ticks", GroupName = "Filters", Order = 20, Description = "Minimal aggression or sweep in ticks")]
        [Range(1, long.MaxValue)]
        [View]
        public int AggressionFilterMin {
            get { return aggressionFilterMin_; }
            set {
                if (aggressionFilterMin_ != value) {
                    aggressionFilterMin_ = value;
                    OnPropertyChanged("AggressionFilterMin");
                }
            }
        }

        /// <summary>
        /// The maximum defaults to -1, the lowest value its Range allows. Unlike the minimum, this
        /// one can go below 1.
        /// </summary>
        private int aggressionFilterMax_ = -1;
        /// <summary>
        /// Максимальное значение агрессии в тиках
        /// </summary>
        [View]
        [Display(Name = "Aggression/Sweep max, ticks", GroupName = "Filters", Order = 21, Description = "Maximal aggression or sweep in ticks")]
        [Range(-1, long.MaxValue)]
        public int AggressionFilterMax {
            get { return aggressionFilterMax_; }
            set {
                if (aggressionFilterMax_ != value) {
                    aggressionFilterMax_ = value;
                    OnPropertyChanged("AggressionFilterMax");
                }
            }
        }

        /// <summary>
        /// Off by default. When true, the display description says only smart or predatory trades
        /// are shown.
        /// </summary>
        private bool smart_ = false;
        /// <summary>
        /// Only smart or predatory trades
        /// </summary>
        [Display(Name = "Smart/Predatory", GroupName = "Filters", Order = 22, Description = "Show smart/predatory trades only")]
        [View]
        public bool Smart {
            get { return smart_; }
            set {
                if (smart_ != value) {
                    smart_ = value;
                    OnPropertyChanged("Smart");
                }
            }
        }

        /////////////////////////////////
        // Presentation properties
        private TradeMarkerType markerType_ = TradeMarkerType.Bubble;

        /// <summary>
        /// Тип маркера трейда
        /// </summary>
        [Display(Name = "Trade marker", GroupName = "Presentation", Order = 1, Description = "")]
        [XmlIgnore()]
        public TradeMarkerType MarkerType {
            // MarkerType is the only storage for the marker kind. MarkerTypeSerialize reads and
            // writes through it, so the two never disagree.
            get { return markerType_; }
            set {
                if (markerType_ != value) {
                    markerType_ = value;
                    // Raises the hidden int twin first, then this property itself, so anything
                    // bound to either name learns about the change.
                    OnPropertyChanged("MarkerTypeSerialize");
                    OnPropertyChanged("MarkerType");
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid. It carries MarkerType through XML as an int, because the
        /// typed property is excluded by XmlIgnore.
        /// </summary>
        [Browsable(false)]
        public int MarkerTypeSerialize {
            get {
                // Casts the enum to its underlying int, so the stored value depends on the
                // declared order of TradeMarkerType members.
                return (int)MarkerType;
            }
            set {
                // Compares against the current int form first, so loading an unchanged value does
                // not touch MarkerType.
                if (MarkerTypeSerialize != value) {
                    // Goes through the MarkerType setter, which updates the field and raises both
                    // notifications before this setter raises its own.
                    MarkerType = (TradeMarkerType)value;
                    OnPropertyChanged("MarkerTypeSerialize");
                }
            }
        }

        /// <summary>
        /// Default position is Last. It is saved through TradeMarkerPosSerialize, the same way
        /// MarkerType is saved through its int twin.
        /// </summary>
        private TradeMarkerPosition tradeMarkerPosition_ = TradeMarkerPosition.Last;

        /// <summary>
        /// Положение маркера
        /// </summary>
        [Display(Name = "Marker position", GroupName = "Presentation", Order = 2, Description = "")]
        [XmlIgnore()]
        public TradeMarkerPosition MarkerPosition {
            get { return tradeMarkerPosition_; }
            set {
                if (tradeMarkerPosition_ != value) {
                    tradeMarkerPosition_ = value;
                    // Raises the change for the int twin and then for this property, matching the
                    // MarkerType pattern.
                    OnPropertyChanged("TradeMarkerPosSerialize");
                    OnPropertyChanged("MarkerPosition");
                }
            }
        }

        /// <summary>
        /// Hidden int form of MarkerPosition used for XML. Its setter casts back and assigns
        /// through MarkerPosition.
        /// </summary>
        [Browsable(false)]
        public int TradeMarkerPosSerialize {
            get {
                return (int)MarkerPosition;
            }
            set {
                if (TradeMarkerPosSerialize != value) {
                    MarkerPosition = (TradeMarkerPosition)value;
                    OnPropertyChanged("TradeMarkerPosSerialize");
                }
            }
        }

        /// <summary>
        /// Line marker stroke for buy volume: lime green, width 6. Render takes its Brush and
        /// BrushDX when MarkerType is Line.
        /// </summary>
        private NinjaTrader.Gui.Stroke buyLineStroke_ = new NinjaTrader.Gui.Stroke(Brushes.LimeGreen) { Width = 6 };

        /// <summary>
        /// Кисть линии обозначающей объем прошедший по покупке
        /// </summary>
        [Display(Name = "Buy line", GroupName = "Presentation", Order = 3, Description = "")]
        public Stroke BuyLineStroke {
            get { return buyLineStroke_; }
            set {
                // object.Equals handles a null on either side, so setting null over a stroke, or a
                // stroke over null, still counts as a change.
                if (!object.Equals(buyLineStroke_, value)) {
                    buyLineStroke_ = value;
                    OnPropertyChanged("BuyLineStroke");
                }
            }
        }

        /// <summary>
        /// Line marker stroke for sell volume: red, width 6. Render uses it for the bid side in
        /// Line mode.
        /// </summary>
        private NinjaTrader.Gui.Stroke sellLineStroke_ = new NinjaTrader.Gui.Stroke(Brushes.Red) { Width = 6 };

        /// <summary>
        /// sell line stroke
        /// </summary>
        [Display(Name = "Sell line", GroupName = "Presentation", Order = 4, Description = "")]
        public Stroke SellLineStroke {
            get { return sellLineStroke_; }
            set {
                if (!object.Equals(sellLineStroke_, value)) {
                    sellLineStroke_ = value;
                    OnPropertyChanged("SellLineStroke");
                }
            }
        }

        /// <summary>
        /// Lengths are counted in chart bars to the right of the trade. Defaults are 20 for the
        /// minimum and 100 for the maximum.
        /// </summary>
        private int minLineLength_ = 20;
        /// <summary>
        /// Минимальная (стандартная) длина линий обозначающих объемы в барах справа от точки, где произошла сделка
        /// </summary>
        [Display(Name = "Min line length", GroupName = "Presentation", Order = 5, Description = "Minimal level line length in chart bars")]
        public int MinLineLength {
            get { return minLineLength_; }
            set {
                if (minLineLength_ != value) {
                    minLineLength_ = value;
                    OnPropertyChanged("MinLineLength");
                }
            }
        }

        /// <summary>
        /// Upper limit for line length in bars, default 100. No relation to MinLineLength is
        /// enforced here.
        /// </summary>
        private int maxLineLength_ = 100;

        /// <summary>
        /// Максимально возможная длина линии
        /// </summary>
        [Display(Name = "Max line length", GroupName = "Presentation", Order = 6, Description = "Maximal level line length in chart bars")]
        public int MaxLineLength {
            get { return maxLineLength_; }
            set {
                if (maxLineLength_ != value) {
                    maxLineLength_ = value;
                    OnPropertyChanged("MaxLineLength");
                }
            }
        }

        /// <summary>
        /// On by default. Per its name, this toggles whether line thickness is scaled.
        /// </summary>
        private bool scaleLineThickness_ = true;

        /// <summary>
        /// Масштабировать толщину линий
        /// </summary>
        [Display(Name = "Scale line thickness", GroupName = "Presentation", Order = 7, Description = "")]
        public bool ScaleLineThickness {
            get { return scaleLineThickness_; }
            set {
                if (scaleLineThickness_ != value) {
                    scaleLineThickness_ = value;
                    OnPropertyChanged("ScaleLineThickness");
                }
            }
        }

        /// <summary>
        /// Shape size is measured in bar spaces. The Range attribute limits it to 0.1..200, and the
        /// default is 0.5.
        /// </summary>
        private double minShapeExtent_ = 0.5;

        /// <summary>
        /// Минимально возможная высота пузыря
        /// </summary>
        [Display(Name = "Min shape extent", GroupName = "Presentation", Order = 8, Description = "Minimal bubble or box extent in bar spaces")]
        [Range(0.1, 200)]
        public double MinShapeExtent {
            get { return minShapeExtent_; }
            set {
                if (minShapeExtent_ != value) {
                    minShapeExtent_ = value;
                    OnPropertyChanged("MinShapeExtent");
                }
            }
        }

        /// <summary>
        /// Default of 15 bar spaces, with the same 0.1..200 range as the minimum. No ordering
        /// against MinShapeExtent is checked here.
        /// </summary>
        private double maxShapeExtent_ = 15;

        /// <summary>
        /// Максимальная высота пузыря
        /// </summary>
        [Display(Name = "Max shape extent", GroupName = "Presentation", Order = 9, Description = "Maximal bubble or box extent in bar spaces")]
        [Range(0.1, 200)]
        public double MaxShapeExtent {
            get { return maxShapeExtent_; }
            set {
                if (maxShapeExtent_ != value) {
                    maxShapeExtent_ = value;
                    OnPropertyChanged("MaxShapeExtent");
                }
            }
        }

        /// <summary>
        /// Buy shape fill colour, default Lime. Render uses it for the ask side when MarkerType is
        /// not Line, and CreateUnmanagedGraphics turns it into buyShapeBrushDx_.
        /// </summary>
        private Brush buyShapeBrush_ = Brushes.Lime;

        /// <summary>
        /// buy shape brush
        /// </summary>
        [Display(Name = "Buy shape color", GroupName = "Presentation", Order = 10, Description = "")]
        [XmlIgnore()]
        public Brush BuyShapeBrush {
            // Changing this brush does not rebuild buyShapeBrushDx_ on its own; in this class that
            // happens only in CreateUnmanagedGraphics.
            get { return buyShapeBrush_; }
            set {
                if (!object.Equals(buyShapeBrush_, value)) {
                    buyShapeBrush_ = value;
                    // The string twin is notified first, because its value is derived from this
                    // brush.
                    OnPropertyChanged("BuyShapeBrushSerializable");
                    OnPropertyChanged("BuyShapeBrush");
                }
            }
        }

        /// <summary>
        /// Hidden string form of BuyShapeBrush for XML. It is built by Serialize.BrushToString and
        /// parsed back by Serialize.StringToBrush.
        /// </summary>
        [Browsable(false)]
        public string BuyShapeBrushSerializable {
            get {
                // Computed from the live brush on each read, so it never holds its own copy that
                // could go stale.
                return Serialize.BrushToString(BuyShapeBrush);
            }
            set {
                // The ordinal comparison against the current serialized text skips reparsing when
                // the loaded string matches the brush already set.
                if (!string.Equals(BuyShapeBrushSerializable, value, StringComparison.Ordinal)) {
                    // Assigns through BuyShapeBrush, so both notifications fire there before this
                    // setter raises its own again.
                    BuyShapeBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("BuyShapeBrushSerializable");
                }
            }
        }

        /// <summary>
        /// Border of the buy shape: black, width 1. RenderTargetChanged gives it the current render
        /// target.
        /// </summary>
        private NinjaTrader.Gui.Stroke buyShapeBorderStroke_ = new NinjaTrader.Gui.Stroke(Brushes.Black) { Width = 1 };

        /// <summary>
        /// Обрамление для покупного пузыря
        /// </summary>
        [Display(Name = "Buy shape border", GroupName = "Presentation", Order = 11, Description = "")]
        public Stroke BuyShapeBorderStroke {
            get { return buyShapeBorderStroke_; }
            set {
                if (!object.Equals(buyShapeBorderStroke_, value)) {
                    buyShapeBorderStroke_ = value;
                    OnPropertyChanged("BuyShapeBorderStroke");
                }
            }
        }

        /// <summary>
        /// Sell shape fill, default Red. Render uses it for the bid side when MarkerType is not
        /// Line, and it becomes sellShapeBrushDx_.
        /// </summary>
        private Brush sellShapeBrush_ = Brushes.Red;

        /// <summary>
        /// sell shape brush
        /// </summary>
        [Display(Name = "Sell shape color", GroupName = "Presentation", Order = 12, Description = "")]
        [XmlIgnore()]
        public Brush SellShapeBrush {
            get { return sellShapeBrush_; }
            set {
                if (!object.Equals(sellShapeBrush_, value)) {
                    sellShapeBrush_ = value;
                    OnPropertyChanged("SellShapeBrushSerializable");
                    OnPropertyChanged("SellShapeBrush");
                }
            }
        }

        /// <summary>
        /// Hidden string twin of SellShapeBrush. It has the same round trip and ordinal comparison
        /// as BuyShapeBrushSerializable.
        /// </summary>
        [Browsable(false)]
        public string SellShapeBrushSerializable {
            get {
                return Serialize.BrushToString(SellShapeBrush);
            }
            set {
                if (!string.Equals(SellShapeBrushSerializable, value, StringComparison.Ordinal)) {
                    SellShapeBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("SellShapeBrushSerializable");
                }
            }
        }


        /// <summary>
        /// Обрамление для продажного пузыря
        /// </summary>
        [Display(Name = "Sell shape border", GroupName = "Presentation", Order = 13, Description = "")]
        public Stroke SellShapeBorderStroke {
            // Backed by sellShapeBorderStroke_, which is declared just below this property. Field
            // initializers run before any property access, so it is already set here.
            get { return sellShapeBorderStroke_; }
            set {
                if (!object.Equals(sellShapeBorderStroke_, value)) {
                    sellShapeBorderStroke_ = value;
                    OnPropertyChanged("SellShapeBorderStroke");
                }
            }
        }

        /// <summary>
        /// Black border, width 1, matching the buy shape border.
        /// </summary>
        private NinjaTrader.Gui.Stroke sellShapeBorderStroke_ = new NinjaTrader.Gui.Stroke(Brushes.Black) { Width = 1 };

        /// <summary>
        /// Обрамление айсберга
        /// </summary>
        [Display(Name = "Iceberg color", GroupName = "Presentation", Order = 14, Description = "")]
        public Stroke IcebergBorderStroke {
            // Backed by icebergBorderStroke_, declared after this property. RenderTargetChanged
            // assigns it the render target together with the other strokes.
            get { return icebergBorderStroke_; }
            set {
                if (!object.Equals(icebergBorderStroke_, value)) {
                    icebergBorderStroke_ = value;
                    OnPropertyChanged("IcebergBorderStroke");
                }
            }
        }

        /// <summary>
        /// Fuchsia, dash-dot, width 2. Built with the Stroke constructor that takes a dash style
        /// and a width.
        /// </summary>
        private NinjaTrader.Gui.Stroke icebergBorderStroke_ = new NinjaTrader.Gui.Stroke(Brushes.Fuchsia, DashStyleHelper.DashDot, 2);

        /// <summary>
        /// Default is Saturation. Render passes this mode to Helper.GetColorFunctionDx to choose
        /// how colour is computed.
        /// </summary>
        private ColorMode colorMode_ = ColorMode.Saturation;

        /// <summary>
        /// ColorMode
        /// </summary>
        [XmlIgnore()]
        [Display(Name = "Color mode", GroupName = "Presentation", Order = 15, Description = "")]
        public ColorMode ColorMode {
            // Saved through ColorModeSerialize as an int, because this property has XmlIgnore.
            get { return this.colorMode_; }
            set {
                if (this.colorMode_ != value) {
                    this.colorMode_ = value;
                    OnPropertyChanged("ColorModeSerialize");
                    OnPropertyChanged("ColorMode");
                }
            }
        }

        /// <summary>
        /// Hidden int twin of ColorMode. Its setter casts and assigns through ColorMode, which
        /// raises both notifications.
        /// </summary>
        [Browsable(false)]
        public int ColorModeSerialize {
            get {
                return (int)this.ColorMode;
            }
            set {
                if (ColorModeSerialize != value) {
                    this.ColorMode = (ColorMode)value;
                    OnPropertyChanged("ColorModeSerialize");
                }
            }
        }

        /// <summary>
        /// Picks one of four saturation presets, with a default of 3. Render reads
        /// Helper.SaturationPreset at index SaturationPresetNumber - 1, so values 1..4 map to
        /// indexes 0..3.
        /// </summary>
        private int saturationPresetNumber_ = 3;

        /// <summary>
        /// Степень затухания объема от 1 до 4
        /// </summary>
        [TypeConverter(typeof(SaturationPresetCollectionConverter))]
        [Range(1, 4)]
        [Display(Name = "Saturation preset", GroupName = "Presentation", Order = 16, Description = "")]
        public int SaturationPresetNumber {
            // Set through the property grid with SaturationPresetCollectionConverter, within the
            // Range of 1 to 4.
            get { return saturationPresetNumber_; }
            set {
                if (saturationPresetNumber_ != value) {
                    saturationPresetNumber_ = value;
                    OnPropertyChanged("SaturationPresetNumber");
                }
            }
        }

        /// <summary>
        /// On by default. Per its description, DOM pressure and Market-Limit volumes are shown as a
        /// triangle.
        /// </summary>
        private bool showDOMVolumeMarketLimit_ = true;

        [Display(Name = "Show DOM pressure/Market-Limit", GroupName = "Presentation", Order = 17, Description = "Show DOM pressure/Market-Limit by triangle")]
        public bool ShowDOMVolumeMarketLimit {
            get { return showDOMVolumeMarketLimit_; }
            set {
                if (showDOMVolumeMarketLimit_ != value) {
                    showDOMVolumeMarketLimit_ = value;
                    OnPropertyChanged("ShowDOMVolumeMarketLimit");
                }
            }
        }

        /// <summary>
        /// Line thickness for that triangle, default 2. The choices in the grid come from
        /// TriangleLineThicknessCollectionConverter.
        /// </summary>
        private int domVolumeMarketLimitLineThickness_ = 2;

        [TypeConverter(typeof(TriangleLineThicknessCollectionConverter))]
        [Display(Name = "DOM pressure/Market-Limit triangle line thickness", GroupName = "Presentation", Order = 18, Description = "")]
        public int DOMVolumeMarketLimitLineThickness {
            get { return domVolumeMarketLimitLineThickness_; }
            set {
                if (domVolumeMarketLimitLineThickness_ != value) {
                    domVolumeMarketLimitLineThickness_ = value;
                    OnPropertyChanged("DOMVolumeMarketLimitLineThickness");
                }
            }
        }

        /// <summary>
        /// Off by default. Per its description, it shows the trade POC only in Bar mode.
        /// </summary>
        private bool showTradePOC_ = false;

        /// <summary>
        /// Отображать POC трейдов в барах
        /// </summary>
        [Display(Name = "Show trade POC", GroupName = "Presentation", Order = 30, Description = "Show trade POC in Bar mode")]
        public bool ShowTradePOC {
            get { return showTradePOC_; }
            set {
                if (showTradePOC_ != value) {
                    showTradePOC_ = value;
                    OnPropertyChanged("ShowTradePOC");
                }
            }
        }

        /// <summary>
        /// Default is OutsideLeft. Like the other enum settings, it is saved through an int twin,
        /// VolumesPositionSerialize.
        /// </summary>
        private VolumesPosition volumesPosition_ = VolumesPosition.OutsideLeft;

        [XmlIgnore()]
        [Display(Name = "Volume position", GroupName = "Presentation", Order = 31, Description = "")]
        public VolumesPosition VolumesPosition {
            get { return this.volumesPosition_; }
            set {
                if (this.volumesPosition_ != value) {
                    this.volumesPosition_ = value;
                    OnPropertyChanged("VolumesPositionSerialize");
                    OnPropertyChanged("VolumesPosition");
                }
            }
        }

        /// <summary>
        /// Hidden int form of VolumesPosition for XML.
        /// </summary>
        [Browsable(false)]
        public int VolumesPositionSerialize {
            get {
                return (int)this.VolumesPosition;
            }
            set {
                if (VolumesPositionSerialize != value) {
                    this.VolumesPosition = (VolumesPosition)value;
                    OnPropertyChanged("VolumesPositionSerialize");
                }
            }
        }

        /// <summary>
        /// Arial at size 12 by default. It is replaced as a whole object, and the comparison uses
        /// object.Equals.
        /// </summary>
        private NinjaTrader.Gui.Tools.SimpleFont volumeTextSimpleFont_ = new NinjaTrader.Gui.Tools.SimpleFont { Family = new System.Windows.Media.FontFamily("Arial"), Size = 12 };

        [Display(Name = "Volume text font", GroupName = "Presentation", Order = 32, Description = "")]
        public NinjaTrader.Gui.Tools.SimpleFont VolumeTextSimpleFont {
            get { return volumeTextSimpleFont_; }
            set {
                if (!object.Equals(volumeTextSimpleFont_, value)) {
                    volumeTextSimpleFont_ = value;
                    OnPropertyChanged("VolumeTextSimpleFont");
                }
            }
        }

        /// <summary>
        /// On by default. Per its name, it turns on automatic scaling of volume text.
        /// </summary>
        private bool autoscaleVolumeText_ = true;

        [Display(Name = "Auto-scale volume text", GroupName = "Presentation", Order = 33, Description = "")]
        public bool AutoscaleVolumeText {
            get { return autoscaleVolumeText_; }
            set {
                if (autoscaleVolumeText_ != value) {
                    autoscaleVolumeText_ = value;
                    OnPropertyChanged("AutoscaleVolumeText");
                }
            }
        }

        /// <summary>
        /// Colour of buy volume text drawn inside a shape, default White. Initialize hands this
        /// brush to the BigTradeMVC constructor.
        /// </summary>
        private Brush buyInShapeVolumeBrush_ = Brushes.White;

        [Display(Name = "Buy volume in shape color", GroupName = "Presentation", Order = 40, Description = "")]
        [XmlIgnore()]
        public Brush BuyInShapeVolumeBrush {
            get { return buyInShapeVolumeBrush_; }
            set {
                if (!object.Equals(buyInShapeVolumeBrush_, value)) {
                    buyInShapeVolumeBrush_ = value;
                    // The string twin is raised before this property, as with the other brush
                    // settings.
                    OnPropertyChanged("BuyInShapeVolumeBrushSerializable");
                    OnPropertyChanged("BuyInShapeVolumeBrush");
                }
            }
        }

        /// <summary>
        /// Hidden string form of BuyInShapeVolumeBrush, converted with Serialize.BrushToString and
        /// StringToBrush.
        /// </summary>
        [Browsable(false)]
        public string BuyInShapeVolumeBrushSerializable {
            get {
                return Serialize.BrushToString(BuyInShapeVolumeBrush);
            }
            set {
                if (!string.Equals(BuyInShapeVolumeBrushSerializable, value, StringComparison.Ordinal)) {
                    BuyInShapeVolumeBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("BuyInShapeVolumeBrushSerializable");
                }
            }
        }

        /// <summary>
        /// Colour of sell volume text inside a shape, default White. Like the buy brush, it is
        /// passed to BigTradeMVC in Initialize.
        /// </summary>
        private Brush sellInShapeVolumeBrush_ = Brushes.White;

        [Display(Name = "Sell volume in shape color", GroupName = "Presentation", Order = 41, Description = "")]
        [XmlIgnore()]
        public Brush SellInShapeVolumeBrush {
            get { return sellInShapeVolumeBrush_; }
            set {
                if (!object.Equals(sellInShapeVolumeBrush_, value)) {
                    sellInShapeVolumeBrush_ = value;
                    OnPropertyChanged("SellInShapeVolumeBrushSerializable");
                    OnPropertyChanged("SellInShapeVolumeBrush");
                }
            }
        }

        /// <summary>
        /// Hidden string twin of SellInShapeVolumeBrush for XML.
        /// </summary>
        [Browsable(false)]
        public string SellInShapeVolumeBrushSerializable {
            get {
                return Serialize.BrushToString(SellInShapeVolumeBrush);
            }
            set {
                if (!string.Equals(SellInShapeVolumeBrushSerializable, value, StringComparison.Ordinal)) {
                    SellInShapeVolumeBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("SellInShapeVolumeBrushSerializable");
                }
            }
        }

        /////////////////////////////////
        // Other properties
        private bool drawOnRightMargin_ = true;

        /// <summary>
        /// Отображать линии справа от графика
        /// </summary>
        [Display(Name = "Draw lines on right margin", GroupName = "Other", Order = 1, Description = "")]
        public bool DrawOnRightMargin {
            // On by default. Per its description, it draws lines on the chart's right margin.
            get { return drawOnRightMargin_; }
            set {
                if (drawOnRightMargin_ != value) {
                    drawOnRightMargin_ = value;
                    OnPropertyChanged("DrawOnRightMargin");
                }
            }
        }

        /// <summary>
        /// Has no field of its own in this class. It reads and writes showPopupInfo directly.
        /// </summary>
        [Display(Name = "Show pop-up info", GroupName = "Other", Order = 2, Description = "Show detailed popup info on mouse move over order book")]
        public bool ShowPopupInfo {
            get {
                return showPopupInfo;
            }
            set {
                // Compares through the getter, so the check and the store use the same
                // showPopupInfo field.
                if (ShowPopupInfo != value) {
                    showPopupInfo = value;
                    OnPropertyChanged("ShowPopupInfo");
                }
            }
        }

        /// <summary>
        /// On by default. Per its description, ticks in the popup are ordered by volume,
        /// descending.
        /// </summary>
        private bool orderTicks_ = true;

        /// <summary>
        /// Order ticks in popup by volume in descending order
        /// </summary>
        [Display(Name = "Order ticks in pop-up", GroupName = "Other", Order = 3, Description = "Order ticks by volume in popup")]
        public bool OrderTicks {
            get { return orderTicks_; }
            set {
                if (orderTicks_ != value) {
                    orderTicks_ = value;
                    OnPropertyChanged("OrderTicks");
                }
            }
        }

        /// <summary>
        /// Off by default. Notify(Trade) plays a sound only when this is true and UsageMode is
        /// Chart.
        /// </summary>
        private bool useBigTradeAlert_ = false;

        /// <summary>
        /// Use alert on time of filtered trade or iceberg
        /// </summary>
        [Display(Name = "Alert", GroupName = "Notifications", Order = 1, Description = "Use alert on filtered trade or iceberg")]
        public bool UseBigTradeAlert {
            // Read on each call to Notify(Trade), so a change takes effect with the next trade.
            get { return useBigTradeAlert_; }
            set {
                if (useBigTradeAlert_ != value) {
                    useBigTradeAlert_ = value;
                    OnPropertyChanged("UseBigTradeAlert");
                }
            }
        }

        /// <summary>
        /// File name only. Notify combines it with Globals.InstallDir and a sounds subfolder to
        /// build the full path, and it is used for Ask-side trades.
        /// </summary>
        private string buyBigTradeAlert_ = "bigtrade.wav";

        [Display(Name = "Buy sound", GroupName = "Notifications", Order = 2, Description = "Alert on filtered buy trade or buy iceberg")]
        public string BuyBigTradeAlert {
            get { return buyBigTradeAlert_; }
            set {
                if (!string.Equals(buyBigTradeAlert_, value, StringComparison.Ordinal)) {
                    buyBigTradeAlert_ = value;
                    OnPropertyChanged("BuyBigTradeAlert");
                }
            }
        }

        /// <summary>
        /// Sound file for every trade whose side is not Ask, joined to the same sounds folder as
        /// the buy sound.
        /// </summary>
        private string sellBigTradeAlert_ = "bigtrade.wav";

        [Display(Name = "Sell sound", GroupName = "Notifications", Order = 3, Description = "Alert on filtered sell trade or sell iceberg")]
        public string SellBigTradeAlert {
            get { return sellBigTradeAlert_; }
            set {
                if (!string.Equals(sellBigTradeAlert_, value, StringComparison.Ordinal)) {
                    sellBigTradeAlert_ = value;
                    OnPropertyChanged("SellBigTradeAlert");
                }
            }
        }

        /// <summary>
        /// Off by default. Notify sends mail only when this is true and BigTradeEmail is neither
        /// null nor empty.
        /// </summary>
        private bool useBigTradeEmail_ = false;

        [Display(Name = "Send Email", GroupName = "Notifications", Order = 4, Description = "Send email on filtered big trade or iceberg")]
        public bool UseBigTradeEmail {
            get { return useBigTradeEmail_; }
            set {
                if (useBigTradeEmail_ != value) {
                    useBigTradeEmail_ = value;
                    OnPropertyChanged("UseBigTradeEmail");
                }
            }
        }

        /// <summary>
        /// Starts as null, and Notify skips email while it is null or empty. The address is used as
        /// both sender and recipient.
        /// </summary>
        private string bigTradeEmail_;

        [Display(Name = "Email address", GroupName = "Notifications", Order = 5, Description = "Email address send to")]
        public string BigTradeEmail {
            get { return bigTradeEmail_; }
            set {
                if (!string.Equals(bigTradeEmail_, value, StringComparison.Ordinal)) {
                    bigTradeEmail_ = value;
                    OnPropertyChanged("BigTradeEmail");
                }
            }
        }

        /// <summary>
        /// Overrides a base setting so it shows in the property grid (Browsable true). Defaults to
        /// true.
        /// </summary>
        private bool optimizeRenderPerformance_ = true;

        [Browsable(true)]
        public override bool OptimizeRenderPerformance {
            get { return optimizeRenderPerformance_; }
            set {
                if (optimizeRenderPerformance_ != value) {
                    optimizeRenderPerformance_ = value;
                    OnPropertyChanged("OptimizeRenderPerformance");
                }
            }
        }

        /// <summary>
        /// Default of 100 ms, also made visible in the grid through the override.
        /// </summary>
        private int maximalRenderMs_ = 100;

        [Browsable(true)]
        public override int MaximalRenderMs {
            get { return maximalRenderMs_; }
            set {
                if (maximalRenderMs_ != value) {
                    maximalRenderMs_ = value;
                    OnPropertyChanged("MaximalRenderMs");
                }
            }
        }

        /// <summary>
        /// A get-only override that returns the base value unchanged. It exists only to attach the
        /// Orderflow display metadata and make the property visible.
        /// </summary>
        [Display(Name = "'Reconstruct tape' apply", GroupName = "Orderflow", Order = 4, Description = "How to apply 'Reconstruct tape' option")]
        [Browsable(true)]
        public override OrderflowApplyMode OrderflowApplyMode {
            get { return base.OrderflowApplyMode; }
        }


        /// <summary>
        /// Direct2D copies of the shape brushes, tied to the current RenderTarget.
        /// CreateUnmanagedGraphics assigns them and DisposeUnmanagedGraphics releases them and sets
        /// them to null.
        /// </summary>
        private SharpDX.Direct2D1.Brush sellShapeBrushDx_;
        private SharpDX.Direct2D1.Brush buyShapeBrushDx_;

        /// <summary>
        /// Must run before Render, because Render calls IndicatorMVC.Render.
        /// </summary>
        public override void Initialize() {
            // The base runs first, and then indicatorMVC is assigned.
            base.Initialize();
            // Passes the in-shape volume brushes as they are at this moment. Later changes to
            // those properties are not passed again from this class.
            indicatorMVC = new BigTradeMVC(this, BuyInShapeVolumeBrush, SellInShapeVolumeBrush);
            // Turns on the base class's SmoothRender flag once the view model exists.
            SmoothRender = true;
        }

        /// <summary>
        /// Returns false on every call.
        /// </summary>
        public override bool NoTickReplayHistoricalSupport() {
            return false;
        }


        /// <summary>
        /// Forwards every market depth event to OnMarketDepthExceptionWrapper and does nothing else
        /// here.
        /// </summary>
        protected override void OnMarketDepth(MarketDepthEventArgs e) {
            OnMarketDepthExceptionWrapper(e);
        }

        /// <summary>
        /// The base render always runs. This indicator's own drawing is added only when
        /// CheckLicense(4) returns true.
        /// </summary>
        public override void Render(ChartControl chartControl, ChartScale chartScale) {
            base.Render(chartControl, chartScale);
            if (CheckLicense(4)) {
                Brush bidBrush;
                Brush askBrush;

                ChartPanel chartPanel = GetChartPanel();

                // Bid maps to sell and ask to buy. Line markers take colours from the line
                // strokes, while every other marker type uses the shape fill brushes.
                bidBrush = MarkerType == TradeMarkerType.Line ? SellLineStroke.Brush : SellShapeBrush;
                askBrush = MarkerType == TradeMarkerType.Line ? BuyLineStroke.Brush : BuyShapeBrush;
                // In non-Line modes the Direct2D brushes come from sellShapeBrushDx_ and
                // buyShapeBrushDx_. These are null until CreateUnmanagedGraphics has run for a
                // non-null RenderTarget.
                SharpDX.Direct2D1.Brush bidBrushDX = MarkerType == TradeMarkerType.Line ? SellLineStroke.BrushDX : sellShapeBrushDx_;
                SharpDX.Direct2D1.Brush askBrushDX = MarkerType == TradeMarkerType.Line ? BuyLineStroke.BrushDX : buyShapeBrushDx_;

                // The width leaves out the right bar margin. For example, a panel with W = 800 and
                // BarMarginRight = 60 gives a 740-pixel-wide area starting at chartPanel.X.
                BigTradeRenderArgs args = new BigTradeRenderArgs() {
                    Bounds = new System.Drawing.Rectangle(chartPanel.X, chartPanel.Y,
                                                          chartPanel.W - chartControl.Properties.BarMarginRight, chartPanel.H),
                    FromIndex = ChartBars.FromIndex, FromIndexAdjusted = ChartBars.FromIndex, 
                    ToIndex = ChartBars.ToIndex, ToIndexAdjusted = ChartBars.ToIndex,
                    Presentation = new Presentation() {
                        ChartControl = chartControl,
                        ChartScale = chartScale,
                        RenderTarget = RenderTarget
                    }
                };
                // Only slot 0 of ColorRender is filled. The extremal brushes reuse the normal bid
                // and ask brushes, so extremes use the same colours.
                args.ColorRender[0] = new ColorRenderArgs() {
                    BidBrush = bidBrush, AskBrush = askBrush,
                    BidExtremalBrush = bidBrush, AskExtremalBrush = askBrush,
                    BidBrushDx = bidBrushDX, AskBrushDx = askBrushDX,
                    BidExtremalBrushDx = bidBrushDX, AskExtremalBrushDx = askBrushDX,
                    MinAlpha = (byte)Helper.SaturationPreset[SaturationPresetNumber - 1].MinAlpha,
                    MaxAlpha = (byte)Helper.SaturationPreset[SaturationPresetNumber - 1].MaxAlpha,
                    ColorFunctionDx = Helper.GetColorFunctionDx(this.ColorMode, false)
                };

                // All drawing of trades is left to the view model, which gets the packed bounds,
                // visible bar range and colours.
                IndicatorMVC.Render(args);
            }
        }

        /// <summary>
        /// Does nothing when RenderTarget is null, so existing Direct2D brushes are kept until a
        /// usable target arrives.
        /// </summary>
        public override void RenderTargetChanged() {
            if (RenderTarget != null) {
                // Disposes first so the old target's brushes are released before new ones are made
                // for the new target.
                DisposeUnmanagedGraphics();
                CreateUnmanagedGraphics();
                // Each stroke gets the new target so its BrushDX, which Render reads in Line mode,
                // belongs to the same device.
                BuyLineStroke.RenderTarget = RenderTarget;
                SellLineStroke.RenderTarget = RenderTarget;
                BuyShapeBorderStroke.RenderTarget = RenderTarget;
                SellShapeBorderStroke.RenderTarget = RenderTarget;
                IcebergBorderStroke.RenderTarget = RenderTarget;
                // The null-conditional call allows this to run before Initialize has created the
                // view model.
                IndicatorMVC?.RenderTargetChanged();
            }
        }

        /// <summary>
        /// Builds Direct2D brushes from the current WPF shape brushes on RenderTarget.
        /// RenderTargetChanged calls this only after checking that the target is not null.
        /// </summary>
        protected override void CreateUnmanagedGraphics() {
            sellShapeBrushDx_ = SellShapeBrush.ToDxBrush(RenderTarget);
            buyShapeBrushDx_ = BuyShapeBrush.ToDxBrush(RenderTarget);
        }

        /// <summary>
        /// Setting each field to null after disposing makes a repeated call harmless, because ?.
        /// skips a brush that is already null.
        /// </summary>
        protected override void DisposeUnmanagedGraphics() {
            sellShapeBrushDx_?.Dispose();
            sellShapeBrushDx_ = null;
            buyShapeBrushDx_?.Dispose();
            buyShapeBrushDx_ = null;
        }

        /// <summary>
        /// Freezing makes a WPF brush read-only and usable from other threads. The CanFreeze checks
        /// avoid the exception Freeze throws when a brush cannot be frozen.
        /// </summary>
        protected override void FreezeCustomBrushes() {
            base.FreezeCustomBrushes();
            if (BuyShapeBrush.CanFreeze) {
                BuyShapeBrush.Freeze();
            }
            if (SellShapeBrush.CanFreeze) {
                SellShapeBrush.Freeze();
            }
            if (BuyInShapeVolumeBrush.CanFreeze) {
                BuyInShapeVolumeBrush.Freeze();
            }
            if (SellInShapeVolumeBrush.CanFreeze) {
                SellInShapeVolumeBrush.Freeze();
            }
            // The two line-stroke brushes are frozen last, after the four fill and text brushes.
            BuyLineStroke.Brush.Freeze();
            SellLineStroke.Brush.Freeze();
        }

        /// <summary>
        /// Returns the fixed name "mzBigTrade".
        /// </summary>
        public override string IndicatorName() {
            return "mzBigTrade";
        }

        /// <summary>
        /// Quote events are ignored by this indicator.
        /// </summary>
        public override void Notify(QuoteEventArgs e) {
        }

        /// <summary>
        /// Execution events are ignored as well. Of the Notify overloads, only the Trade overload
        /// acts.
        /// </summary>
        public override void Notify(ExecutionEventArgs e) {
        }

        /// <summary>
        /// Builds the message at most once and shares it between the alert and the email. Each
        /// notification checks its own switches, so either, both or neither may fire.
        /// </summary>
        public override void Notify(Trade trade) {
            string message = "";
            // Sound alerts are only raised in Chart mode. Email below does not check UsageMode.
            if (UsageMode == IndicatorMode.Chart && UseBigTradeAlert) {
                // Ask-side trades get the buy sound, and every other side gets the sell sound.
                string sound = trade.Side == TradeSide.Ask ? BuyBigTradeAlert : SellBigTradeAlert;
                message = GetBigTradeMessage(trade);
                // The alert id includes trade.Id, so each trade gets its own alert id. The sound
                // path is InstallDir followed by the sounds folder and the file name.
                Alert("mzBT " + trade.Id, AlertPriority.High, message, Globals.InstallDir + @"\sounds\" + sound, 0,
                      Brushes.Black, Brushes.LightGray);
            }
            if (UseBigTradeEmail && !String.IsNullOrEmpty(BigTradeEmail)) {
                // Reuses the alert text when it was built above. Otherwise the message is
                // formatted here, for example when alerts are off or UsageMode is not Chart.
                if (String.IsNullOrEmpty(message)) {
                    message = GetBigTradeMessage(trade);
                }
                // Sends from and to the same address, with this indicator's ToString() as the
                // subject.
                Globals.SendMail(BigTradeEmail, BigTradeEmail, ToString(), message);
            }
        }

        /// <summary>
        /// Volumes appear in a fixed order: total, iceberg, DOM pressure and Market-Limit. For
        /// example, 120, 40, 0 and 0 print as 120/40/0/0-Lot, followed by the Hi-Lo prices and the
        /// time as H:mm:ss, such as 9:05:07.
        /// </summary>
        private string GetBigTradeMessage(Trade trade) {
            return
                $"BigTrade {trade.Side.ToBuySellString()}: {trade.Volume}/{trade.IcebergVolume}/{trade.DomPressureVolume}/{trade.MarketLimitVolume}-Lot @{trade.Hi}-{trade.Lo} {trade.Time:H:mm:ss}";
        }
    }
}
