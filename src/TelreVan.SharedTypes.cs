/*
 * Declares the shared contracts of an order-flow charting add-on built on NinjaTrader: option
 * enums, two plain value structs, and the interfaces through which indicators, model items, view
 * items and trade records reach one another. Market data arrives as IMarketDataEvent objects
 * passed to OnDataEvent on IDataItem and IModelItem2. Model items are refreshed with
 * RefreshModelArgs and linked to IViewItem objects, which, as IVisual, compute bounds and draw
 * from RenderArgs. IIndicator is the host-facing surface for chart geometry, logging and
 * licensing, and IIndicatorMVC takes mouse, keyboard, quote and depth input alongside model
 * refresh and render calls. Nothing here carries behaviour: every member is a declaration, a field
 * or a constant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.Gui.NinjaScript;
using NinjaTrader.Gui.Tools;
using NinjaTrader.Gui.Chart;
using SharpDX;
using SharpDX.DirectWrite;
using TelreVan;

namespace TelreVan
{
    /// <summary>
    /// Assigning this value type copies the enum value and the interface reference, so every copy
    /// still points at the same IMarketDataEvent object.
    /// </summary>
    public struct ActualizeArgs
    {
        public ActualizeAction Action;
        public IMarketDataEvent MarketDataEvent;
    }

    public enum ActualizeAction
    {
    }

    public enum AlertEvent
    {
        LevelTouch,
        LevelCross,
    }

    /// <summary>
    /// BarMaxValue and CellScale have the same member names and the same underlying values (Chart =
    /// 0, All = 1), but they are distinct types, so one cannot be assigned to the other without an
    /// explicit cast.
    /// </summary>
    public enum BarMaxValue
    {
        Chart,
        All,
    }

    public enum CellScale
    {
        Chart,
        All,
    }

    /// <summary>
    /// FootprintPresentation uses this enum for three separate fields (scale, colour and gradient
    /// source), so each of those can pick Volume, Delta or TradesNumber independently.
    /// </summary>
    public enum ClusterDataSource
    {
        Volume,
        Delta,
        TradesNumber,
    }

    /// <summary>
    /// Unlike BarMaxValue and CellScale, Bar is the first constant here, so a default-initialised
    /// ClusterScale is Bar (0) rather than Chart.
    /// </summary>
    public enum ClusterScale
    {
        Bar,
        Chart,
        All,
    }

    /// <summary>
    /// None is the last constant (value 2), so a default-initialised ClusterStyle is Brick, not
    /// None.
    /// </summary>
    public enum ClusterStyle
    {
        Brick,
        Histogram,
        None,
    }

    /// <summary>
    /// This enum is shared by FootprintPresentation, IBigTradesIndicator and IMarketDepthIndicator,
    /// so adding or reordering constants changes the stored values seen by all three.
    /// </summary>
    public enum ColorMode
    {
        Solid,
        Saturation,
        Heatmap,
        GrayScaleHeatmap,
        Custom,
    }

    /// <summary>
    /// This is exposed through IController.ControlState. None is 0, so a default value of this type
    /// is None.
    /// </summary>
    public enum ControlState
    {
        None,
        AddingClick1,
        AddingClick2,
        Moving,
        Resizing,
        Removing,
    }

    /// <summary>
    /// IVolumeDeltaIndicator.DeltaMode reads and writes this enum. Histogram is 0 and therefore the
    /// default.
    /// </summary>
    public enum DeltaMode
    {
        Histogram,
        Candles,
        Cumulative,
    }

    /// <summary>
    /// Here None is the first constant (0), so unlike ClusterStyle and FootprintStyle, the default
    /// value is None.
    /// </summary>
    public enum FootprintImbalanceMarker
    { 
        None,
        NoValues,
        Always,
    }

    /// <summary>
    /// This mutable value type groups footprint drawing settings. Copying it copies each field, but
    /// the brushes and the two arrays are reference types, so a copy still shares those objects,
    /// and changing an array element through one copy is visible through the other.
    /// </summary>
    public struct FootprintPresentation
    {
        public FootprintStyle FootprintStyle;
        public ClusterStyle ClusterStyle;
        public ClusterScale ClusterScale;
        public ClusterDataSource ClusterScaleSource;
        public ClusterDataSource ClusterColorSource;
        public ClusterDataSource ClusterGradientSource;

        public System.Windows.Media.Brush ClusterBrush;
        public System.Windows.Media.Brush BidBrush;
        public System.Windows.Media.Brush AskBrush;
        public System.Windows.Media.Brush NegativeDeltaBrush;
        public System.Windows.Media.Brush PositiveDeltaBrush;
        public ColorMode ColorMode;
        /// <summary>
        /// CustomValueFilter and CustomValueBrush are separate arrays. Nothing in this struct ties
        /// their lengths together, and in a default FootprintPresentation both are null, so code
        /// that walks them in step has to check both.
        /// </summary>
        public long[] CustomValueFilter;
        public System.Windows.Media.Brush[] CustomValueBrush;

        public bool ShowValues;
        public float ValuesDivider;
        public int ValuesDecimalPlaces;
        public System.Windows.Media.Brush ValuesBrush;
        public SimpleFont ValuesFont;
    }

    /// <summary>
    /// Combine members with bitwise OR and test them with &amp; or HasFlag. The values are single
    /// bits.
    /// </summary>
    [Flags]
    public enum FootprintRenderFlags
    {
        /// <summary>
        /// HasFlag(None) returns true for every value, because x &amp; 0 is always 0. Testing for
        /// "no flags" therefore has to use == None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Because each constant is a distinct power of two, a combination such as Ladder | Text |
        /// Border = 1 + 4 + 16 = 21 can be split back into exactly those three flags with &amp;.
        /// </summary>
        Ladder = 1,
        BarPOC = 2,
        Text = 4,
        BarVA = 8,
        Border = 16,
        Imbalance = 32,
        Absorption = 64,
        UnfinishedAuction = 128,
        BarStatistic = 256,
        SRZones = 512,
        /// <summary>
        /// All is the sum of every member, 1 + 2 + 4 + 8 + 16 + 32 + 64 + 128 + 256 + 512 = 1023. A
        /// new flag must be added here as well, or All will not include it.
        /// </summary>
        All = 2 + 4 + 8 + 16 + 32 + 64 + 128 + 256 + 512 + 1,
    }

    /// <summary>
    /// None is the last constant (6), so a default-initialised FootprintStyle is BidAsk (0), not
    /// None.
    /// </summary>
    public enum FootprintStyle
    {
        BidAsk,
        Volume,
        Delta,
        TradesNumber,
        Bid,
        Ask,
        None,
    }

    /// <summary>
    /// Rows is get-only, so the array reference cannot be replaced through this interface, although
    /// the lists it holds are still mutable objects. AggregateCloneRows, GetVolume and
    /// GetTotalVolume each take a TradeSide, so every query is made for one side.
    /// </summary>
    public interface IOrderBook
    {
        int MarketDepth { get; set; }
        bool MultipleMarketMaker { get; set; }
        System.Collections.Generic.List<OrderBookPosition>[] Rows { get; }
        System.Collections.Generic.List<OrderBookPosition> AggregateCloneRows(TradeSide side);
        long GetVolume(TradeSide side);
        long GetTotalVolume(TradeSide side);
    }

    /// <summary>
    /// ITickIndicator already extends IIndicator. C# merges the two inheritance paths, so an
    /// implementer supplies each IIndicator member once, plus the members of IOrderFlowIndicator.
    /// </summary>
    public interface IOrderflowIndicator : IOrderFlowIndicator, IIndicator, ITickIndicator
    {
        OrderflowCalculationMode OrderflowCalculationMode { get; set; }
        OrderFlowOrderType OrderType { get; set; }
        bool ReconstructTape { get; set; }
        OrderflowApplyMode OrderflowApplyMode { get; set; }
        IcebergAlgo IcebergAlgo { get; set; }
        int FuzzyTimeFilter { get; set; }
    }

    /// <summary>
    /// Through IOrderflowIndicator, an implementer must also supply every order-flow, tick and
    /// IIndicator member. The DOM pressure, market-limit, VolumesPosition, ShowDOMVolumeMarketLimit
    /// and ShowTradePOC members are get-only here, so code holding only this interface can read
    /// them but not assign them.
    /// </summary>
    public interface IBigTradesIndicator : IBigTradeIndicator, IOrderflowIndicator, IIndicator, ITickIndicator
    {
        long TradeFilterMin { get; set; }
        long TradeFilterMax { get; set; }
        long IcebergFilterMin { get; set; }
        long DomPressureFilterMin { get; }
        long DomPressureFilterMax { get; }
        long MarketLimitFilterMin { get; }
        long MarketLimitFilterMax { get; }
        TradeFilterLogic FilterLogic { get; set; }
        int AggressionFilterMin { get; set; }
        int AggressionFilterMax { get; set; }
        bool Smart { get; set; }
        int ShowLastNTrades { get; set; }
        TradeMarkerType MarkerType { get; set; }
        TradeMarkerPosition MarkerPosition { get; set; }
        int MinLineLength { get; set; }
        int MaxLineLength { get; set; }
        bool ScaleLineThickness { get; set; }
        double MinShapeExtent { get; set; }
        double MaxShapeExtent { get; set; }
        ColorMode ColorMode { get; set; }
        bool DrawOnRightMargin { get; set; }
        VolumesPosition VolumesPosition { get; }
        bool ShowDOMVolumeMarketLimit { get; }
        bool ShowTradePOC { get; }
        bool OrderTicks { get; set; }

        bool UseBigTradeAlert { get; set; }
        string BuyBigTradeAlert { get; set; }
        string SellBigTradeAlert { get; set; }
        bool UseBigTradeEmail { get; set; }
        string BigTradeEmail { get; set; }
    }

    /// <summary>
    /// This is an ITrade that also exposes a TradeList through its get-only Trades property. The
    /// list object cannot be swapped through this interface.
    /// </summary>
    public interface IAggregatedTrade : ITrade
    {
        TradeList Trades { get; }
    }

    /// <summary>
    /// Render takes the same RenderArgs type as IVisual.Render. Zones is an array of lists, so each
    /// slot holds its own list of ISRZone.
    /// </summary>
    public interface IBarSRZones
    {
        SRZoneType Type { get; }
        List<ISRZone>[] Zones { get; }
        bool HasZones();
        void Render(RenderArgs args);
    }

    /// <summary>
    /// Both members are get-only, so a caller can observe the selected view item and the control
    /// state but not set them through this interface.
    /// </summary>
    public interface IController
    {
        IViewItem Selected { get; }
        ControlState ControlState { get; }
    }

    /// <summary>
    /// Prior returns another IDataItem, which lets items be chained to one another. Clone returns
    /// the interface type, so callers never need the concrete class.
    /// </summary>
    public interface IDataItem
    {
        IIndicator Indicator { get; }
        bool IsCompleted { get; }
        bool IsFirstBarOfSession { get; }
        IDataItem Prior { get; }
        long Volume { get; }
        DateTime Begin { get; }
        int BeginBarIdx { get; }

        void OnDataEvent(IMarketDataEvent e);
        void Clear();
        IDataItem Clone();
    }

    /// <summary>
    /// The per-price maps are SortedDictionary objects, so enumerating Volumes, BuyVolumes,
    /// SellVolumes or TradesNumbers yields prices in ascending numeric order. Keys are doubles, so
    /// a lookup matches only a bit-identical price: 100.0 + 0.25 finds the key 100.25, but two
    /// computations that differ in the last bit miss each other.
    /// </summary>
    public interface IFootprintBar : IModelItem
    {
        double Open { get; }
        double Close { get; }
        double Hi { get; }
        double Lo { get; }
        bool IsNewHi { get; }
        bool IsNewLo { get; }
        int RangeTicks { get; }
        int RangeLevels { get; }
        int BarIdx { get; }
        bool IsFirstBarOfSession { get; }

        SortedDictionary<double, long> Volumes { get; }
        SortedDictionary<double, long> BuyVolumes { get; }
        SortedDictionary<double, long> SellVolumes { get; }

        /// <summary>
        /// Imbalances and Absorptions are arrays of price maps. This interface does not fix how
        /// many slots each array holds.
        /// </summary>
        SortedDictionary<double, long>[] Imbalances { get; }
        SortedDictionary<double, long>[] Absorptions { get; }

        IBarSRZones ImbalanceSRZones { get; }
        IBarSRZones AbsorptionSRZones { get; }

        double POC { get; }
        List<KeyValuePair<double, long>> POCLevels { get; }
        double VAH { get; }
        double VAL { get; }
        long Volume { get; }
        long BuyVolume { get; }
        long SellVolume { get; }
        long Delta { get; }
        long AbsoluteDeltaTotal { get; }
        double DeltaPercentage { get; }
        long AbsoluteDeltaAverage { get; }
        long DeltaCumulative { get; }
        long DeltaChange { get; }
        long MinDelta { get; }
        long MaxDelta { get; }
        long COTHigh { get; }
        long COTLow { get; }
        double UnfinishedAuctionHigh { get; }
        double UnfinishedAuctionLow { get; }
        long POCVolume { get; }
        /// <summary>
        /// POCVolume is a single total, and GetPOCVolume asks the same question for one TradeSide.
        /// </summary>
        long GetPOCVolume(TradeSide side);
        long MaxAbsDelta { get; }

        // Trades number
        int MaxTradesNumber { get; }
        long TradesNumber { get; }
        SortedDictionary<double, int> TradesNumbers { get; }

        /// <summary>
        /// ISession itself extends IFootprintBar, so a session answers every bar query and adds
        /// int-keyed series of POC, VAH, VAL and cumulative delta.
        /// </summary>
        ISession Session { get; }

        /// <summary>
        /// These are settable properties, not events. Assigning one replaces the stored handler
        /// instead of adding to it, unless the caller combines delegates itself.
        /// </summary>
        OrderflowEventHandler OnImbalance { get; set; }
        OrderflowEventHandler OnAbsorption { get; set; }
    }

    public interface IIndicator
    {
        int ChartUID();
        IIndicatorMVC IndicatorMVC { get; }
        bool IsWorking { get; }
        bool IsRealtime { get; }
        bool IsOnBarClose { get; }
        int __BarsInProgress { get; }
        bool IsHistoricalBidAsk { get; }
        ModelIncrementRefresh ModelIncrementRefresh { get; set; }
        bool CheckModelIncrementalRefresh(bool refreshEventOccured);
        string ProductName { get; }
        string Version { get; }
        string IndicatorName();
        IndicatorMode UsageMode { get; }
        bool Visible { get; set; }
        bool HasInstrument { get; }
        double __TickSize { get; }
        int __CurrentBar { get; }
        bool __IsFirstTickOfBar { get; }
        bool __IsFirstBarOfSession { get; }
        bool Is1TickChart { get; }
        bool IsMinuteChart { get; }
        double __MinValue { get; set; }
        double __MaxValue { get; set; }
        bool __IsVisible { get; }
        bool __IsOverlay { get; set; }
        bool __ShowPopupInfo { get; set; }
        bool HasPresentationControl { get; }
        bool ShowHint { get; }
        bool OptimizeRenderPerformance { get; }

        int MaximalRenderMs { get; }
        object Sync { get; }

        bool CheckLicense(int features);
        bool IsLicenseCheckerReady { get; }

        /// <summary>
        /// This is a WPF Dispatcher. WPF objects it owns may only be touched on its thread, so work
        /// coming from other threads must be posted through it with Invoke or BeginInvoke.
        /// </summary>
        System.Windows.Threading.Dispatcher __Dispatcher { get; }
        /// <summary>
        /// This event uses the System.ComponentModel handler signature (sender,
        /// PropertyChangedEventArgs), the same signature as
        /// IIndicatorMVC.PropertyChangedEventHandler.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        double RoundToTickSize(double price);
        int Compare(double price1, double price2);
        void ForceRefreshChart();
        float GetBarWidth();
        float GetBarSpace();
        void SetBarSpace(float value);
        int GetCanvasRight();
        int ChartRightMargin { get; set; }
        int GetChartLeft();
        int GetChartRight();
        System.Drawing.RectangleF GetChartBounds();
        int GetBarIdXByTime(DateTime time);
        int GetXByTime(DateTime time);
        DateTime GetTimeByX(int x);
        /// <summary>
        /// The second overload returns the same bar index and also reports onMargin through an out
        /// parameter.
        /// </summary>
        int GetBarIdxByX(float X);
        int GetBarIdxByX(float X, out bool onMargin);
        float GetXByBarIdx(int idx);
        DateTime GetBarTime(int idx);
        double GetBarHigh(int idx);
        double GetBarLow(int idx);
        double GetValueByY(int y);
        float GetTickHeight();
        float GetYByPrice(double price);
        /// <summary>
        /// GetYsByPrice and its three siblings return a float and also write two coordinates
        /// through out parameters. C# requires an implementation to assign both before returning
        /// normally, so callers can read y0 and y1 (or yHigh and yLow) right after the call.
        /// </summary>
        float GetYsByPrice(double price0, double price1, out float y0, out float y1);
        float GetYsByPricePerTick(double price0, out float y0, out float y1);
        float GetYsAroundPrice(double price0, out float y0, out float y1);
        float GetYsAroundPrices(double high, double low, out float yHigh, out float yLow);
        float GetVerticalScale();
        void AttachEventHandlers();
        void DetachEventHandlers();
        void InvalidateChartVisual();
        ToolbarButtonDescriptor[] ToolbarButtons { get; set; }
        void RefreshChart();
        void ShowMessage(string text, System.Windows.MessageBoxImage icon);
        void LogInformation(string message);
        void LogWarning(string message);
        void LogAlert(string message);
        /// <summary>
        /// The four Notify overloads are chosen at compile time from the static type of the
        /// argument, so passing an object variable that holds a Trade does not compile until it is
        /// cast.
        /// </summary>
        void Notify(QuoteEventArgs e);
        void Notify(ExecutionEventArgs e);
        void Notify(Trade trade);
        void Notify(Notification n);
        string WarningString();
        void __Print(string str);
        void LogError(string str);
        void LogException(Exception e);
        void HandleThrowException(Exception e);
        void HandleThrowExceptionAndTerminate(Exception e);
    }

    /// <summary>
    /// This interface mixes UI stacks: PopupControl is a Windows Forms Label, while the mouse and
    /// key handlers take WPF System.Windows.Input arguments. Because it is IDisposable, a using
    /// block or an explicit Dispose call ends its lifetime.
    /// </summary>
    public interface IIndicatorMVC : IDisposable
    {
        System.Windows.Forms.Label PopupControl { get; }
        void InitializeControls();
        void HidePopupControl();
        void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e);
        void OnMouseDown(object sender, System.Windows.Input.MouseEventArgs e);
        void OnMouseUp(object sender, System.Windows.Input.MouseEventArgs e);
        void OnMouseDoubleClick(object sender, System.Windows.Input.MouseEventArgs e);
        void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e);
        void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e);
        void PrepareViewModel();
        void RefreshModel(RefreshModelArgs args);
        void ForceAddToModel();
        void RefreshView();
        void TryRefreshChart();
        void OnStartup();
        void OnTermination();
        void OnQuote(QuoteEventArgs e);
        void OnExecution(ExecutionEventArgs e);
        /// <summary>
        /// The depth payload is typed as object, so an implementation has to cast it to the type it
        /// expects.
        /// </summary>
        void OnMarketDepth(object e);
        void Render(RenderArgs e);
        void RenderTargetChanged();
        void OnCalculateMinMax(int fromIndex, int toIndex);
        void UISettingsClick(object sender, EventArgs e);
        void CreateSettingsForm();
        void DisposeSettingsForm();
        void ApplySettingsToForm();
        void ApplySettingsToIndicator();
        /// <summary>
        /// This method has the PropertyChangedEventHandler delegate signature, so it can be
        /// attached as a method group to IIndicator.PropertyChanged.
        /// </summary>
        void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
    }

    public interface ILargeModelItem : IModelItem
    {
        int RefreshInterval { get; }
        int CalcRefreshInterval(int refreshTime);
    }

    public interface ILevelsIndicator : IIndicator
    {
        bool LevelsEnabled { get; set; }
        bool LevelAlertRearm { get; set; }
        int LevelAlertRearmInterval { get; set; }
        string LevelAlertSound { get; set; }
        KeyBase AddRemoveLevelKey { get; set; }
        KeyBase ModifyLevelKey { get; set; }

        double GetCurrentChartValue(double levelValue);
        LevelBase CreateLevel(IVisual owner, double value, bool zeroBased);
        double GetLevelValueByY(int y);
    }

    /// <summary>
    /// Every property has a setter, so whoever produces an event can fill in or overwrite any field
    /// after creating it.
    /// </summary>
    public interface IMarketDataEvent
    {
        bool FirstTickOfBar { get; set; }
        bool FirstOneMinuteBar { get; set; }
        int BarIdx { get; set; }
        bool OneMinuteBarOnClose { get; set; }
        bool MainDataSeriesLastTickOfBar { get; set; }

        DateTime Time { get; set; }
        double Price { get; set; }
        double PriorPrice { get; set; }
        long TickVolume { get; set; }
        long BarVolume { get; set; }
        long EffectiveVolume { get; set; }
        TradeSide Side { get; set; }
    }

    /// <summary>
    /// IMarketDepthBlock gets ToPopupString and IsVisible from ISimpleVisual, not from IVisual, so
    /// a block is not an IVisual and has no Render member here.
    /// </summary>
    public interface IMarketDepthBlock : IModelItem, ISimpleVisual
    {
        long Id { get; }
        MarketDepthBlockDescriptor Descriptor { get; }
        bool IsLive { get; }
        long Volume { get; }
        int Delta { get; }
        Migration Migration { get; }
        /// <summary>
        /// LeftBlock and RightBlock are both settable, so blocks can be linked to neighbours in
        /// both directions. Nothing in this contract keeps one block's RightBlock and its
        /// neighbour's LeftBlock consistent.
        /// </summary>
        IMarketDepthBlock LeftBlock { get; set; }
        IMarketDepthBlock RightBlock { get; set; }
    }

    public interface IMarketDepthIndicator : IIndicator, ITickIndicator
    {
        int MaxMarketDepth { get; set; }
        bool MultipleMarketMaker { get; set; }
        bool ShowHistoricalDOM { get; set; }
        int HistoryDepthBars { get; set; }
        MarketDepthFilteringMode MarketDepthFilteringMode { get; set; }
        bool CodeExtremeVolume { get; set; }
        long DisplayVolume { get; set; }
        long ExtremeVolume { get; set; }
        bool HistoricalDOMCodeExtremeVolume { get; set; }
        int DisplayVolumePercentage { get; set; }
        int ExtremeVolumePercentage { get; set; }
        bool ShowVolumes { get; set; }
        bool ShowMaxVolumes { get; set; }
        bool ShowLiquidityMigration { get; set; }
        bool ShowOverallLiquidityMigration { get; set; }
        OverallLiquidityMigrationType OverallLiquidityMigrationType { get; set; }
        bool OverallLiquidityMigrationCumulate { get; set; }
        LiquidityMigrationPlot LiquidityMigrationPlot { get; set; }
        long AddedVolumeFilter { get; set; }
        long RemovedVolumeFilter { get; set; }
        bool HoldHigherVolume { get; set; }
        bool HoldLevels { get; set; }
        int ExtendLevelsPx { get; set; }
        bool ShowImbalance { get; set; }
        double ImbalancePercentage { get; set; }
        /// <summary>
        /// This property has only a setter, so reading it through this interface does not compile.
        /// </summary>
        bool ShowRealtimeOrderBook { set; }
        bool ShowLevelIIHistogram { get; set; }
        ColorMode LevelIIColorMode { get; set; }
        int LevelIIWidth { get; set; }
        bool LevelIIExtendLadders { get; set; }
        int LevelIILeftMargin { get; set; }
        int LevelIIRightMargin { get; set; }
        bool LevelIIControlMargin { get; set; }
        bool ShowLevelIIVolumes { get; set; }
        bool ShowLevelIIImbalance { get; set; }
        float LevelIIImbalanceRatio { get; set; }
        bool ShowCumulativeLevelII { get; set; }
        bool UseAboveExpectedAlert { get; set; }
        string AboveExpectedAlert { get; set; }
        ColorMode ColorMode { get; }
    }

    public interface IModelItem
    {
        bool Refreshed { get; }
        void RefreshModel(RefreshModelArgs args);
    }

    /// <summary>
    /// ViewItem here and IViewItem.ModelItem point at each other. HasView is a separate settable
    /// flag and is not derived from ViewItem in this contract.
    /// </summary>
    public interface IModelItem2
    {
        int Id { get; }
        Model Model { get; }
        IViewItem ViewItem { get; set; }
        bool HasView { get; set; }
        bool IsEmpty { get; }
        void OnDataEvent(IMarketDataEvent e);
        void AddDataItem(IDataItem dataItem);
        void AddModelItem(IModelItem2 modelItem);
        void CalculatePerDataEventAttributes(IMarketDataEvent e);
        void CalculatePerDataItemAttributes(IDataItem dataItem);
        void CalculateOptimizedAttributes();
        void CalculatePerBarAttributes();
        void CalculateOverallAttributes();
    }

    public interface ISRZone
    {
        IFootprintBar BeginBar { get; }
        IFootprintBar EndBar { get; }
        double Hi { get; }
        double Lo { get; }
        TradeSide Side { get; }
        long Volume { get; }

        bool Intersects(ISRZone zone);
        int Distance(ISRZone zone);
        /// <summary>
        /// Redeclaring ToString makes it part of the contract. The public ToString inherited from
        /// object already satisfies it, so an implementer that does not override it returns the
        /// type's full name.
        /// </summary>
        string ToString();
    }

    public interface IScaledVisual
    {
        double TopOnScale { get; }
        double BottomOnScale { get; }

        /// <summary>
        /// The bars argument is a Dictionary keyed by int with IFootprintBar values, so lookups
        /// depend on the int key the caller uses.
        /// </summary>
        void CalculateScaledBounds(Dictionary<int, IFootprintBar> bars);
    }

    /// <summary>
    /// IFootprintBar already extends IModelItem, so listing IModelItem again adds no new member.
    /// </summary>
    public interface ISession : IFootprintBar, IModelItem
    {
        SortedDictionary<int, double> POCs { get; }
        SortedDictionary<int, double> VAHs { get; }
        SortedDictionary<int, double> VALs { get; }
        SortedDictionary<int, long> DeltasCumulative { get; }
    }

    public interface ISimpleVisual
    {
        bool IsVisible();
        string ToPopupString();
    }

    public interface ITickIndicator : IIndicator
    {
        double BestBid { get; }
        double BestAsk { get; }
        double PriorPrice { get; }
        double LastPrice { get; }
        TradeSide LastTradeSide { get; }
        long __BestBidVolume { get; }
        long __BestAskVolume { get; }
        long BestBidPriorVolume { get; }
        long BestAskPriorVolume { get; }
        bool IsFirstBestUpdate { get; }
        bool SideChanged { get; }
        bool IsUpTick { get; }
        bool IsDownTick { get; }
    }

    /// <summary>
    /// Volume and its iceberg, DOM-pressure and market-limit parts are int, while IFootprintBar
    /// volumes are long.
    /// </summary>
    public interface ITrade
    {
        long Id { get; }
        List<Tick> Ticks { get; }
        Dictionary<double, TickVolume> TickProfile { get; }
        DateTime Time { get; }
        TradeSide Side { get; }
        int Volume { get; }
        int IcebergVolume { get; }
        int DomPressureVolume { get; }
        int MarketLimitVolume { get; }
        int RangeTicks { get; }
        bool Reconstructed { get; }
        bool Smart { get; }
        double StartPrice { get; }
        double StopPrice { get; }
        double Hi { get; }
        double Lo { get; }
        int StartBarIdx { get; }
        int StopBarIdx { get; }
        int HiBarIdx { get; }
        int LoBarIdx { get; }

        /// <summary>
        /// This Equals(ITrade) is a separate overload from object.Equals(object). ITrade does not
        /// extend IEquatable&lt;ITrade&gt;, so EqualityComparer&lt;ITrade&gt;.Default, which
        /// List.Contains and Dictionary use, calls object.Equals instead of this method.
        /// </summary>
        bool Equals(ITrade Trade);
        void RefreshView();
    }

    /// <summary>
    /// This type is both a sequence and a cursor: GetEnumerator comes from
    /// IEnumerable&lt;ITrade&gt;, while Current, MoveNext and Reset come from
    /// IEnumerator&lt;ITrade&gt;. Dispose is required by both IDisposable and IEnumerator&lt;T&gt;,
    /// and one implementation satisfies both.
    /// </summary>
    public interface ITradeList : IDisposable, IEnumerable<ITrade>, IEnumerator<ITrade>
    {
        ITrade this[int index] { get; }
        int Count { get; }
    }

    public interface IViewItem : IVisual
    {
        View View { get; }
        IModelItem2 ModelItem { get; }
        void Reset();
        void AssignRange(float left, float right);
        void Delete();
    }

    /// <summary>
    /// Bounds and GetBoundsDx are typed as object, so callers must cast them to the concrete bounds
    /// type the implementation stores.
    /// </summary>
    public interface IVisual
    {
        IVisual Owner { get; }
        object Bounds { get; set; }
        object GetBoundsDx();
        void CalcBounds(RenderArgs e);
        bool IsInside(int x, int y);
        long GetMaximalVisibleValue();
        void PrepareRenderArgs(RenderArgs e);
        void Render(RenderArgs e);
        void Clear();
        string ToPopupString();
    }

    /// <summary>
    /// Every value here is int, so any total above int.MaxValue (2,147,483,647) cannot be
    /// represented, whereas IFootprintBar uses long.
    /// </summary>
    public interface IVolumeDeltaBar
    {
        int Volume { get; }
        int VolumeBySide(TradeSide side);
        int IcebergVolume { get; }
        int IcebergVolumeBySide(TradeSide side);
        int Delta { get; }
        int OpenDelta { get; }
        int DeltaHi { get; }
        int DeltaLo { get; }
    }

    /// <summary>
    /// BarMaxValue is get-only here, while the other display and alert settings can be assigned
    /// through the interface.
    /// </summary>
    public interface IVolumeDeltaIndicator : IOrderflowIndicator, IIndicator, ITickIndicator
    {
        VolumeDeltaMode VolumeDeltaMode { get; set; }
        long VolumeDeltaDisplayFilter { get; set; }
        bool ZeroLine { get; set; }
        VolumeMode VolumeMode { get; set; }
        VolumeAlign VolumeAlign { get; set; }
        VolumeColorCode VolumeColorCode { get; set; }
        BarMaxValue BarMaxValue { get; }

        bool UseVolumeAlert { get; set; }
        bool UseIcebergAlert { get; set; }
        string VolumeAlertSound { get; set; }
        string IcebergAlertSound { get; set; }
        int VolumeAlertThreshold { get; set; }
        int IcebergAlertThreshold { get; set; }
        DeltaMode DeltaMode { get; set; }
        bool CumulateSession { get; set; }
    }

    /// <summary>
    /// The profile keeps its price-keyed maps in ascending price order, like IFootprintBar. VWAPs,
    /// Deviations, POCs, VAHs and VALs are int-keyed series.
    /// </summary>
    public interface IVolumeProfile : IModelItem2
    {
        SortedDictionary<double, long> Volumes { get; }
        SortedDictionary<double, long> BuyVolumes { get; }
        SortedDictionary<double, long> SellVolumes { get; }
        SortedDictionary<double, long> Deltas { get; }
        SortedDictionary<int, double> VWAPs { get; }
        SortedDictionary<int, double> Deviations { get; }
        SortedDictionary<int, double> POCs { get; }
        SortedDictionary<int, double> VAHs { get; }
        SortedDictionary<int, double> VALs { get; }
        double POC { get; }
        double VAH { get; }
        double VAL { get; }
        double VWAP { get; }
        double Deviation { get; }
        double High { get; }
        double Low { get; }
        int RangeTicks { get; }
        long Volume { get; }
        long BuyVolume { get; }
        long SellVolume { get; }
        long Delta { get; }
        double DeltaPercentage { get; }
        long POCVolume { get; }
        long BuyPOCVolume { get; }
        long SellPOCVolume { get; }
        long VAVolume { get; }
        long TradesNumber { get; }
        DateTime Begin { get; }
        DateTime End { get; }
        int BeginBarIdx { get; }
        int EndBarIdx { get; }
        bool IsDeveloping { get; set; }

        /// <summary>
        /// Overload resolution picks the form by argument types: two ints select the bar-index form
        /// and two DateTimes select the time form. Both report their outcome as a bool.
        /// </summary>
        bool AssignRange(int beginBarIdx, int endBarIdx);
        bool AssignRange(DateTime begin, DateTime end);
        bool Intersects(IVolumeProfile profile);
        /// <summary>
        /// View is declared in addition to the settable ViewItem inherited from IModelItem2, and
        /// both have the type IViewItem.
        /// </summary>
        IViewItem View { get; }
    }
}
