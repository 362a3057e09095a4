/*
 * Draws a volume or delta study in a chart panel, built on a levels indicator base, and hands bar
 * calculation and drawing to a VolumeDeltaMVC object created in Initialize. On each Render it
 * packs the panel bounds, the visible bar range, the drawing surfaces and two color sets (volume
 * and delta) into a VolumeDeltaRenderArgs and passes them to that object. Min/max scaling goes
 * through the same object. User-set WPF brushes are frozen and mirrored as Direct2D brushes, which
 * are rebuilt whenever the render target changes. Notify raises sound alerts from the running bar
 * totals, at most once per bar for each alert kind, and every setting raises property-changed
 * notifications.
 */
using NinjaTrader.Core;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;
using SharpDX.Direct2D1;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows.Media;
using System.Xml.Serialization;
using Rectangle = System.Drawing.Rectangle;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;

namespace TelreVan.NT8
{
    /// <summary>
    /// The CategoryOrder weights 10, 15 and 20 put the property grid groups in the order Common,
    /// Volume mode, Delta mode; any new group needs its own weight to be placed among them.
    /// </summary>
    [CategoryOrder("Common", 10)]
    [CategoryOrder("Volume mode", 15)]
    [CategoryOrder("Delta mode", 20)]
    public class mzVolumeDelta : LevelsIndicator, IVolumeDeltaIndicator
    {
        protected override void SetDefaults()
        {
            // Base defaults are applied first, so the assignment below overrides whatever the base
            // set for reconstructTape.
            base.SetDefaults();

            reconstructTape = false;
        }

        /// <summary>
        /// Backing field for OrderType; the property is hidden from the grid and excluded from XML,
        /// so the value is neither shown nor persisted with the chart.
        /// </summary>
        private OrderFlowOrderType orderType;

        [Browsable(false)]
        [XmlIgnore]
        public OrderFlowOrderType OrderType
        {
            get => orderType;
            set
            {
                // Returning early on an equal value keeps property-changed from firing when
                // nothing changed; every setter below uses the same guard.
                if (orderType == value) return;
                orderType = value;
                OnPropertyChanged(nameof(OrderType));
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // The MVC object gets this indicator as its owner, and Render, RenderTargetChanged,
            // the min/max methods and Notify all reach it through IndicatorMVC, so it must exist
            // before any of them run.
            indicatorMVC = new VolumeDeltaMVC(this);
        }

        /// <summary>
        /// Returns false unconditionally for this indicator.
        /// </summary>
        public override bool NoTickReplayHistoricalSupport() => false;

        public override void StateChange(State State)
        {
            // Base state handling runs before the local override, so the value set at Configure
            // below is not replaced by the base for that state.
            base.StateChange(State);

            if (State == State.Configure)
            {
                // Cleared at Configure, before the indicator starts processing data, which is when
                // the overlay setting is read.
                __IsOverlay = false;
            }
        }

        protected override void OnMarketDepth(MarketDepthEventArgs e)
        {
            // Depth events are passed straight to the base wrapper; this class adds no handling of
            // its own.
            OnMarketDepthExceptionWrapper(e);
        }

        /// <summary>
        /// Bar index of the last volume alert; Notify compares it with the current bar so a single
        /// bar cannot sound the volume alert twice.
        /// </summary>
        int lastVolumeAlertBarIdx;
        /// <summary>
        /// Same per-bar guard as above, kept separately so the iceberg alert is tracked on its own.
        /// </summary>
        int lastIcebergAlertBarIdx;

        public override void Render(ChartControl chartControl, ChartScale chartScale)
        {
            // Base drawing runs first, so this indicator's bars are drawn on top of whatever the
            // base renders.
            base.Render(chartControl, chartScale);

            // Nothing of this indicator is drawn unless CheckLicense(16) returns true; the base
            // render above still runs either way.
            if (CheckLicense(16))
            {
                // Panel geometry is read on every render, so the bounds follow panel resizes
                // without any cached state.
                ChartPanel p = GetChartPanel();

                // Width excludes the chart's right bar margin, e.g. a 800 px panel with an 8 px
                // margin gives a 792 px wide drawing area starting at the panel's X.
                VolumeDeltaRenderArgs vdra = new VolumeDeltaRenderArgs
                {
                    Bounds = new Rectangle(x: p.X, y: p.Y, width: p.W - chartControl.Properties.BarMarginRight, height: p.H),

                    FromIndex = __ChartBars.FromIndex,
                    FromIndexAdjusted = __ChartBars.FromIndex,

                    ToIndex = __ChartBars.ToIndex,
                    ToIndexAdjusted = __ChartBars.ToIndex,

                    Presentation = new Presentation
                    {
                        ChartControl = chartControl,
                        ChartScale = chartScale,
                        RenderTarget = __RenderTarget,
                    }
                };

                // Slot 0 is the volume palette: bid volume uses the sell brush and ask volume the
                // buy brush, in both WPF and Direct2D form.
                vdra.ColorRender[0] = new ColorRenderArgs
                {
                    BidBrush = SellVolumeBrush,
                    AskBrush = BuyVolumeBrush,

                    BidBrushDx = SellVolumeBrushDx,
                    AskBrushDx = BuyVolumeBrushDx,

                    MinAlpha = VolumeDeltaMVC.MinVolumeAlpha,
                    MaxAlpha = VolumeDeltaMVC.MaxVolumeAlpha,

                    BelowFilterBrushDx = BelowFilterVolumeDeltaBrushDx,

                    ColorFunctionDx = Helper.GetColorFunctionDx(VolumeColorMode, false)
                };

                // Slot 1 is the delta palette: the bid side maps to the negative delta brush and
                // the ask side to the positive one.
                vdra.ColorRender[1] = new ColorRenderArgs
                {
                    BidBrush = NegativeDeltaBrush,
                    AskBrush = PositiveDeltaBrush,

                    BidBrushDx = NegativeDeltaBrushDx,
                    AskBrushDx = PositiveDeltaBrushDx,

                    MinAlpha = VolumeDeltaMVC.MinVolumeAlpha,
                    MaxAlpha = VolumeDeltaMVC.MaxVolumeAlpha,

                    BelowFilterBrushDx = BelowFilterVolumeDeltaBrushDx,

                    ColorFunctionDx = Helper.GetColorFunctionDx(VolumeColorMode, false)
                };

                // The MVC object does the actual drawing with the args built above; the Dx brushes
                // must already exist, which RenderTargetChanged ensures.
                IndicatorMVC.Render(vdra);
            }
        }

        public override void RenderTargetChanged()
        {
            // Direct2D brushes are bound to one render target, so they are rebuilt only when a new
            // non-null target arrives.
            if (__RenderTarget != null)
            {
                // Old brushes are disposed before new ones are made so the previous target's
                // resources are released; CreateUnmanagedGraphics overwrites the properties
                // without disposing.
                DisposeUnmanagedGraphics();
                CreateUnmanagedGraphics();

                // The strokes are pointed at the new target after the brushes, matching the order
                // the WPF brushes are converted in.
                VolumeBarStroke.RenderTarget = __RenderTarget;
                DeltaCandleBorderStroke.RenderTarget = __RenderTarget;
                DeltaCandleWickStroke.RenderTarget = __RenderTarget;

                // The null-conditional call skips the MVC notification when IndicatorMVC is still
                // null.
                IndicatorMVC?.RenderTargetChanged();
            }
        }

        /// <summary>
        /// Freezing makes the WPF brushes immutable so they can be read from threads other than the
        /// one that created them; the base freezes its own brushes first.
        /// </summary>
        protected override void FreezeCustomBrushes()
        {
            base.FreezeCustomBrushes();

            // The CanFreeze check skips a brush that cannot be frozen, such as one that is already
            // frozen or is animated, instead of throwing.
            if (BuyVolumeBrush.CanFreeze) BuyVolumeBrush.Freeze();
            if (SellVolumeBrush.CanFreeze) SellVolumeBrush.Freeze();
            if (BelowFilterVolumeDeltaBrush.CanFreeze) BelowFilterVolumeDeltaBrush.Freeze();
            if (NegativeDeltaBrush.CanFreeze) NegativeDeltaBrush.Freeze();
            if (PositiveDeltaBrush.CanFreeze) PositiveDeltaBrush.Freeze();
            if (BuyIcebergVolumeBrush.CanFreeze) BuyIcebergVolumeBrush.Freeze();
            if (SellIcebergVolumeBrush.CanFreeze) SellIcebergVolumeBrush.Freeze();

            // The stroke brushes are frozen without a CanFreeze check.
            VolumeBarStroke.Brush.Freeze();
            DeltaCandleBorderStroke.Brush.Freeze();
            DeltaCandleWickStroke.Brush.Freeze();
        }

        /// <summary>
        /// Each WPF brush is converted into a Direct2D brush for the current render target; these
        /// are the Dx brushes handed to the MVC object in Render.
        /// </summary>
        protected override void CreateUnmanagedGraphics()
        {
            BuyVolumeBrushDx = BuyVolumeBrush.ToDxBrush(__RenderTarget);
            SellVolumeBrushDx = SellVolumeBrush.ToDxBrush(__RenderTarget);
            // The below-filter brush is built through Helper.BrushDxByValue with fixed arguments
            // instead of a plain ToDxBrush conversion.
            BelowFilterVolumeDeltaBrushDx = Helper.BrushDxByValue(__RenderTarget, BelowFilterVolumeDeltaBrush, 0, 100, 50);
            NegativeDeltaBrushDx = NegativeDeltaBrush.ToDxBrush(__RenderTarget);
            PositiveDeltaBrushDx = PositiveDeltaBrush.ToDxBrush(__RenderTarget);
            BuyIcebergVolumeBrushDx = BuyIcebergVolumeBrush.ToDxBrush(__RenderTarget);
            SellIcebergVolumeBrushDx = SellIcebergVolumeBrush.ToDxBrush(__RenderTarget);
        }

        /// <summary>
        /// Each brush is disposed and then set to null, so calling this twice, or before any
        /// brushes exist, does no harm.
        /// </summary>
        protected override void DisposeUnmanagedGraphics()
        {
            BuyVolumeBrushDx?.Dispose(); BuyVolumeBrushDx = null;
            SellVolumeBrushDx?.Dispose(); SellVolumeBrushDx = null;
            BelowFilterVolumeDeltaBrushDx?.Dispose(); BelowFilterVolumeDeltaBrushDx = null;
            PositiveDeltaBrushDx?.Dispose(); PositiveDeltaBrushDx = null;
            NegativeDeltaBrushDx?.Dispose(); NegativeDeltaBrushDx = null;
            BuyIcebergVolumeBrushDx?.Dispose(); BuyIcebergVolumeBrushDx = null;
            SellIcebergVolumeBrushDx?.Dispose(); SellIcebergVolumeBrushDx = null;
        }

        #region OnCalculateMinMax

        /// <summary>
        /// Scaling is worked out by the MVC object over the visible bar range, from FromIndex to
        /// ToIndex of the chart bars.
        /// </summary>
        public override void __CalculateMinMax() => IndicatorMVC.OnCalculateMinMax(__ChartBars.FromIndex, __ChartBars.ToIndex);

        /// <summary>
        /// Both entry points lead to the same MVC call, so scaling does not depend on which one the
        /// base invokes.
        /// </summary>
        public override void OnCalculateMinMax() => __CalculateMinMax();

        #endregion

        /// <summary>
        /// Returns the fixed display name of this indicator.
        /// </summary>
        public override string IndicatorName() => "mzVolumeDelta";

        public override void Notify(Trade trade)
        {
            // Alerts are raised only when the indicator is used on a chart; in other usage modes
            // trades are ignored here.
            if (UsageMode == IndicatorMode.Chart)
            {
                // Bar index and totals come from the MVC object's running bar data, so the alert
                // checks the bar as it is at the moment this trade arrives.
                VolumeDeltaBarsBase vdb = ((VolumeDeltaMVC)IndicatorMVC).VolumeDeltaBars;

                int barIdx = vdb.CurrentBarIdx;
                bool alert = false;

                // The volume alert needs all three conditions: total volume at or above the
                // threshold, a non-empty sound name, and no earlier volume alert on this bar.
                if (UseVolumeAlert)
                {
                    if
                       (
                           vdb.TotalVolume >= VolumeAlertThreshold &&
                           !string.IsNullOrEmpty(VolumeAlertSound) &&
                           lastVolumeAlertBarIdx != barIdx
                       )
                    {
                        // The sound path is built from the install folder, e.g. a sound name of
                        // volume.wav resolves to InstallDir\sounds\volume.wav.
                        __Alert(
                            $"mzVD {trade.Id}",
                            Priority.High,
                            Text(trade),
                            $"{NinjaTrader.Core.Globals.InstallDir}\\sounds\\{VolumeAlertSound}",
                            0,
                            Brushes.Black,
                            Brushes.LightGray);

                        // Storing the bar index stops repeat volume alerts for the rest of this
                        // bar, even as more trades push the total higher.
                        lastVolumeAlertBarIdx = barIdx;
                        // Setting this flag makes the iceberg check below skip this trade, so one
                        // trade raises at most one alert and the volume alert takes precedence.
                        alert = true;
                    }
                }

                // The iceberg alert is checked only when the volume alert did not fire for this
                // trade; it is not retried later.
                if (!alert && UseIcebergAlert)
                {
                    // Same three-part test as the volume alert, applied to iceberg volume with its
                    // own threshold and sound.
                    if
                    (
                        vdb.IcebergVolume >= IcebergAlertThreshold &&
                        !string.IsNullOrEmpty(IcebergAlertSound) &&
                        lastIcebergAlertBarIdx != barIdx
                    )
                    {
                        __Alert(
                           $"mzVD {trade.Id}",
                           Priority.High,
                           Text(trade),
                           $"{NinjaTrader.Core.Globals.InstallDir}\\sounds\\{IcebergAlertSound}",
                           0,
                           Brushes.Black,
                           Brushes.LightGray);

                        // Records the bar so the iceberg alert sounds at most once per bar,
                        // independently of the volume alert's record.
                        lastIcebergAlertBarIdx = barIdx;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the alert message from the trade side, total and iceberg volume of the current
        /// bar and the trade time, e.g. total 1200 and iceberg 300 at 9:30:05 give "... volume:
        /// 1200/300-Lot 9:30:05".
        /// </summary>
        string Text(Trade trade)
        {
            // The H:mm:ss format gives a 24-hour hour without a leading zero, so 09:05:07 prints
            // as 9:05:07.
            return $"VolumeDelta {Helper.ToBuySellString(trade.Side)} volume: {((VolumeDeltaMVC)IndicatorMVC).VolumeDeltaBars.TotalVolume}/" +
                        $"{((VolumeDeltaMVC)IndicatorMVC).VolumeDeltaBars.IcebergVolume}-Lot {trade.Time:H:mm:ss}";
        }

        public override double GetLevelValueByY(int y)
        {
            // Levels snap to whole values; Math.Round uses banker's rounding, so a Y that maps to
            // 2.5 gives 2 and one that maps to 3.5 gives 4.
            return Math.Round(GetValueByY(y));
        }

        /// <summary>
        /// Returns the live value that a level is compared with, chosen by the display mode; a mode
        /// not handled below returns 0.0.
        /// </summary>
        public override double GetCurrentChartValue(double levelValue)
        {
            switch (VolumeDeltaMode)
            {
                // In delta mode the level argument is ignored and the chart delta is returned.
                case VolumeDeltaMode.Delta:
                    return ((VolumeDeltaMVC)IndicatorMVC).VolumeDeltaBars.ChartDelta;

                case VolumeDeltaMode.Volume:
                    switch (VolumeAlign)
                    {
                        // With opposite alignment the level's sign picks the side: a level below
                        // zero is checked against bid volume, while zero or above uses ask volume.
                        case VolumeAlign.Opposite:
                            return levelValue < 0 ?
                                ((VolumeDeltaMVC)IndicatorMVC).VolumeDeltaBars.Volume(TradeSide.Bid) :
                                ((VolumeDeltaMVC)IndicatorMVC).VolumeDeltaBars.Volume(TradeSide.Ask);

                        // Stacked alignment, and any other alignment value, compare against total
                        // bar volume.
                        case VolumeAlign.Stacked:
                        default:
                            return ((VolumeDeltaMVC)IndicatorMVC).VolumeDeltaBars.TotalVolume;
                    }
            }

            return 0.0;
        }

        #region Properties

        #region Common

        /// <summary>
        /// Default Delta; this choice decides which value GetCurrentChartValue returns for levels.
        /// </summary>
        VolumeDeltaMode volumeDeltaMode = VolumeDeltaMode.Delta;

        [Display(Name = "Mode", GroupName = "Common", Order = 1, Description = "")]
        public VolumeDeltaMode VolumeDeltaMode
        {
            get => volumeDeltaMode;
            set
            {
                if (volumeDeltaMode == value) return;
                volumeDeltaMode = value;
                OnPropertyChanged(nameof(VolumeDeltaMode));
            }
        }

        /// <summary>
        /// Starts at the enum's default value; GetVolumeDeltaBarWidth reads it to decide between
        /// automatic and custom width.
        /// </summary>
        VolumeDeltaBarWidthMode volumeDeltaBarWidthMode;

        [Display(Name = "Bar width", GroupName = "Common", Order = 2, Description = "")]
        public VolumeDeltaBarWidthMode VolumeDeltaBarWidthMode
        {
            get => volumeDeltaBarWidthMode;
            set
            {
                if (volumeDeltaBarWidthMode == value) return;
                volumeDeltaBarWidthMode = value;
                OnPropertyChanged(nameof(VolumeDeltaBarWidthMode));
            }
        }

        /// <summary>
        /// Pixel width used only when the bar width mode is Custom.
        /// </summary>
        float volumeDeltaBarWidth = 10;

        [Display(Name = "Bar width, px", GroupName = "Common", Order = 3, Description = "")]
        public float VolumeDeltaBarWidth
        {
            get => volumeDeltaBarWidth;
            set
            {
                if (volumeDeltaBarWidth == value) return;
                volumeDeltaBarWidth = value;
                OnPropertyChanged(nameof(VolumeDeltaBarWidth));
            }
        }

        /// <summary>
        /// Auto takes the chart's bar width from GetBarWidth, Custom takes the pixel setting, and
        /// any other mode gives 0.
        /// </summary>
        public float GetVolumeDeltaBarWidth()
        {
            switch(VolumeDeltaBarWidthMode)
            {
                case VolumeDeltaBarWidthMode.Auto: return GetBarWidth();
                case VolumeDeltaBarWidthMode.Custom: return VolumeDeltaBarWidth;
                default: return 0;
            }
        }

        /// <summary>
        /// Display filter with a declared range starting at 1 and default 1.
        /// </summary>
        long volumeDeltaDisplayFilter = 1;

        [Display(Name = "Filter", GroupName = "Common", Order = 10, Description = "")]
        [Range(1, long.MaxValue)]
        public long VolumeDeltaDisplayFilter
        {
            get => volumeDeltaDisplayFilter;
            set
            {
                if (volumeDeltaDisplayFilter == value) return;
                volumeDeltaDisplayFilter = value;
                OnPropertyChanged(nameof(VolumeDeltaDisplayFilter));
            }
        }

        /// <summary>
        /// Default gray; the Dx copy of this brush is the BelowFilterBrushDx passed to both color
        /// slots in Render.
        /// </summary>
        Brush belowFilterVolumeDeltaBrush = Brushes.Gray;

        [XmlIgnore]
        [Display(Name = "Below filter", GroupName = "Common", Order = 11, Description = "")]
        public Brush BelowFilterVolumeDeltaBrush
        {
            get => belowFilterVolumeDeltaBrush;
            set
            {
                // Brushes are compared with Equals before assignment, so setting the same brush
                // instance raises no notification.
                if (Equals(belowFilterVolumeDeltaBrush, value)) return;
                belowFilterVolumeDeltaBrush = value;
                // The string mirror is notified too, because its value is derived from this brush.
                OnPropertyChanged(nameof(BelowFilterVolumeDeltaBrushSerializable));
                OnPropertyChanged(nameof(BelowFilterVolumeDeltaBrush));
            }
        }

        /// <summary>
        /// String mirror used for persistence, since the brush itself is marked XmlIgnore; the
        /// getter always converts the current brush.
        /// </summary>
        [Browsable(false)]
        public string BelowFilterVolumeDeltaBrushSerializable
        {
            get { return NinjaTrader.Gui.Serialize.BrushToString(BelowFilterVolumeDeltaBrush); }
            set
            {
                // An ordinal string compare against the current brush text skips redundant
                // conversions.
                if (string.Equals(BelowFilterVolumeDeltaBrushSerializable, value, StringComparison.Ordinal)) return;
                // Assigning through the brush property raises that property's notifications as
                // well as the string mirror's.
                BelowFilterVolumeDeltaBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
                OnPropertyChanged(nameof(BelowFilterVolumeDeltaBrushSerializable));
            }
        }

        /// <summary>
        /// Default on.
        /// </summary>
        bool zeroLine = true;

        [Display(Name = "Zero line", GroupName = "Common", Order = 20, Description = "")]
        public bool ZeroLine
        {
            get => zeroLine;
            set
            {
                if (zeroLine == value) return;
                zeroLine = value;
                OnPropertyChanged(nameof(ZeroLine));
            }
        }

        #endregion

        #region Volume mode

        /// <summary>
        /// Default Both.
        /// </summary>
        VolumeMode volumeMode = VolumeMode.Both;

        [Display(Name = "Show", GroupName = "Volume mode", Order = 0, Description = "")]
        public VolumeMode VolumeMode
        {
            get => volumeMode;
            set
            {
                if (volumeMode == value) return;
                volumeMode = value;
                OnPropertyChanged(nameof(VolumeMode));
            }
        }

        /// <summary>
        /// Default Opposite, which makes GetCurrentChartValue split levels by sign between bid and
        /// ask volume.
        /// </summary>
        VolumeAlign volumeAlign = VolumeAlign.Opposite;

        [Display(Name = "Align", GroupName = "Volume mode", Order = 1, Description = "")]
        public VolumeAlign VolumeAlign
        {
            get => volumeAlign;
            set
            {
                if (volumeAlign == value) return;
                volumeAlign = value;
                OnPropertyChanged(nameof(VolumeAlign));
            }
        }

        /// <summary>
        /// Starts at the enum's default value.
        /// </summary>
        IcebergAlgo icebergAlgo;

        [Display(Name = "Iceberg algo", GroupName = "Volume mode", Order = 3, Description = "")]
        public IcebergAlgo IcebergAlgo
        {
            get => icebergAlgo;
            set
            {
                if (icebergAlgo == value) return;
                icebergAlgo = value;
                OnPropertyChanged(nameof(IcebergAlgo));
            }
        }

        /// <summary>
        /// Default 100; the description gives the unit as milliseconds.
        /// </summary>
        int fuzzyTimeFilter = 100;

        [Display(Name = "Fuzzy time, ms", GroupName = "Volume mode", Order = 4, Description = "Fuzzy algo time interval, ms")]
        [Range(1, long.MaxValue)]
        public int FuzzyTimeFilter
        {
            get => fuzzyTimeFilter;
            set
            {
                if (fuzzyTimeFilter == value) return;
                fuzzyTimeFilter = value;
                OnPropertyChanged(nameof(FuzzyTimeFilter));
            }
        }

        /// <summary>
        /// The enum property is excluded from XML and persisted through ClusterMaxValueSerialize as
        /// an integer.
        /// </summary>
        BarMaxValue barMaxValue;
        [XmlIgnore]

        [Display(Name = "Bar color scale", GroupName = "Volume mode", Order = 5, Description = "")]
        public BarMaxValue BarMaxValue
        {
            get => barMaxValue;
            set
            {
                if (barMaxValue == value) return;
                barMaxValue = value;
                // The integer mirror is notified first because its value is read from this
                // property.
                OnPropertyChanged(nameof(ClusterMaxValueSerialize));
                OnPropertyChanged(nameof(BarMaxValue));
            }
        }

        /// <summary>
        /// Integer mirror of BarMaxValue; the setter casts the stored integer straight back to the
        /// enum.
        /// </summary>
        [Browsable(false)]
        public int ClusterMaxValueSerialize
        {
            get => (int)BarMaxValue;
            set
            {
                if (ClusterMaxValueSerialize == value) return;
                BarMaxValue = (BarMaxValue)value;
                OnPropertyChanged(nameof(ClusterMaxValueSerialize));
            }
        }

        /// <summary>
        /// Starts at the enum's default value.
        /// </summary>
        VolumeColorCode volumeColorCode;

        [Display(Name = "Color code", GroupName = "Volume mode", Order = 10, Description = "")]
        public VolumeColorCode VolumeColorCode
        {
            get => volumeColorCode;
            set
            {
                if (volumeColorCode == value) return;
                volumeColorCode = value;
                OnPropertyChanged(nameof(VolumeColorCode));
            }
        }

        /// <summary>
        /// Default green; used as the ask brush of the volume palette in Render.
        /// </summary>
        Brush buyVolumeBrush = Brushes.Green;

        [XmlIgnore]
        [Display(Name = "Buy volume", GroupName = "Volume mode", Order = 11, Description = "")]
        public Brush BuyVolumeBrush
        {
            get => buyVolumeBrush;
            set
            {
                if (Equals(buyVolumeBrush, value)) return;
                buyVolumeBrush = value;
                OnPropertyChanged(nameof(BuyVolumeBrushSerializable));
                OnPropertyChanged(nameof(BuyVolumeBrush));
            }
        }

        /// <summary>
        /// String mirror of BuyVolumeBrush for persistence, following the same pattern as the
        /// below-filter brush.
        /// </summary>
        [Browsable(false)]
        public string BuyVolumeBrushSerializable
        {
            get { return NinjaTrader.Gui.Serialize.BrushToString(BuyVolumeBrush); }
            set
            {
                if (string.Equals(BuyVolumeBrushSerializable, value, StringComparison.Ordinal)) return;
                BuyVolumeBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
                OnPropertyChanged(nameof(BuyVolumeBrushSerializable));
            }
        }

        /// <summary>
        /// Default red; used as the bid brush of the volume palette in Render.
        /// </summary>
        Brush sellVolumeBrush = Brushes.Red;

        [XmlIgnore]
        [Display(Name = "Sell volume", GroupName = "Volume mode", Order = 12, Description = "")]
        public Brush SellVolumeBrush
        {
            get => sellVolumeBrush;
            set
            {
                if (Equals(sellVolumeBrush, value)) return;
                sellVolumeBrush = value;
                OnPropertyChanged(nameof(SellVolumeBrushSerializable));
                OnPropertyChanged(nameof(SellVolumeBrush));
            }
        }

        /// <summary>
        /// String mirror of SellVolumeBrush for persistence.
        /// </summary>
        [Browsable(false)]
        public string SellVolumeBrushSerializable
        {
            get { return NinjaTrader.Gui.Serialize.BrushToString(SellVolumeBrush); }
            set
            {
                if (string.Equals(SellVolumeBrushSerializable, value, StringComparison.Ordinal)) return;
                SellVolumeBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
                OnPropertyChanged(nameof(SellVolumeBrushSerializable));
            }
        }

        /// <summary>
        /// Default Saturation; Render passes it to Helper.GetColorFunctionDx for both palettes, and
        /// it is persisted through ColorModeSerialize.
        /// </summary>
        ColorMode volumeColorMode = ColorMode.Saturation;
        [XmlIgnore]

        [Display(Name = "Color mode", GroupName = "Volume mode", Order = 14, Description = "")]
        public ColorMode VolumeColorMode
        {
            get => volumeColorMode;
            set
            {
                if (volumeColorMode == value) return;
                volumeColorMode = value;
                OnPropertyChanged(nameof(ColorModeSerialize));
                OnPropertyChanged(nameof(VolumeColorMode));
            }
        }

        /// <summary>
        /// Integer mirror of VolumeColorMode, cast directly to and from the enum.
        /// </summary>
        [Browsable(false)]
        public int ColorModeSerialize
        {
            get => (int)VolumeColorMode;
            set
            {
                if (ColorModeSerialize == value) return;
                VolumeColorMode = (ColorMode)value;
                OnPropertyChanged(nameof(ColorModeSerialize));
            }
        }

        /// <summary>
        /// Transparent by default; RenderTargetChanged points it at the current render target, and
        /// FreezeCustomBrushes freezes its brush.
        /// </summary>
        Stroke volumeBarStroke = new Stroke((Brush)Brushes.Transparent);

        [Display(Name = "Bar border", GroupName = "Volume mode", Order = 15, Description = "")]
        public Stroke VolumeBarStroke
        {
            get => volumeBarStroke;
            set
            {
                if (Equals(volumeBarStroke, value)) return;
                volumeBarStroke = value;
                OnPropertyChanged(nameof(VolumeBarStroke));
            }
        }

        /// <summary>
        /// Default fuchsia; its Dx copy is created with the other brushes but is not part of the
        /// Render args.
        /// </summary>
        Brush buyIcebergVolumeBrush = Brushes.Fuchsia;

        [XmlIgnore]
        [Display(Name = "Buy Iceberg", GroupName = "Volume mode", Order = 20, Description = "")]
        public Brush BuyIcebergVolumeBrush
        {
            get => buyIcebergVolumeBrush;
            set
            {
                if (Equals(buyIcebergVolumeBrush, value)) return;
                buyIcebergVolumeBrush = value;
                OnPropertyChanged(nameof(BuyIcebergVolumeBrushSerializable));
                OnPropertyChanged(nameof(BuyIcebergVolumeBrush));
            }
        }

        /// <summary>
        /// String mirror of BuyIcebergVolumeBrush for persistence.
        /// </summary>
        [Browsable(false)]
        public string BuyIcebergVolumeBrushSerializable
        {
            get { return NinjaTrader.Gui.Serialize.BrushToString(BuyIcebergVolumeBrush); }
            set
            {
                if (string.Equals(BuyIcebergVolumeBrushSerializable, value, StringComparison.Ordinal)) return;
                BuyIcebergVolumeBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
                OnPropertyChanged(nameof(BuyIcebergVolumeBrushSerializable));
            }
        }

        /// <summary>
        /// Default fuchsia, the same color as the buy side.
        /// </summary>
        Brush sellIcebergVolumeBrush = Brushes.Fuchsia;

        [Display(Name = "Sell Iceberg", GroupName = "Volume mode", Order = 21, Description = "")]
        [XmlIgnore]
        public Brush SellIcebergVolumeBrush
        {
            get => sellIcebergVolumeBrush;
            set
            {
                if (Equals(sellIcebergVolumeBrush, value)) return;
                sellIcebergVolumeBrush = value;
                OnPropertyChanged(nameof(SellIcebergVolumeBrushSerializable));
                OnPropertyChanged(nameof(SellIcebergVolumeBrush));
            }
        }

        /// <summary>
        /// String mirror of SellIcebergVolumeBrush for persistence.
        /// </summary>
        [Browsable(false)]
        public string SellIcebergVolumeBrushSerializable
        {
            get { return NinjaTrader.Gui.Serialize.BrushToString(SellIcebergVolumeBrush); }
            set
            {
                if (string.Equals(SellIcebergVolumeBrushSerializable, value, StringComparison.Ordinal)) return;
                SellIcebergVolumeBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
                OnPropertyChanged(nameof(SellIcebergVolumeBrushSerializable));
            }
        }

        /// <summary>
        /// Off by default; when off, Notify skips the volume check and goes straight to the iceberg
        /// alert.
        /// </summary>
        bool useVolumeAlert = false;

        [Display(Name = "Volume alert", GroupName = "Volume mode", Order = 31, Description = "")]
        public bool UseVolumeAlert
        {
            get => useVolumeAlert;
            set
            {
                if (useVolumeAlert == value) return;
                useVolumeAlert = value;
                OnPropertyChanged(nameof(UseVolumeAlert));
            }
        }

        /// <summary>
        /// Default 1000; compared with total bar volume using &gt;=, so a total of exactly 1000
        /// triggers.
        /// </summary>
        int volumeAlertThreshold = 1000;

        [Display(Name = "Volume alert threshold", GroupName = "Volume mode", Order = 32, Description = "")]
        public int VolumeAlertThreshold
        {
            get => volumeAlertThreshold;
            set
            {
                if (volumeAlertThreshold == value) return;
                volumeAlertThreshold = value;
                OnPropertyChanged(nameof(VolumeAlertThreshold));
            }
        }

        /// <summary>
        /// A file name looked up in the sounds folder under the install directory; an empty or null
        /// name turns the volume alert off.
        /// </summary>
        string volumeAlertSound = "volume.wav";

        [Display(Name = "Volume alert sound", GroupName = "Volume mode", Order = 33, Description = "")]
        public string VolumeAlertSound
        {
            get => volumeAlertSound;
            set
            {
                if (string.Equals(volumeAlertSound, value, StringComparison.Ordinal)) return;
                volumeAlertSound = value;
                OnPropertyChanged(nameof(VolumeAlertSound));
            }
        }

        /// <summary>
        /// Off by default.
        /// </summary>
        bool useIcebergAlert = false;

        [Display(Name = "Iceberg alert", GroupName = "Volume mode", Order = 40, Description = "")]
        public bool UseIcebergAlert
        {
            get => useIcebergAlert;
            set
            {
                if (useIcebergAlert == value) return;
                useIcebergAlert = value;
                OnPropertyChanged(nameof(UseIcebergAlert));
            }
        }

        /// <summary>
        /// Starts at 0; compared with iceberg volume using &gt;= in Notify.
        /// </summary>
        int icebergAlertThreshold;

        [Display(Name = "Iceberg alert threshold", GroupName = "Volume mode", Order = 41, Description = "")]
        public int IcebergAlertThreshold
        {
            get => icebergAlertThreshold;
            set
            {
                if (icebergAlertThreshold == value) return;
                icebergAlertThreshold = value;
                OnPropertyChanged(nameof(IcebergAlertThreshold));
            }
        }

        /// <summary>
        /// A file name in the same sounds folder; an empty or null name turns the iceberg alert
        /// off.
        /// </summary>
        string icebergAlertSound = "iceberg.wav";

        [Display(Name = "Iceberg alert sound", GroupName = "Volume mode", Order = 42, Description = "")]
        public string IcebergAlertSound
        {
            get => icebergAlertSound;
            set
            {
                if (string.Equals(icebergAlertSound, value, StringComparison.Ordinal)) return;
                icebergAlertSound = value;
                OnPropertyChanged(nameof(IcebergAlertSound));
            }
        }

        #endregion

        #region Delta mode

        /// <summary>
        /// Default Candles.
        /// </summary>
        DeltaMode deltaMode = DeltaMode.Candles;

        [Display(Name = "Show", GroupName = "Delta mode", Order = 1, Description = "")]
        public DeltaMode DeltaMode
        {
            get => deltaMode;
            set
            {
                if (deltaMode == value) return;
                deltaMode = value;
                OnPropertyChanged(nameof(DeltaMode));
            }
        }

        /// <summary>
        /// Default true; the property carries the Model attribute.
        /// </summary>
        bool cumulateSession = true;

        [Model]
        [Display(Name = "Cumulate session", GroupName = "Delta mode", Order = 5, Description = "")]
        public bool CumulateSession
        {
            get => cumulateSession;
            set
            {
                if (cumulateSession == value) return;
                cumulateSession = value;
                OnPropertyChanged(nameof(CumulateSession));
            }
        }

        /// <summary>
        /// Default lime green; used as the ask-side brush of the delta palette in Render.
        /// </summary>
        Brush positiveDeltaBrush = Brushes.LimeGreen;

        [Display(Name = "Positive delta", GroupName = "Delta mode", Order = 10, Description = "")]
        [XmlIgnore]
        public Brush PositiveDeltaBrush
        {
            get => positiveDeltaBrush;
            set
            {
                if (Equals(positiveDeltaBrush, value)) return;
                positiveDeltaBrush = value;
                OnPropertyChanged(nameof(PositiveDeltaBrushSerializable));
                OnPropertyChanged(nameof(PositiveDeltaBrush));
            }
        }

        /// <summary>
        /// String mirror of PositiveDeltaBrush for persistence.
        /// </summary>
        [Browsable(false)]
        public string PositiveDeltaBrushSerializable
        {
            get { return NinjaTrader.Gui.Serialize.BrushToString(PositiveDeltaBrush); }
            set
            {
                if (string.Equals(PositiveDeltaBrushSerializable, value, StringComparison.Ordinal)) return;
                PositiveDeltaBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
                OnPropertyChanged(nameof(PositiveDeltaBrushSerializable));
            }
        }

        /// <summary>
        /// Default red; used as the bid-side brush of the delta palette in Render.
        /// </summary>
        Brush negativeDeltaBrush = Brushes.Red;

        [Display(Name = "Negative delta", GroupName = "Delta mode", Order = 11, Description = "")]
        [XmlIgnore]
        public Brush NegativeDeltaBrush
        {
            get => negativeDeltaBrush;
            set
            {
                if (Equals(negativeDeltaBrush, value)) return;
                negativeDeltaBrush = value;
                OnPropertyChanged(nameof(NegativeDeltaBrushSerializable));
                OnPropertyChanged(nameof(NegativeDeltaBrush));
            }
        }

        /// <summary>
        /// String mirror of NegativeDeltaBrush for persistence.
        /// </summary>
        [Browsable(false)]
        public string NegativeDeltaBrushSerializable
        {
            get { return NinjaTrader.Gui.Serialize.BrushToString(NegativeDeltaBrush); }
            set
            {
                if (string.Equals(NegativeDeltaBrushSerializable, value, StringComparison.Ordinal)) return;
                NegativeDeltaBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
                OnPropertyChanged(nameof(NegativeDeltaBrushSerializable));
            }
        }

        /// <summary>
        /// Transparent by default; RenderTargetChanged rebinds it to the new target.
        /// </summary>
        Stroke deltaCandleBorderStroke = new Stroke((Brush)Brushes.Transparent);

        [Display(Name = "Candle border", GroupName = "Delta mode", Order = 13, Description = "")]
        public Stroke DeltaCandleBorderStroke
        {
            get => deltaCandleBorderStroke;
            set
            {
                if (Equals(deltaCandleBorderStroke, value)) return;
                deltaCandleBorderStroke = value;
                OnPropertyChanged(nameof(DeltaCandleBorderStroke));
            }
        }

        /// <summary>
        /// Dark gray by default; like the border stroke, it is rebound in RenderTargetChanged and
        /// frozen in FreezeCustomBrushes.
        /// </summary>
        Stroke deltaCandleWickStroke = new Stroke(Brushes.DarkGray);

        [Display(Name = "Candle wick", GroupName = "Delta mode", Order = 14, Description = "")]
        public Stroke DeltaCandleWickStroke
        {
            get => deltaCandleWickStroke;
            set
            {
                if (Equals(deltaCandleWickStroke, value)) return;
                deltaCandleWickStroke = value;
                OnPropertyChanged(nameof(DeltaCandleWickStroke));
            }
        }

        #endregion Delta mode

        #region Markup

        #region Volumes

        /// <summary>
        /// Direct2D copies are hidden and never persisted; only CreateUnmanagedGraphics and
        /// DisposeUnmanagedGraphics assign them, so they are null outside that window.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush BuyVolumeBrushDx { get; private set; }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush SellVolumeBrushDx { get; private set; }


        /// <summary>
        /// Backing field for the below-filter Dx brush, set in CreateUnmanagedGraphics and cleared
        /// on dispose.
        /// </summary>
        SharpDX.Direct2D1.Brush belowFilterVolumeDeltaBrushDx;

        [XmlIgnore]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush BelowFilterVolumeDeltaBrushDx
        {
            get => belowFilterVolumeDeltaBrushDx;
            private set => belowFilterVolumeDeltaBrushDx = value;
        }


        /// <summary>
        /// Backing field for the positive delta Dx brush, passed as the ask brush of palette slot
        /// 1.
        /// </summary>
        SharpDX.Direct2D1.Brush positiveDeltaBrushDx;

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush PositiveDeltaBrushDx
        {
            get => positiveDeltaBrushDx;
            private set => positiveDeltaBrushDx = value;
        }



        /// <summary>
        /// Passed as the bid brush of palette slot 1 in Render.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush NegativeDeltaBrushDx { get; private set; }


        /// <summary>
        /// Backing field for the buy iceberg Dx brush, created and disposed with the others.
        /// </summary>
        SharpDX.Direct2D1.Brush buyIcebergVolumeBrushDx;

        [XmlIgnore]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush BuyIcebergVolumeBrushDx
        {
            get => buyIcebergVolumeBrushDx;
            private set => buyIcebergVolumeBrushDx = value;
        }


        /// <summary>
        /// Backing field for the sell iceberg Dx brush, created and disposed with the others.
        /// </summary>
        SharpDX.Direct2D1.Brush sellIcebergVolumeBrushDx;

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush SellIcebergVolumeBrushDx
        {
            get => sellIcebergVolumeBrushDx;
            private set => sellIcebergVolumeBrushDx = value;
        }

        #endregion

        #endregion

        #endregion
    }
}
