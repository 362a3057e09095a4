/*
 * Holds every setting of a footprint chart indicator for the NinjaTrader platform and hands
 * calculation and drawing to a FootprintMVC model, which Initialize creates. Each bar gets a left
 * and a right footprint column, bar statistics, a statistic grid, volume profile marks, and
 * imbalance, absorption and unfinished auction marks. The constructor fills in defaults, including
 * the per-side FootprintPresentation records and the Notifications array. OnStartup pushes bar
 * spacing to the chart, and RenderTargetChanged rebuilds the Direct2D brushes from the WPF brushes
 * for each new render target. Render packs panel bounds, the visible bar range and those brushes
 * into FootprintRenderArgs on every frame. Most properties raise OnPropertyChanged only on a real
 * change, and enum and brush values are saved through hidden int and string twins.
 */
using TelreVan.NT8;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;

namespace TelreVan.NT8
{
    /// <summary>
    /// Footprint aggregates trades those occurred at exact price level within specified time interval. Each time interval becomes one bar
    ///
    /// Parameters:
    /// - Ticks per level parameter changes footprint granularity. Set this parameter to the number of ticks representing one price point for the instrument traded. Input 1, if you don't need aggregation
    /// - Trade volume filter: single trade volume (size) filter
    /// - Display value filter: applied to the current footprint value
    /// </summary>
    [CategoryOrder("Filters", 20)]
    [CategoryOrder("Presentation", 25)]
    [CategoryOrder("Left Footprint", 10)]
    [CategoryOrder("Right Footprint", 15)]
    [CategoryOrder("Bar Statistic", 30)]
    [CategoryOrder("Statistic grid", 35)]
    [CategoryOrder("Absorption", 45)]
    [CategoryOrder("Imbalance", 40)]
    [CategoryOrder("Unfinished Auction", 50)]
    [CategoryOrder("Bar Volume Profile", 55)]
    [CategoryOrder("Session/Daily Volume Profile", 60)]
    [CategoryOrder("Notifications", 65)]
    [CategoryOrder("Easter", 01)]
    public class mzFootprint : LevelsIndicator, IFootprintIndicator, IIndicator, ITickIndicator
    {
        #region Fields
        /// <summary>
        /// Backing fields for the public properties of the same name further down; the constructor
        /// sets most of their defaults. barSpacePx and barWidthPx are also overwritten in Render
        /// with the chart's current values, so they follow chart zoom as well as user input.
        /// </summary>
        private float barSpacePx;
        /// <summary>
        /// Stored as double because Render compares and copies it directly against
        /// chartControl.BarWidth; the default of 3 is set in the constructor and pushed to the
        /// chart in OnStartup.
        /// </summary>
        private double barWidthPx;
        /// <summary>
        /// Cached result of RightSidePlotRectWidth. ControlMargin refreshes it only when the
        /// computed width differs and then uses it to size the chart's right margin.
        /// </summary>
        private float rightSidePlotRectWidthPx;
        /// <summary>
        /// Changed only through SetShowBarMarker, which also raises updatePlatformBarBrushes so
        /// that the next BarUpdate on the primary series repaints the platform bar brushes.
        /// </summary>
        private bool showBarMarker;
        /// <summary>
        /// Single trade size filter with a default of 1, the lowest value its declared range
        /// allows; the setter warns that a change made while the script is running needs a reload.
        /// </summary>
        private int tradeVolumeFilter;
        /// <summary>
        /// Direct2D copies of WPF brushes. CreateUnmanagedGraphics builds them for the current
        /// render target and DisposeUnmanagedGraphics releases them, so they are usable only
        /// between those two calls and only with the target that built them.
        /// </summary>
        private SharpDX.Direct2D1.Brush bidImbalanceBrushDx;
        private SharpDX.Direct2D1.Brush askImbalanceBrushDx;
        private SharpDX.Direct2D1.Brush barVABrushDx;
        private SharpDX.Direct2D1.Brush barBidDeltaBrushDx;
        private SharpDX.Direct2D1.Brush barAskDeltaBrushDx;
        private SharpDX.Direct2D1.Brush statisticGridValuesBrushDx;
        /// <summary>
        /// Number of ticks merged into one footprint price level; the TicksPerLevel setter never
        /// stores less than 1.
        /// </summary>
        private int ticksPerLevel;
        /// <summary>
        /// Per-side cluster border strokes. Initialize copies them into FootprintDx, and
        /// RenderTargetChanged binds them to each new render target.
        /// </summary>
        private Stroke leftClusterBorderStroke;
        private Stroke rightClusterBorderStroke;
        private int displayValueFilter;
        private bool autoscaleValues;
        private bool showBarBorder;
        private Stroke barBorderStroke;
        /// <summary>
        /// Space between bars in pixels, declared 0 to 20 on its property, default 8.
        /// </summary>
        private int outerMargin;
        /// <summary>
        /// When true, ControlMargin overwrites the chart's right bar margin; when false, the margin
        /// is left alone.
        /// </summary>
        private bool controlChartRightMargin;
        private int customChartRightMargin;
        private bool showBarVolume;
        private bool showBarDelta;
        private bool showBarAbsoluteDeltaAverage;
        private bool showBarMinMaxDelta;
        private bool showBarDeltaPercent;
        private bool showBarCOT;
        /// <summary>
        /// Divides bar statistic values before display; its declared range starts at 1.
        /// </summary>
        private float barStatisticValuesDivider;
        private Brush barBidDeltaBrush;
        private Brush barAskDeltaBrush;
        /// <summary>
        /// Font for the bar statistic text; the statistic grid has its own font in
        /// statisticGridSimpleFont.
        /// </summary>
        private SimpleFont statisticsSimpleFont;
        private bool statisticGridShow;
        private bool statisticGridShowLegend;
        private float statisticGridValuesDivider;
        private int statisticGridCellHeight;
        /// <summary>
        /// Left at the enum's default member, because the constructor does not set it.
        /// </summary>
        private CellScale statisticGridCellScale;
        private bool statisticGridShowCellBorder;
        private Stroke statisticGridCellBorderStroke;
        private bool statisticGridAutoscaleValues;
        private bool autoscaleBars;
        private SimpleFont statisticGridSimpleFont;
        private CellTextAlignment statisticGridAlignValues;
        private Brush statisticGridValuesBrush;
        private bool showBarPOC;
        /// <summary>
        /// Number of POC levels asked for per bar, declared 1 to 10, default 1. By display name,
        /// barPOCStroke labels the primary POC border and barMultiplePOCStroke the border of the
        /// other POCs.
        /// </summary>
        private int showBarPOCCount;
        private Stroke barPOCStroke;
        private Stroke barMultiplePOCStroke;
        private bool showBarVA;
        /// <summary>
        /// Share of bar volume, in percent, that forms the bar value area; declared 1 to 100,
        /// default 68.
        /// </summary>
        private float barVAPercentage;
        private Brush barVABrush;
        /// <summary>
        /// Opacity percent for the bar value-area fill. CreateUnmanagedGraphics passes it with a 0
        /// to 100 range into Helper.BrushDxByValue, so a change takes effect on the next brush
        /// rebuild.
        /// </summary>
        private int barVABrushOpacity;
        /// <summary>
        /// Left at the enum's default member; together with showSessionPOC and showSessionVA, which
        /// also stay false, no session or daily profile option is switched on at construction.
        /// </summary>
        private SessionDailyProfileMode sessionDailyProfileMode;
        private bool showSessionPOC;
        private Stroke sessionPOCStroke;
        private bool showSessionVA;
        private float sessionVAPercentage;
        private Stroke sessionVAStroke;
        private bool showImbalance;
        private bool showOnlyImbalance;
        /// <summary>
        /// Imbalance threshold in percent, declared 1 to 100000 so values above 100 are accepted;
        /// default 70.
        /// </summary>
        private int imbalancePercentage;
        /// <summary>
        /// Minimum value for imbalance detection, default 10, declared from 1 upward.
        /// </summary>
        private int imbalanceFilter;
        private FootprintImbalanceMarker imbalanceMarker;
        private Brush bidImbalanceBrush;
        private Brush askImbalanceBrush;
        private bool imbalanceHighlightValues;
        private SimpleFont imbalanceSimpleFont;
        private bool showImbalanceSRZones;
        private int imbalanceSRZonesConsecutiveLevels;
        /// <summary>
        /// Minimum total volume of an imbalance support or resistance zone; long so very large
        /// totals fit, default 1.
        /// </summary>
        private long imbalanceSRZonesVolumeFilter;
        private bool imbalanceSRZonesBreakOnSession;
        private int imbalanceSRZoneOpacity;
        private bool imbalanceSRZoneAlert;
        private string imbalanceSupportZoneSound;
        private string imbalanceResistanceZoneSound;
        private bool showAbsorption;
        private bool showOnlyAbsorption;
        private int absorptionPercentage;
        private int absorptionDepth;
        private int absorptionFilter;
        private Stroke bidAbsorptionStroke;
        private Stroke askAbsorptionStroke;
        private bool showAbsorptionSRZones;
        private int absorptionSRZonesConsecutiveLevels;
        private long absorptionSRZonesVolumeFilter;
        private bool absorptionSRZonesBreakOnSession;
        /// <summary>
        /// Zone ending modes for the imbalance and absorption zones, both left at the enum's
        /// default member because the constructor does not set them.
        /// </summary>
        private SRZoneEnding imbalanceSRZoneEnding;
        private SRZoneEnding absoprtionSRZoneEnding;
        private int absorptionSRZoneOpacity;
        private bool absorptionSRZoneAlert;
        private string absoprtionSupportZoneSound;
        private string absoprtionResistanceZoneSound;
        private bool showUnfinishedAuction;
        private Brush unfinishedAuctionBackBrush;
        private int unfinishedAuctionBackBrushOpacity;
        private Stroke unfinishedAuctionStroke;
        private bool useImbalanceAlert;
        private string imbalanceAlert;
        private bool useAbsorptionAlert;
        private string absorptionAlert;
        private bool useNotificationEmail;
        private string notificationEmail;
        /// <summary>
        /// Backing value of the hidden ReconstructTape property. It is a separate field from the
        /// inherited reconstructTape, which Initialize always sets to false.
        /// </summary>
        private bool reconstructTapeOption;
        #endregion

        #region Dx
        /// <summary>
        /// Two slots of Direct2D brushes, indexed by FootprintBaseMVC.LEFT_FOOTPRINT and
        /// RIGHT_FOOTPRINT and filled from the FootprintPresentation entry of the same index. Like
        /// the other Dx members it is runtime state: hidden from the grid and never written to XML.
        /// </summary>
        [Browsable(false)][XmlIgnore]
        public FootprintDx[] FootprintDx { get; private set; }
        /// <summary>
        /// Read-only views over the private Direct2D brush fields, valid only after
        /// CreateUnmanagedGraphics and until the next dispose.
        /// </summary>
        [Browsable(false)][XmlIgnore]
        public SharpDX.Direct2D1.Brush BidImbalanceBrushDx { get { return bidImbalanceBrushDx; } }
        [Browsable(false)][XmlIgnore]
        public SharpDX.Direct2D1.Brush AskImbalanceBrushDx { get { return askImbalanceBrushDx; } }
        [XmlIgnore()]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush BarVABrushDx { get { return barVABrushDx; } }
        [XmlIgnore()]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush BarBidDeltaBrushDx { get { return barBidDeltaBrushDx; } }
        [XmlIgnore()]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush BarAskDeltaBrushDx { get { return barAskDeltaBrushDx; } }
        [XmlIgnore()]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush StatisticGridValuesBrushDx { get { return statisticGridValuesBrushDx; } }
        /// <summary>
        /// Fill brush for unfinished auction areas, built with the opacity from
        /// UnfinishedAuctionBackBrushOpacity rather than by a plain ToDxBrush conversion.
        /// </summary>
        [XmlIgnore()]
        [Browsable(false)]
        public SharpDX.Direct2D1.Brush UnfinishedAuctionBackBrushDx { get; protected set; }
        #endregion
        /// <summary>
        /// Per-side settings records. Most Left* and Right* properties below read and write
        /// straight into these entries and have no backing field of their own, so the array has to
        /// exist before any of those properties is touched.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore()]
        public FootprintPresentation[] FootprintPresentation { get; private set; }
        /// <summary>
        /// One visibility flag per statistic grid row, sized FootprintBaseMVC.STATGRID_ROWS_COUNT;
        /// each StatisticGridShow* property reads and writes one slot by its STATGRID_* index.
        /// </summary>
        [XmlIgnore()]
        [Browsable(false)]
        public bool[] StatisticGridShowArr { get; private set; }
        /// <summary>
        /// One Notification per statistic grid row plus two more. The alert properties in the
        /// Notifications group expose IsActive, Threshold, IsAbsolute and Sound of these entries.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore()]
        public Notification[] Notifications { get; private set; }
        /// <summary>
        /// Display text per grid row, indexed by the STATGRID_* constants; the constructor also
        /// copies these strings into the descriptions of the first STATGRID_ROWS_COUNT
        /// notifications.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore()]
        public string[] StatisticGridLegendArr { get; private set; }

        #region Initialization
        /// <summary>
        /// Sets defaults and builds the arrays. Property getters read through
        /// FootprintPresentation, StatisticGridShowArr and Notifications, and every setter compares
        /// against its getter first, so these arrays must be in place here before any saved value
        /// is applied through a setter.
        /// </summary>
        public mzFootprint()
        {
            tradeVolumeFilter = 1;

            #region Defaults
            this.ticksPerLevel = 1;
            // Transparent strokes make the cluster borders invisible by default while keeping
            // non-null Stroke objects, which RenderTargetChanged dereferences without a check.
            leftClusterBorderStroke = new Stroke(Brushes.Transparent);
            rightClusterBorderStroke = new Stroke(Brushes.Transparent);
            displayValueFilter = 1;
            autoscaleValues = true;
            #region Bar border
            // Bar border stroke in gray; showBarBorder itself stays false, so the border is off by
            // default.
            barBorderStroke = new Stroke(Brushes.Gray);
            #endregion
            outerMargin = 8;
            // Extra right margin in pixels that ControlMargin adds to the right-side plot width;
            // GetCustomChartRightMargin also reports it as the minimum margin.
            customChartRightMargin = 40;
            #region Bar statistic
            // Chained assignment that switches on five bar statistics at once;
            // showBarAbsoluteDeltaAverage is not in the chain and stays false.
            showBarVolume = showBarDelta = showBarMinMaxDelta = showBarDeltaPercent = showBarCOT = true;
            barStatisticValuesDivider = 1f;
            barBidDeltaBrush = Brushes.Red;
            barAskDeltaBrush = Brushes.Green;
            // Built with an object initializer; the grid font below uses the two-argument
            // SimpleFont constructor for the same family and size.
            statisticsSimpleFont = new SimpleFont { Family = new FontFamily("Arial"), Size = 12 };
            #endregion
            #region Statistic grid
            // Grid and legend both visible by default; which rows appear is decided separately by
            // StatisticGridShowArr.
            statisticGridShow = statisticGridShowLegend = true;
            statisticGridValuesDivider = 1f;
            statisticGridCellHeight = 16;
            statisticGridCellBorderStroke = new Stroke(Brushes.Black);
            statisticGridAutoscaleValues = true;
            // Bar auto-scaling defaults to on; its property sits in the statistic grid group
            // although the field name carries no grid prefix.
            autoscaleBars = true;
            statisticGridSimpleFont = new SimpleFont("Arial", 12);
            statisticGridAlignValues = CellTextAlignment.Center;
            statisticGridValuesBrush = Brushes.LightGray;
            #endregion
            #region Bar Volume Profile
            showBarPOC = true;
            // One POC per bar, drawn with a yellow stroke; the dark orange stroke is kept for
            // additional POCs.
            showBarPOCCount = 1;
            barPOCStroke = new Stroke(Brushes.Yellow);
            barMultiplePOCStroke = new Stroke(Brushes.DarkOrange);
            showBarVA = true;
            // Value area of 68 percent of bar volume, filled with aquamarine at 20 percent
            // opacity.
            barVAPercentage = 68f;
            barVABrush = Brushes.Aquamarine;
            barVABrushOpacity = 20;
            #endregion
            #region Session/Daily Volume Profile
            // Session POC and VA strokes are two pixels wide; the flags that enable them are not
            // set here and stay false.
            sessionPOCStroke = new Stroke(Brushes.Orange) { Width = 2 };
            sessionVAPercentage = 68f;
            sessionVAStroke = new Stroke(Brushes.RoyalBlue) { Width = 2 };
            #endregion
            #region Imbalance
            // Imbalance display is on by default, whereas showAbsorption is never set in the
            // constructor and stays false.
            showImbalance = true;
            showOnlyImbalance = false;
            imbalancePercentage = 70;
            imbalanceFilter = 10;
            // Imbalance marker mode starts as FootprintImbalanceMarker.NoValues.
            imbalanceMarker = FootprintImbalanceMarker.NoValues;
            bidImbalanceBrush = Brushes.DarkOrange;
            askImbalanceBrush = Brushes.Lime;
            imbalanceHighlightValues = true;
            imbalanceSimpleFont = new SimpleFont() { Family = new FontFamily("Arial"), Size = 13, Bold = true };
            #region Imbalance S/R zones
            // Imbalance zones are off by default; once on, a zone needs at least two consecutive
            // levels, a total volume of at least 1, breaks at a new session and is filled at 25
            // percent opacity.
            showImbalanceSRZones = false;
            imbalanceSRZonesConsecutiveLevels = 2;
            imbalanceSRZonesVolumeFilter = 1;
            imbalanceSRZonesBreakOnSession = true;
            imbalanceSRZoneOpacity = 25;
            #region Imbalance S/R zone message
            // Zone alert is off; the two file names below are stored for the support and
            // resistance zone sounds.
            imbalanceSRZoneAlert = false;
            imbalanceSupportZoneSound = "imbalance_support_zone.wav";
            imbalanceResistanceZoneSound = "imbalance_resistance_zone.wav";
            #endregion
            #endregion
            #endregion
            #region Absorption
            // Absorption thresholds mirror the imbalance ones: 70 percent and a filter of 10, with
            // a depth of 1 level.
            showOnlyAbsorption = false;
            absorptionPercentage = 70;
            absorptionDepth = 1;
            absorptionFilter = 10;
            // Bid absorption in red and ask absorption in lime, matching the bid and ask
            // convention of the imbalance colors.
            bidAbsorptionStroke = new Stroke(Brushes.Red);
            askAbsorptionStroke = new Stroke(Brushes.Lime);
            #region Absorption S/R zone
            // Absorption zones use the same defaults as the imbalance zones: off, two levels,
            // volume 1, break on session, 25 percent opacity.
            showAbsorptionSRZones = false;
            absorptionSRZonesConsecutiveLevels = 2;
            absorptionSRZonesVolumeFilter = 1;
            absorptionSRZonesBreakOnSession = true;
            absorptionSRZoneOpacity = 25;
            #region Absorption S/R zone message
            absorptionSRZoneAlert = false;
            absoprtionSupportZoneSound = "absorption_support_zone.wav";
            absoprtionResistanceZoneSound = "absorption_resistance_zone.wav";
            #endregion
            #endregion
            #endregion
            #region Unfinished Auction
            // Unfinished auction is off by default; its fill is indigo at 30 percent opacity with
            // an indigo border.
            unfinishedAuctionBackBrush = Brushes.Indigo;
            unfinishedAuctionBackBrushOpacity = 30;
            unfinishedAuctionStroke = new Stroke(Brushes.Indigo);
            #endregion
            // Plain file names. NotifyImbalance and NotifyAbsorption append them to the platform's
            // sounds folder under its install directory.
            imbalanceAlert = "imbalance.wav";
            absorptionAlert = "absorption.wav";
            // Starting bar space and width in pixels; OnStartup applies them to the chart, and
            // Render later overwrites them with the chart's live values.
            barSpacePx = 100f;
            barWidthPx = 3d;
            #endregion

            #region Left Footprint
            // The two FootprintDx slots are written in place and each gets a four-entry brush
            // array, one entry per custom value brush, filled later by CreateUnmanagedGraphics.
            FootprintDx = new FootprintDx[2];
            FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].CustomBrushDx = new SharpDX.Direct2D1.Brush[4];
            FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomBrushDx = new SharpDX.Direct2D1.Brush[4];

            // Left and right presentations share every default except FootprintStyle, which is Bid
            // on the left and Ask on the right.
            FootprintPresentation = new FootprintPresentation[2];
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT] = new FootprintPresentation()
            {
                FootprintStyle = FootprintStyle.Bid,
                ClusterStyle = ClusterStyle.Histogram,
                ClusterScale = ClusterScale.Bar,
                ClusterScaleSource = ClusterDataSource.Volume,
                ClusterColorSource = ClusterDataSource.Volume,
                ClusterGradientSource = ClusterDataSource.Volume,
                ClusterBrush = Brushes.SteelBlue,
                NegativeDeltaBrush = Brushes.Red,
                PositiveDeltaBrush = Brushes.DarkGreen,
                ColorMode = ColorMode.Saturation,
                CustomValueFilter = new long[4],
                CustomValueBrush = new Brush[4],
                ShowValues = true,
                ValuesDivider = 1,
                ValuesDecimalPlaces = 1,
                ValuesBrush = Brushes.Gray,
                ValuesFont = new SimpleFont() { Family = new FontFamily("Arial"), Size = 12 }
            };
            // Default custom bands: values under 20 use the less color, and values from 1500, 2500
            // and 3000 up use colors 1 to 3. CustomRangeColorFunctionDx returns no custom brush
            // for 20 to 1499.
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER] = 20;
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1] = 1500;
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2] = 2500;
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3] = 3000;
            // Colors for those bands in the same order: teal for less, then dark gray, royal blue
            // and red.
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR] = Brushes.Teal;
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1] = Brushes.DarkGray;
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2] = Brushes.RoyalBlue;
            FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3] = Brushes.Red;
            #endregion
            #region Right Footprint
            // Same defaults as the left side except the ask footprint style; the two records are
            // separate objects, so editing one side leaves the other unchanged.
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT] = new FootprintPresentation()
            {
                FootprintStyle = FootprintStyle.Ask,
                ClusterStyle = ClusterStyle.Histogram,
                ClusterScale = ClusterScale.Bar,
                ClusterScaleSource = ClusterDataSource.Volume,
                ClusterColorSource = ClusterDataSource.Volume,
                ClusterGradientSource = ClusterDataSource.Volume,
                ClusterBrush = Brushes.SteelBlue,
                NegativeDeltaBrush = Brushes.Red,
                PositiveDeltaBrush = Brushes.DarkGreen,
                ColorMode = ColorMode.Saturation,
                CustomValueFilter = new long[4],
                CustomValueBrush = new Brush[4],
                ShowValues = true,
                ValuesDivider = 1,
                ValuesDecimalPlaces = 1,
                ValuesBrush = Brushes.Gray,
                ValuesFont = new SimpleFont() { Family = new FontFamily("Arial"), Size = 12 }
            };
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER] = 20;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1] = 1500;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2] = 2500;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3] = 3000;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR] = Brushes.Teal;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1] = Brushes.DarkGray;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2] = Brushes.RoyalBlue;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3] = Brushes.Red;
            #endregion

            // Bid and ask colors are written to both sides at once. The BidBrush and AskBrush
            // properties keep that rule by reading the left side and writing both.
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].BidBrush = FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush = Brushes.Red;
            FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].AskBrush = FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush = Brushes.DarkGreen;

            #region Statistic grid rows
            // Row visibility defaults. The array is sized by STATGRID_ROWS_COUNT, and any row
            // constant left out of the two chains below would stay false.
            StatisticGridShowArr = new bool[FootprintBaseMVC.STATGRID_ROWS_COUNT];
            // Seven rows are shown by default: trades, volume, buy and sell volume, delta, delta
            // percent and cumulative delta.
            StatisticGridShowArr[FootprintBaseMVC.STATGRID_TRADES] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_VOLUME] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_BUYVOLUME] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_SELLVOLUME] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTA] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTAPERCENT] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTACUMULATIVE] = true;
            // Six rows are hidden by default: absolute delta average, min and max delta, delta
            // change, and COT low and high.
            StatisticGridShowArr[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_MINDELTA] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_MAXDELTA] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTACHANGE] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_COTLOW] = StatisticGridShowArr[FootprintBaseMVC.STATGRID_COTHIGH] = false;

            // Legend texts are placed by STATGRID_* index, so the order of these assignments does
            // not decide the row order.
            StatisticGridLegendArr = new string[FootprintBaseMVC.STATGRID_ROWS_COUNT];
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_TRADES] = "Trades";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_VOLUME] = "Volume";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_BUYVOLUME] = "Buy volume";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_SELLVOLUME] = "Sell volume";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_DELTA] = "Delta";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_DELTAPERCENT] = "Delta %";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE] = "Abs Delta avr";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_DELTACUMULATIVE] = "Cum Delta";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_MINDELTA] = "Min Delta";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_MAXDELTA] = "Max Delta";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_DELTACHANGE] = "Delta chng";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_COTLOW] = "COT Low";
            StatisticGridLegendArr[FootprintBaseMVC.STATGRID_COTHIGH] = "COT High";
            #endregion

            #region Notification
            // Two more entries than grid rows; the extra pair describes cluster values rather than
            // grid rows.
            Notifications = new Notification[FootprintBaseMVC.STATGRID_ROWS_COUNT + 2];
            // This loop reads StatisticGridLegendArr, so the legend array has to be filled before
            // it runs.
            for (int i = 0; i < Notifications.Length; i++)
            {
                // The first STATGRID_ROWS_COUNT entries take their grid row's legend as
                // description and have no price. The last two are described as Cluster value and
                // carry a price. Every entry starts with IsAbsolute true and the beep sound.
                Notifications[i] = new Notification(this)
                {
                    IsAbsolute = true,
                    Sound = "beep.wav",
                    HasPrice = i < FootprintBaseMVC.STATGRID_ROWS_COUNT ? false : true,
                    Description = i < FootprintBaseMVC.STATGRID_ROWS_COUNT ? StatisticGridLegendArr[i] : "Cluster value",
                };
            }
            #endregion
        }

        /// <summary>
        /// Resets the state of every notification at the start of a new bar except cumulative
        /// delta, whose state carries over from bar to bar. Leaving it out of the reset is what
        /// lets that alert follow a running value instead of restarting each bar.
        /// </summary>
        public void OnNewBar(ExecutionEventArgs e)
        {
            for (int i = 0; i < Notifications.Length; i++)
            {
                if (i != FootprintBaseMVC.STATGRID_DELTACUMULATIVE)
                    Notifications[i].Reset();
            }
        }

        /// <summary>
        /// Runs the base setup first, then builds the model. IndicatorMVC is null until this point,
        /// which is why RenderTargetChanged checks it before forwarding.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Clears the inherited reconstructTape flag every time, independent of the value of
            // the hidden ReconstructTape property.
            reconstructTape = false;
            // The model receives the imbalance brushes as they are now; a later assignment to
            // BidImbalanceBrush or AskImbalanceBrush is not passed on here.
            indicatorMVC = new FootprintMVC(this, BidImbalanceBrush, AskImbalanceBrush);
            // Copies the current cluster border strokes into the two Dx slots. A new Stroke
            // assigned to LeftClusterBorderStroke or RightClusterBorderStroke afterwards is not
            // copied again until Initialize runs once more.
            FootprintDx[0].ClusterBorderStroke = LeftClusterBorderStroke;
            FootprintDx[1].ClusterBorderStroke = RightClusterBorderStroke;
        }

        /// <summary>
        /// Lets the base start up, then applies the stored bar space and width to the chart, so
        /// saved values take effect on load.
        /// </summary>
        public override void OnStartup()
        {
            base.OnStartup();

            SetBarSpace(BarSpacePx);
            SetBarWidth(BarWidthPx);
        }

        public override bool NoTickReplayHistoricalSupport()
        {
            return false;
        }
        #endregion

        #region Calculated values
        /// <summary>
        /// After the base update, and only for the primary series, repaints platform bar brushes on
        /// the first tick of each bar or when a ShowBarMarker change is pending.
        /// </summary>
        public override void BarUpdate()
        {
            base.BarUpdate();

            if (__BarsInProgress == 0)
            {
                if (updatePlatformBarBrushes || __IsFirstTickOfBar)
                {
                    ((FootprintMVC)IndicatorMVC).UpdateBarBrush(updatePlatformBarBrushes == false);
                    updatePlatformBarBrushes = false;
                }
            }
        }

        /// <summary>
        /// Does nothing while the new render target is null. Otherwise the old brushes are disposed
        /// before new ones are built, because Direct2D brushes belong to the target that created
        /// them.
        /// </summary>
        public override void RenderTargetChanged()
        {
            if (__RenderTarget != null)
            {
                DisposeUnmanagedGraphics();
                CreateUnmanagedGraphics();
                //
                LeftClusterBorderStroke.RenderTarget = __RenderTarget;
                RightClusterBorderStroke.RenderTarget = __RenderTarget;
                BarPOCStroke.RenderTarget = __RenderTarget;
                BarMultiplePOCStroke.RenderTarget = __RenderTarget;
                SessionPOCStroke.RenderTarget = __RenderTarget;
                SessionVAStroke.RenderTarget = __RenderTarget;
                BidAbsorptionStroke.RenderTarget = __RenderTarget;
                AskAbsorptionStroke.RenderTarget = __RenderTarget;
                LevelStroke.RenderTarget = __RenderTarget;
                BarBorderStroke.RenderTarget = __RenderTarget;
                UnfinishedAuctionStroke.RenderTarget = __RenderTarget;
                StatisticGridCellBorderStroke.RenderTarget = __RenderTarget;

                //
                if (IndicatorMVC != null)
                    IndicatorMVC.RenderTargetChanged();
            }
        }

        /// <summary>
        /// Converts each side's WPF brushes to Direct2D brushes for the current target. A side
        /// whose ValuesBrush is null is skipped as a whole and none of its Dx brushes are rebuilt.
        /// </summary>
        protected override void CreateUnmanagedGraphics()
        {
            for (int shift = 0; shift < FootprintPresentation.Length; shift++)
            {
                if (FootprintPresentation[shift].ValuesBrush != null)
                {
                    FootprintDx[shift].ValuesBrushDx = FootprintPresentation[shift].ValuesBrush.ToDxBrush(__RenderTarget);
                    FootprintDx[shift].ClusterBrushDx = FootprintPresentation[shift].ClusterBrush.ToDxBrush(__RenderTarget);
                    FootprintDx[shift].BidBrushDx = FootprintPresentation[shift].BidBrush.ToDxBrush(__RenderTarget);
                    FootprintDx[shift].AskBrushDx = FootprintPresentation[shift].AskBrush.ToDxBrush(__RenderTarget);
                    FootprintDx[shift].NegativeDeltaBrushDx = FootprintPresentation[shift].NegativeDeltaBrush.ToDxBrush(__RenderTarget);
                    FootprintDx[shift].PositiveDeltaBrushDx = FootprintPresentation[shift].PositiveDeltaBrush.ToDxBrush(__RenderTarget);
                    // The four custom band brushes are converted slot by slot using the same
                    // CUSTOM_* indices that CustomRangeColorFunctionDx later reads.
                    FootprintDx[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_LESS_COLOR] = FootprintPresentation[shift].CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR].ToDxBrush(__RenderTarget);
                    FootprintDx[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR1] = FootprintPresentation[shift].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1].ToDxBrush(__RenderTarget);
                    FootprintDx[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR2] = FootprintPresentation[shift].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2].ToDxBrush(__RenderTarget);
                    FootprintDx[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR3] = FootprintPresentation[shift].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3].ToDxBrush(__RenderTarget);
                }
            }
            // Shared brushes for imbalance marks, bar delta text and grid values, converted one to
            // one.
            bidImbalanceBrushDx = BidImbalanceBrush.ToDxBrush(__RenderTarget);
            askImbalanceBrushDx = AskImbalanceBrush.ToDxBrush(__RenderTarget);
            // The value-area fill is built through Helper.BrushDxByValue with its opacity percent
            // and a 0 to 100 range instead of a plain conversion.
            barVABrushDx = Helper.BrushDxByValue(__RenderTarget, BarVABrush, 0f, (long)100, (long)BarVABrushOpacity);
            barBidDeltaBrushDx = BarBidDeltaBrush.ToDxBrush(__RenderTarget);
            barAskDeltaBrushDx = BarAskDeltaBrush.ToDxBrush(__RenderTarget);

            // The unfinished auction fill is built the same way, using
            // UnfinishedAuctionBackBrushOpacity.
            UnfinishedAuctionBackBrushDx = Helper.BrushDxByValue(__RenderTarget, UnfinishedAuctionBackBrush, 0, 100, UnfinishedAuctionBackBrushOpacity);
            statisticGridValuesBrushDx = StatisticGridValuesBrush.ToDxBrush(__RenderTarget);
        }

        /// <summary>
        /// Releases every Direct2D brush built by CreateUnmanagedGraphics. The null checks let it
        /// run before any brush exists, as on the first call from RenderTargetChanged.
        /// </summary>
        protected override void DisposeUnmanagedGraphics()
        {
            for (int i = 0; i < FootprintDx.Length; i++)
            {
                if (FootprintDx[i].ValuesBrushDx != null)
                    FootprintDx[i].ValuesBrushDx.Dispose();
                if (FootprintDx[i].ClusterBrushDx != null)
                    FootprintDx[i].ClusterBrushDx.Dispose();
                if (FootprintDx[i].BidBrushDx != null)
                    FootprintDx[i].BidBrushDx.Dispose();
                if (FootprintDx[i].AskBrushDx != null)
                    FootprintDx[i].AskBrushDx.Dispose();
                if (FootprintDx[i].NegativeDeltaBrushDx != null)
                    FootprintDx[i].NegativeDeltaBrushDx.Dispose();
                if (FootprintDx[i].PositiveDeltaBrushDx != null)
                    FootprintDx[i].PositiveDeltaBrushDx.Dispose();
                // The custom brush array and each of its slots are checked separately, because a
                // slot may never have been filled.
                if (FootprintDx[i].CustomBrushDx != null)
                {
                    for (int j = 0; j < FootprintDx[i].CustomBrushDx.Length; j++)
                    {
                        if (FootprintDx[i].CustomBrushDx[j] != null)
                            FootprintDx[i].CustomBrushDx[j].Dispose();
                    }
                }
            }
            // Shared brushes are released the same way, each only if it was created.
            if (bidImbalanceBrushDx != null)
                bidImbalanceBrushDx.Dispose();
            if (askImbalanceBrushDx != null)
                askImbalanceBrushDx.Dispose();
            if (barVABrushDx != null)
                barVABrushDx.Dispose();
            if (statisticGridValuesBrushDx != null)
                statisticGridValuesBrushDx.Dispose();
            if (barBidDeltaBrushDx != null)
                barBidDeltaBrushDx.Dispose();
            if (barAskDeltaBrushDx != null)
                barAskDeltaBrushDx.Dispose();
            if (UnfinishedAuctionBackBrushDx != null)
                UnfinishedAuctionBackBrushDx.Dispose();
        }

        /// <summary>
        /// Freezes the WPF brushes after the base freezing. A frozen brush is immutable and can be
        /// read from threads other than the one that created it, which matters because rendering
        /// converts these brushes.
        /// </summary>
        protected override void FreezeCustomBrushes()
        {
            base.FreezeCustomBrushes();
            for (int i = 0; i < FootprintPresentation.Length; i++)
            {
                // CanFreeze is checked first, because Freeze throws on a brush that cannot be
                // frozen.
                if (FootprintPresentation[i].ValuesBrush.CanFreeze)
                    FootprintPresentation[i].ValuesBrush.Freeze();
                if (FootprintPresentation[i].ClusterBrush.CanFreeze)
                    FootprintPresentation[i].ClusterBrush.Freeze();
                if (FootprintPresentation[i].BidBrush.CanFreeze)
                    FootprintPresentation[i].BidBrush.Freeze();
                if (FootprintPresentation[i].AskBrush.CanFreeze)
                    FootprintPresentation[i].AskBrush.Freeze();
                if (FootprintPresentation[i].NegativeDeltaBrush.CanFreeze)
                    FootprintPresentation[i].NegativeDeltaBrush.Freeze();
                if (FootprintPresentation[i].PositiveDeltaBrush.CanFreeze)
                    FootprintPresentation[i].PositiveDeltaBrush.Freeze();
            }
            // The shared non-stroke brushes go through the same CanFreeze check.
            if (BidImbalanceBrush.CanFreeze)
                BidImbalanceBrush.Freeze();
            if (AskImbalanceBrush.CanFreeze)
                AskImbalanceBrush.Freeze();
            if (BarVABrush.CanFreeze)
                BarVABrush.Freeze();
            if (BarBidDeltaBrush.CanFreeze)
                BarBidDeltaBrush.Freeze();
            if (BarAskDeltaBrush.CanFreeze)
                BarAskDeltaBrush.Freeze();
            if (UnfinishedAuctionBackBrush.CanFreeze)
                UnfinishedAuctionBackBrush.Freeze();
            //
            BarPOCStroke.Brush.Freeze();
            BarMultiplePOCStroke.Brush.Freeze();
            SessionPOCStroke.Brush.Freeze();
            SessionVAStroke.Brush.Freeze();
            BidAbsorptionStroke.Brush.Freeze();
            AskAbsorptionStroke.Brush.Freeze();
            LevelStroke.Brush.Freeze();
            BarBorderStroke.Brush.Freeze();
            UnfinishedAuctionStroke.Brush.Freeze();
            StatisticGridCellBorderStroke.Brush.Freeze();
        }

        /// <summary>
        /// Also the prefix of every imbalance and absorption message built by
        /// getNotificationMessage.
        /// </summary>
        public override string IndicatorName()
        {
            return "mzFootprint";
        }

        /// <summary>
        /// Raises a platform alert for a statistic or cluster notification. The alert id is made
        /// from the current clock ticks, so each call uses a new id, and the sound file is looked
        /// up in the platform's sounds folder.
        /// </summary>
        public override void Notify(Notification n)
        {
            string message = n.GetMessage();
            __Alert(string.Format("mzFootprint {0}", DateTime.Now.Ticks), NinjaTrader.NinjaScript.Priority.High, message, NinjaTrader.Core.Globals.InstallDir + @"\sounds\" + n.Sound, 0, null, null);
        }

        public void NotifyImbalance(double price, long volume, TradeSide side)
        {
            string message = "";
            // The popup alert is raised only when the indicator runs on a chart and the imbalance
            // alert is enabled; every imbalance and absorption alert uses the same id string.
            if (UsageMode == IndicatorMode.Chart)
            {
                if (UseImbalanceAlert)
                {
                    message = getNotificationMessage("Imbalance", price, volume, side);
                    __Alert(string.Format("mzFootprint {0}", 1), NinjaTrader.NinjaScript.Priority.High, message, NinjaTrader.Core.Globals.InstallDir + @"\sounds\" + ImbalanceAlert, 0, Brushes.Black, Brushes.LightGray);
                }
            }
            // Email does not depend on the usage mode; it needs the email option on and a
            // non-empty address.
            if (UseNotificationEmail && string.IsNullOrEmpty(NotificationEmail) == false)
            {
                // The message is reused if the alert branch already built it, and built here only
                // when that branch did not run.
                if (string.IsNullOrEmpty(message))
                    message = getNotificationMessage("Imbalance", price, volume, side);
                // The same address is used as sender and recipient, and the indicator's ToString
                // result is the subject.
                NinjaTrader.Core.Globals.SendMail(NotificationEmail, NotificationEmail, ToString(), message, null);
            }
        }

        /// <summary>
        /// Same flow as NotifyImbalance, with the Absorption label, the absorption alert switch and
        /// the absorption sound; the email settings are shared by both.
        /// </summary>
        public void NotifyAbsorption(double price, long volume, TradeSide side)
        {
            string message = "";
            if (UsageMode == IndicatorMode.Chart)
            {
                if (UseAbsorptionAlert)
                {
                    message = getNotificationMessage("Absorption", price, volume, side);
                    __Alert(string.Format("mzFootprint {0}", 1), NinjaTrader.NinjaScript.Priority.High, message, NinjaTrader.Core.Globals.InstallDir + @"\sounds\" + AbsorptionAlert, 0, Brushes.Black, Brushes.LightGray);
                }
            }
            if (UseNotificationEmail && string.IsNullOrEmpty(NotificationEmail) == false)
            {
                if (string.IsNullOrEmpty(message))
                    message = getNotificationMessage("Absorption", price, volume, side);
                NinjaTrader.Core.Globals.SendMail(NotificationEmail, NotificationEmail, ToString(), message, null);
            }
        }

        /// <summary>
        /// Joins indicator name, label, side name, volume and price into one line; the price is
        /// formatted by string.Format with the current culture.
        /// </summary>
        private string getNotificationMessage(string messagePre, double price, long volume, TradeSide side)
        {
            return string.Format("{0}: {1} {2} {3} @{4}", IndicatorName(), messagePre, side.ToString(), volume, price);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Draws one frame. It keeps the bar space and width fields in step with the chart, adjusts
        /// the right margin, and then gives the model a FootprintRenderArgs holding bounds, the
        /// visible bar range and per-side brushes.
        /// </summary>
        public override void Render(ChartControl chartControl, ChartScale chartScale)
        {
            base.Render(chartControl, chartScale);
            // Drawing stops here whenever CheckLicense(2) returns false; the base render above has
            // already run.
            if (CheckLicense(2) == false) return;

            // The fields are written directly rather than through BarSpacePx and BarWidthPx, so
            // following chart zoom raises no property change and does not call SetBarSpace or
            // SetBarWidth back.
            if (barSpacePx != this.GetBarSpace())
                barSpacePx = this.GetBarSpace();
            if (barWidthPx != chartControl.BarWidth)
                barWidthPx = chartControl.BarWidth;
            //
            this.ControlMargin(chartControl);

            // Bounds leaves out the chart's right bar margin, while ChartPanelBounds covers the
            // whole panel; with a 1000 pixel wide panel and a 94 pixel margin, Bounds is 906 wide.
            // The adjusted bar indices start equal to the platform's visible range.
            var p = this.GetChartPanel();
            FootprintRenderArgs args = new FootprintRenderArgs(this)
            {
                Bounds = new System.Drawing.Rectangle(p.X, p.Y, p.W - chartControl.Properties.BarMarginRight, p.H),
                ChartPanelBounds = new System.Drawing.Rectangle(p.X, p.Y, p.W, p.H),
                FromIndex = __ChartBars.FromIndex,
                FromIndexAdjusted = __ChartBars.FromIndex,
                ToIndex = __ChartBars.ToIndex,
                ToIndexAdjusted = __ChartBars.ToIndex,
                Presentation = new Presentation() { ChartControl = chartControl, ChartScale = chartScale, RenderTarget = __RenderTarget }
            };

            #region ColorRender
            // Left side color settings. Bid and ask WPF brushes come from the shared properties,
            // the Direct2D brushes from the left Dx slot, and the custom band brushes are copied
            // in CUSTOM_* order.
            args.ColorRender[FootprintBaseMVC.LEFT_FOOTPRINT] = new ColorRenderArgs()
            {
                MinAlpha = FootprintBaseMVC.MinVolumeAlpha,
                MaxAlpha = FootprintBaseMVC.MaxVolumeAlpha,
                BidBrush = BidBrush,
                AskBrush = AskBrush,
                BidBrushDx = FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrushDx,
                AskBrushDx = FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrushDx,
                ClusterBrushDx = FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterBrushDx,
                NegativeDeltaBrushDx = FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].NegativeDeltaBrushDx,
                PositiveDeltaBrushDx = FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].PositiveDeltaBrushDx,
                CustomBrushDx = new SharpDX.Direct2D1.Brush[]{ FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_LESS_COLOR],
                                                              FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR1],
                                                              FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR2],
                                                              FootprintDx[FootprintBaseMVC.LEFT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR3]
                                                             },
                ColorFunctionDx = Helper.GetColorFunctionDx(LeftColorMode, this.LeftClusterColorSource == ClusterDataSource.Delta)
            };

            // Right side color settings, built the same way from the right Dx slot, with the right
            // color mode and color source choosing the color function.
            args.ColorRender[FootprintBaseMVC.RIGHT_FOOTPRINT] = new ColorRenderArgs()
            {
                MinAlpha = FootprintBaseMVC.MinVolumeAlpha,
                MaxAlpha = FootprintBaseMVC.MaxVolumeAlpha,
                BidBrush = BidBrush,
                AskBrush = AskBrush,
                BidBrushDx = FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].BidBrushDx,
                AskBrushDx = FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].AskBrushDx,
                ClusterBrushDx = FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterBrushDx,
                NegativeDeltaBrushDx = FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].NegativeDeltaBrushDx,
                PositiveDeltaBrushDx = FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].PositiveDeltaBrushDx,
                CustomBrushDx = new SharpDX.Direct2D1.Brush[]{ FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_LESS_COLOR],
                                                              FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR1],
                                                              FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR2],
                                                              FootprintDx[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR3]
                                                             },
                ColorFunctionDx = Helper.GetColorFunctionDx(RightColorMode, this.RightClusterColorSource == ClusterDataSource.Delta)
            };
            #endregion

            // args is disposed as soon as the model's Render returns, so nothing taken from it
            // should be kept past this call.
            IndicatorMVC.Render(args);
            args.Dispose();
        }

        /// <summary>
        /// Chooses a custom band brush for a cluster value on one side, checking the highest band
        /// first. With defaults 20, 1500, 2500 and 3000: 3200 gets color 3, 2700 gets color 2, 1600
        /// gets color 1 and 10 gets the less color.
        /// </summary>
        public SharpDX.Direct2D1.Brush CustomRangeColorFunctionDx(RenderArgs args, int shift, TradeSide side, long value)
        {
            if (value >= FootprintPresentation[shift].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3])
                return args.ColorRender[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR3];
            else if (value >= FootprintPresentation[shift].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2])
                return args.ColorRender[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR2];
            else if (value >= FootprintPresentation[shift].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1])
                return args.ColorRender[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_COLOR1];
            else if (value < FootprintPresentation[shift].CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER])
                return args.ColorRender[shift].CustomBrushDx[FootprintBaseMVC.CUSTOM_LESS_COLOR];
            // Values at or above the less filter but below filter 1, such as 500 with the
            // defaults, get null, meaning no custom brush.
            return null;
        }

        /// <summary>
        /// Has the model recompute its min and max values under the Sync lock, so the calculation
        /// does not run while other code holding the same lock changes the data.
        /// </summary>
        public override void OnCalculateMinMax()
        {
            try
            {
                lock (Sync)
                {
                    ((FootprintMVC)IndicatorMVC).CalculateMinMax();
                }
            }
            catch (Exception exc)
            {
                // Any exception from the calculation is handed to HandleThrowExceptionAndTerminate
                // instead of being rethrown.
                this.HandleThrowExceptionAndTerminate(exc);
            }
        }

        /// <summary>
        /// When the right margin is under the indicator's control, sets the chart's right bar
        /// margin to the right-side plot width plus the custom margin plus 4 pixels. With bar space
        /// 100 and both footprints shown, the width is 50, so the margin becomes 50 + 40 + 4 = 94.
        /// </summary>
        protected override ChartMargin ControlMargin(ChartControl chartControl)
        {
            if (ControlChartRightMargin)
            {
                if (rightSidePlotRectWidthPx != RightSidePlotRectWidth())
                    rightSidePlotRectWidthPx = RightSidePlotRectWidth();

                ChartMargin cm = base.ControlMargin(chartControl);
                int m = (int)this.rightSidePlotRectWidthPx + this.CustomChartRightMargin + 4;
                // The new margin is applied only if it lies within the base limits, the base
                // maximum is positive, and it differs from the current value; otherwise the chart
                // keeps its margin.
                if (m >= cm.Min && cm.Max > 0 && m <= cm.Max && chartControl.Properties.BarMarginRight != m)
                    chartControl.Properties.BarMarginRight = m;
            }

            // Always returns an empty ChartMargin, and Render ignores the result; the change
            // happens through BarMarginRight.
            return new ChartMargin();
        }

        /// <summary>
        /// Reports the custom right margin as the minimum and leaves the maximum open.
        /// </summary>
        public override ChartMargin GetCustomChartRightMargin(ChartControl chartControl)
        {
            return new ChartMargin() { Min = this.CustomChartRightMargin, Max = int.MaxValue };
        }

        /// <summary>
        /// Width in pixels kept free right of the last bar, based on bar space and which footprints
        /// are shown. With a space of 100: none shown gives 50, only the right gives 100, only the
        /// left gives 0, and both give 50.
        /// </summary>
        private float RightSidePlotRectWidth()
        {
            float w = 0;
            if (RightFootprintStyle == FootprintStyle.None && LeftFootprintStyle == FootprintStyle.None)
                w = GetBarSpace() / 2f;
            else
            {
                if (RightFootprintStyle != FootprintStyle.None)
                    w = GetBarSpace();
                if (LeftFootprintStyle != FootprintStyle.None)
                    w = w / 2;
            }
            return w;
        }
        #endregion

        #region Properties

        #region Left Footprint
        [Display(Name = "Footprint style", Description = "", Order = 1, GroupName = "Left Footprint")]
        [XmlIgnore]
        public FootprintStyle LeftFootprintStyle
        {
            // No field of its own: reads and writes the left presentation record. XmlIgnore keeps
            // the enum out of XML, which stores LeftFootprintTypeSerialize instead.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].FootprintStyle; }
            set
            {
                // Returning early on an equal value means OnPropertyChanged fires only on a real
                // change; every setter in this class follows this rule.
                if (LeftFootprintStyle == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].FootprintStyle = value;
                OnPropertyChanged("LeftFootprintStyle");
            }
        } 
        [Browsable(false)]
        public int LeftFootprintTypeSerialize
        {
            // Saves the enum as its int value and restores it through the typed setter, so loading
            // a layout also runs the change check and notification.
            get { return (int)this.LeftFootprintStyle; }
            set { this.LeftFootprintStyle = (FootprintStyle)value; }
        }

        [Display(Name="Cluster style", Description = "", Order = 2, GroupName = "Left Footprint")]
        [XmlIgnore]
        public ClusterStyle LeftClusterStyle
        {
            // Cluster style of the left column, default Histogram; saved as an int through
            // LeftClusterTypeSerialize.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterStyle; }
            set {
                if (LeftClusterStyle == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterStyle = value;
                OnPropertyChanged("LeftClusterStyle");
            }
        }
        [Browsable(false)]
        public int LeftClusterTypeSerialize
        {
            get { return (int)this.LeftClusterStyle; }
            set { this.LeftClusterStyle = (ClusterStyle)value; }
        }

        [Display(Name = "Cluster scale", Description = "", Order = 3, GroupName = "Left Footprint")]
        [XmlIgnore]
        public ClusterScale LeftClusterScale
        {
            // Scale mode for left clusters, default ClusterScale.Bar. Its int twin is named
            // LeftClusterMaxValueSerialize, and that name is what appears in saved XML.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterScale; }
            set
            {
                if (LeftClusterScale == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterScale = value;
                OnPropertyChanged("LeftClusterScale");
            }
        }
        [Browsable(false)]
        public int LeftClusterMaxValueSerialize
        {
            // Int twin of LeftClusterScale; renaming it would stop older saved values from loading
            // into this property.
            get { return (int)this.LeftClusterScale; }
            set { this.LeftClusterScale = (ClusterScale)value; }
        }

        [Display(Name="Scale source", Description = "", Order = 4, GroupName = "Left Footprint")]
        [XmlIgnore]
        public ClusterDataSource LeftClusterScaleSource
        {
            // Data that left cluster scaling is based on, default volume; saved as an int through
            // LeftClusterScaleSourceSerialize.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterScaleSource; }
            set
            {
                if (LeftClusterScaleSource == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterScaleSource = value;
                OnPropertyChanged("LeftClusterScaleSource");
            }
        }
        [Browsable(false)]
        public int LeftClusterScaleSourceSerialize
        {
            get { return (int)this.LeftClusterScaleSource; }
            set { this.LeftClusterScaleSource = (ClusterDataSource)value; }
        }

        [Display(Name="Color source", Description = "", Order = 5, GroupName = "Left Footprint")]
        [XmlIgnore]
        public ClusterDataSource LeftClusterColorSource
        {
            // Data that left cluster color is based on. Render also reads it: when it is Delta,
            // Helper.GetColorFunctionDx is asked for the delta variant of the color function.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterColorSource; }
            set
            {
                if (LeftClusterColorSource == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterColorSource = value;
                OnPropertyChanged("LeftClusterColorSource");
            }
        }
        [Browsable(false)]
        public int LeftClusterColorSourceSerialize
        {
            get { return (int)this.LeftClusterColorSource; }
            set { this.LeftClusterColorSource = (ClusterDataSource)value; }
        }

        [Display(Name="Gradient source", Description = "", Order = 6, GroupName = "Left Footprint")]
        [XmlIgnore]
        public ClusterDataSource LeftClusterGradientSource
        {
            // Data for the left gradient, default volume; it is stored in the presentation record
            // but not read anywhere else in this class.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterGradientSource; }
            set
            {
                if (LeftClusterGradientSource == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterGradientSource = value;
                OnPropertyChanged("LeftClusterGradientSource");
            }
        }
        [Browsable(false)]
        public int LeftClusterGradientSourceSerialize
        {
            get { return (int)this.LeftClusterGradientSource; }
            set { this.LeftClusterGradientSource = (ClusterDataSource)value; }
        }

        [Display(Name="Cluster", Description = "", Order = 10, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftClusterBrush
        {
            // Fill brush for left clusters, default steel blue. Its Direct2D copy is rebuilt only
            // in CreateUnmanagedGraphics, which runs from RenderTargetChanged.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterBrush; }
            set
            {
                if (object.Equals(LeftClusterBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ClusterBrush = value;
                OnPropertyChanged("LeftClusterBrush");
            }
        }
        [Browsable(false)]
        public string LeftClusterBrushSerializable
        {
            // Brushes are saved as text through Serialize.BrushToString and restored through
            // StringToBrush into the typed property, so the XmlIgnore brush property never reaches
            // XML directly.
            get { return Serialize.BrushToString(LeftClusterBrush); }
            set { LeftClusterBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Negative delta", Description = "", Order = 21, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftNegativeDeltaBrush
        {
            // Left brush for negative delta, default red; it becomes NegativeDeltaBrushDx in the
            // left ColorRenderArgs.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].NegativeDeltaBrush; }
            set
            {
                if (object.Equals(LeftNegativeDeltaBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].NegativeDeltaBrush = value;
                OnPropertyChanged("LeftNegativeDeltaBrush");
            }
        }
        [Browsable(false)]
        public string LeftNegativeDeltaBrushSerializable
        {
            get { return Serialize.BrushToString(LeftNegativeDeltaBrush); }
            set { LeftNegativeDeltaBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Positive delta", Description = "", Order = 22, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftPositiveDeltaBrush
        {
            // Left brush for positive delta, default dark green, handed on as
            // PositiveDeltaBrushDx.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].PositiveDeltaBrush; }
            set
            {
                if (object.Equals(LeftPositiveDeltaBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].PositiveDeltaBrush = value;
                OnPropertyChanged("LeftPositiveDeltaBrush");
            }
        }
        [Browsable(false)]
        public string LeftPositiveDeltaBrushSerializable
        {
            get { return Serialize.BrushToString(LeftPositiveDeltaBrush); }
            set { LeftPositiveDeltaBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Cluster border", Description = "", Order = 23, GroupName = "Left Footprint")]
        public Stroke LeftClusterBorderStroke
        {
            // Unlike most left settings this one has its own field and is saved directly;
            // Initialize copies it into FootprintDx[0], and RenderTargetChanged binds it to the
            // render target.
            get { return leftClusterBorderStroke; }
            set
            {
                // object.Equals compares references, or the Stroke's own Equals if it has one; an
                // equal stroke is ignored.
                if (object.Equals(leftClusterBorderStroke, value))
                    return;
                leftClusterBorderStroke = value;
                OnPropertyChanged("LeftClusterBorderStroke");
            }
        }

        [Display(Name="Color mode", Description = "", Order = 30, GroupName = "Left Footprint")]
        [XmlIgnore]
        public ColorMode LeftColorMode
        {
            // Left color mode, default Saturation. Render passes it to Helper.GetColorFunctionDx
            // to pick the left color function.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ColorMode; }
            set
            {
                if (LeftColorMode == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ColorMode = value;
                OnPropertyChanged("LeftColorMode");
            }
        }
        [Browsable(false)]
        public int LeftColorModeSerialize
        {
            get { return (int)this.LeftColorMode; }
            set { this.LeftColorMode = (ColorMode)value; }
        }

        [Display(Name="Custom 'less' filter", Description = "Clusters are less than this value will have 'Custom color 'less'' color", Order = 31, GroupName = "Left Footprint")]
        [Range(0, long.MaxValue)]
        public long LeftCustomValueLessFilter
        {
            // Lower band edge: left values strictly below it get the less color in
            // CustomRangeColorFunctionDx. Default 20, declared from 0 to long.MaxValue.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER]; }
            set
            {
                if (LeftCustomValueLessFilter == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER] = value;
                OnPropertyChanged("LeftCustomValueLessFilter");
            }
        }

        [Display(Name="Custom '>=' filter #1", Description = "", Order = 32, GroupName = "Left Footprint")]
        [Range(0, long.MaxValue)]
        public long LeftCustomValueFilter1
        {
            // Band 1 edge, default 1500; values from here up to the next band get custom color 1.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1]; }
            set
            {
                if (LeftCustomValueFilter1 == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1] = value;
                OnPropertyChanged("LeftCustomValueFilter1");
            }
        }

        [Display(Name="Custom '>=' filter #2", Description = "", Order = 33, GroupName = "Left Footprint")]
        [Range(0, long.MaxValue)]
        public long LeftCustomValueFilter2
        {
            // Band 2 edge, default 2500; checked before band 1, so a value meeting both gets color
            // 2.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2]; }
            set
            {
                if (LeftCustomValueFilter2 == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2] = value;
                OnPropertyChanged("LeftCustomValueFilter2");
            }
        }

        [Display(Name="Custom '>=' filter #3", Description = "", Order = 34, GroupName = "Left Footprint")]
        [Range(0, long.MaxValue)]
        public long LeftCustomValueFilter3
        {
            // Band 3 edge, default 3000, checked first of all. If edges are set out of order, the
            // first band met from the top wins.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3]; }
            set
            {
                if (LeftCustomValueFilter3 == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3] = value;
                OnPropertyChanged("LeftCustomValueFilter3");
            }
        }

        [Display(Name="Custom color 'less'", Description = "", Order = 35, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftCustomLessBrush
        {
            // Brush for left values below the less filter, default teal; converted into
            // CustomBrushDx at CUSTOM_LESS_COLOR.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR]; }
            set
            {
                if (object.Equals(LeftCustomLessBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR] = value;
                OnPropertyChanged("LeftCustomLessBrush");
            }
        }
        [Browsable(false)]
        public string LeftCustomLessBrushSerializable
        {
            get { return Serialize.BrushToString(LeftCustomLessBrush); }
            set { LeftCustomLessBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Custom color #1", Description = "", Order = 36, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftCustomBrush1
        {
            // Brush for band 1 on the left side, default dark gray.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1]; }
            set
            {
                if (object.Equals(LeftCustomBrush1, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1] = value;
                OnPropertyChanged("LeftCustomBrush1");
            }
        }
        [Browsable(false)]
        public string LeftCustomBrush1Serializable
        {
            get { return Serialize.BrushToString(LeftCustomBrush1); }
            set { LeftCustomBrush1 = Serialize.StringToBrush(value); }
        }

        [Display(Name="Custom color #2", Description = "", Order = 37, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftCustomBrush2
        {
            // Brush for band 2 on the left side, default royal blue.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2]; }
            set
            {
                if (object.Equals(LeftCustomBrush2, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2] = value;
                OnPropertyChanged("LeftCustomBrush2");
            }
        }
        [Browsable(false)]
        public string LeftCustomBrush2Serializable
        {
            get { return Serialize.BrushToString(LeftCustomBrush2); }
            set { LeftCustomBrush2 = Serialize.StringToBrush(value); }
        }

        [Display(Name="Custom color #3", Description = "", Order = 38, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftCustomBrush3
        {
            // Brush for band 3 on the left side, default red.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3]; }
            set
            {
                if (object.Equals(LeftCustomBrush3, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3] = value;
                OnPropertyChanged("LeftCustomBrush3");
            }
        }
        [Browsable(false)]
        public string LeftCustomBrush3Serializable
        {
            get { return Serialize.BrushToString(LeftCustomBrush3); }
            set { LeftCustomBrush3 = Serialize.StringToBrush(value); }
        }

        #region Font
        [Display(Name="Values", Description = "", Order = 40, GroupName = "Left Footprint")]
        public bool LeftShowValues
        {
            // Turns the numbers in left clusters on or off, default on.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ShowValues; }
            set
            {
                if (LeftShowValues == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ShowValues = value;
                OnPropertyChanged("LeftShowValues");
            }
        }

        [Display(Name="Values divider", Description = "", Order = 41, GroupName = "Left Footprint")]
        [Range(1, float.MaxValue)]
        public float LeftValuesDivider
        {
            // Divides left values before display, declared from 1 upward, default 1.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesDivider; }
            set
            {
                if (LeftValuesDivider == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesDivider = value;
                OnPropertyChanged("LeftValuesDivider");
            }
        }

        [Display(Name="Decimal places", Description = "", Order = 42, GroupName = "Left Footprint")]
        [TypeConverter(typeof(FootprintDecimalPlacesCollectionConverter))]
        public int LeftValuesDecimalPlaces
        {
            // Number of decimal places for left values, default 1;
            // FootprintDecimalPlacesCollectionConverter supplies the list of choices in the
            // property grid.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesDecimalPlaces; }
            set
            {
                if (LeftValuesDecimalPlaces == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesDecimalPlaces = value;
                OnPropertyChanged("LeftValuesDecimalPlaces");
            }
        }

        [Display(Name="Values color", Description = "", Order = 43, GroupName = "Left Footprint")]
        [XmlIgnore]
        public Brush LeftValuesBrush
        {
            // Color of left value text. CreateUnmanagedGraphics converts the left side only while
            // this brush is not null.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesBrush; }
            set
            {
                if (object.Equals(LeftValuesBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesBrush = value;
                OnPropertyChanged("LeftValuesBrush");
            }
        }
        [Browsable(false)]
        public string LeftValuesBrushSerializable
        {
            get { return Serialize.BrushToString(LeftValuesBrush); }
            set { LeftValuesBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Values font", Description = "", Order = 44, GroupName = "Left Footprint")]
        public NinjaTrader.Gui.Tools.SimpleFont LeftValuesSimpleFont
        {
            // The stored font is cast back to SimpleFont when read, so the value kept in
            // ValuesFont must be a SimpleFont.
            get { return (NinjaTrader.Gui.Tools.SimpleFont)FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesFont; }
            set
            {
                if (object.Equals(LeftValuesSimpleFont, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].ValuesFont = value;
                OnPropertyChanged("LeftValuesSimpleFont");
            }
        }
        #endregion
        #endregion
        #region Right Footprint
        [Display(Name = "Footprint style", Description = "", Order = 1, GroupName = "Right Footprint")]
        [XmlIgnore]
        public FootprintStyle RightFootprintStyle
        {
            // Right column style, default Ask. RightSidePlotRectWidth uses it to size the right
            // margin: None on both sides halves the bar space.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].FootprintStyle; }
            set
            {
                if (RightFootprintStyle == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].FootprintStyle = value;
                OnPropertyChanged("RightFootprintStyle");
            }
        }
        [Browsable(false)]
        public int RightFootprintTypeSerialize
        {
            get { return (int)this.RightFootprintStyle; }
            set { this.RightFootprintStyle = (FootprintStyle)value; }
        }

        [Display(Name="Cluster style", Description = "", Order = 2, GroupName = "Right Footprint")]
        [XmlIgnore]
        public ClusterStyle RightClusterStyle
        {
            // Right cluster style, default Histogram, saved as an int through
            // RightClusterTypeSerialize.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterStyle; }
            set
            {
                if (RightClusterStyle == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterStyle = value;
                OnPropertyChanged("RightClusterStyle");
            }
        }
        [Browsable(false)]
        public int RightClusterTypeSerialize
        {
            get { return (int)this.RightClusterStyle; }
            set { this.RightClusterStyle = (ClusterStyle)value; }
        }

        [Display(Name="Cluster scale", Description = "", Order = 3, GroupName = "Right Footprint")]
        [XmlIgnore]
        public ClusterScale RightClusterScale
        {
            // Right scale mode, default ClusterScale.Bar; saved through
            // RightClusterMaxValueSerialize, the name kept in saved XML.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterScale; }
            set
            {
                if (RightClusterScale == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterScale = value;
                OnPropertyChanged("RightClusterScale");
            }
        }
        [Browsable(false)]
        public int RightClusterMaxValueSerialize
        {
            get { return (int)this.RightClusterScale; }
            set { this.RightClusterScale = (ClusterScale)value; }
        }

        [Display(Name="Scale source", Description = "", Order = 4, GroupName = "Right Footprint")]
        [XmlIgnore]
        public ClusterDataSource RightClusterScaleSource
        {
            // Data that right cluster scaling is based on, default volume.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterScaleSource; }
            set
            {
                if (RightClusterScaleSource == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterScaleSource = value;
                OnPropertyChanged("RightClusterScaleSource");
            }
        }
        [Browsable(false)]
        public int RightClusterScaleSourceSerialize
        {
            get { return (int)this.RightClusterScaleSource; }
            set { this.RightClusterScaleSource = (ClusterDataSource)value; }
        }

        [Display(Name="Color source", Description = "", Order = 5, GroupName = "Right Footprint")]
        [XmlIgnore]
        public ClusterDataSource RightClusterColorSource
        {
            // Right color source; when it is Delta, Render asks for the delta variant of the right
            // color function.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterColorSource; }
            set
            {
                if (RightClusterColorSource == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterColorSource = value;
                OnPropertyChanged("RightClusterColorSource");
            }
        }
        [Browsable(false)]
        public int RightClusterColorSourceSerialize
        {
            get { return (int)this.RightClusterColorSource; }
            set { this.RightClusterColorSource = (ClusterDataSource)value; }
        }

        [Display(Name="Gradient source", Description = "", Order = 6, GroupName = "Right Footprint")]
        [XmlIgnore]
        public ClusterDataSource RightClusterGradientSource
        {
            // Data for the right gradient, default volume; kept only in the presentation record
            // within this class.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterGradientSource; }
            set
            {
                if (RightClusterGradientSource == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterGradientSource = value;
                OnPropertyChanged("RightClusterGradientSource");
            }
        }
        [Browsable(false)]
        public int RightClusterGradientSourceSerialize
        {
            get { return (int)this.RightClusterGradientSource; }
            set { this.RightClusterGradientSource = (ClusterDataSource)value; }
        }

        [Display(Name="Cluster", Description = "", Order = 10, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightClusterBrush
        {
            // Right cluster fill, default steel blue, turned into ClusterBrushDx for the right
            // slot.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterBrush; }
            set
            {
                if (object.Equals(RightClusterBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ClusterBrush = value;
                OnPropertyChanged("RightClusterBrush");
            }
        }
        [Browsable(false)]
        public string RightClusterBrushSerializable
        {
            get { return Serialize.BrushToString(RightClusterBrush); }
            set { RightClusterBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Negative delta", Description = "", Order = 21, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightNegativeDeltaBrush
        {
            // Right brush for negative delta, default red.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].NegativeDeltaBrush; }
            set
            {
                if (object.Equals(RightNegativeDeltaBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].NegativeDeltaBrush = value;
                OnPropertyChanged("RightNegativeDeltaBrush");
            }
        }
        [Browsable(false)]
        public string RightNegativeDeltaBrushSerializable
        {
            get { return Serialize.BrushToString(RightNegativeDeltaBrush); }
            set { RightNegativeDeltaBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Positive delta", Description = "", Order = 22, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightPositiveDeltaBrush
        {
            // Right brush for positive delta, default dark green.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].PositiveDeltaBrush; }
            set
            {
                if (object.Equals(RightPositiveDeltaBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].PositiveDeltaBrush = value;
                OnPropertyChanged("RightPositiveDeltaBrush");
            }
        }
        [Browsable(false)]
        public string RightPositiveDeltaBrushSerializable
        {
            get { return Serialize.BrushToString(RightPositiveDeltaBrush); }
            set { RightPositiveDeltaBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Cluster border", Description = "", Order = 23, GroupName = "Right Footprint")]
        public Stroke RightClusterBorderStroke
        {
            // Right cluster border with its own field; Initialize copies it into FootprintDx[1].
            get { return rightClusterBorderStroke; }
            set
            {
                if (object.Equals(rightClusterBorderStroke, value))
                    return;
                rightClusterBorderStroke = value;
                OnPropertyChanged("RightClusterBorderStroke");
            }
        }

        [Display(Name="Color mode", Description = "", Order = 30, GroupName = "Right Footprint")]
        [XmlIgnore]
        public ColorMode RightColorMode
        {
            // Right color mode, default Saturation, passed to Helper.GetColorFunctionDx in Render.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ColorMode; }
            set
            {
                if (RightColorMode == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ColorMode = value;
                OnPropertyChanged("RightColorMode");
            }
        }
        [Browsable(false)]
        public int RightColorModeSerialize
        {
            get { return (int)this.RightColorMode; }
            set { this.RightColorMode = (ColorMode)value; }
        }

        [Display(Name="Custom 'less' filter", Description = "Clusters are less than this value will have 'Custom color 'less'' color", Order = 31, GroupName = "Right Footprint")]
        [Range(0, long.MaxValue)]
        public long RightCustomValueLessFilter
        {
            // Right less edge, default 20; the same band rules as the left side apply to right
            // values.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER]; }
            set
            {
                if (RightCustomValueLessFilter == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER] = value;
                OnPropertyChanged("RightCustomValueLessFilter");
            }
        }

        [Display(Name="Custom '>=' filter #1", Description = "", Order = 32, GroupName = "Right Footprint")]
        [Range(0, long.MaxValue)]
        public long RightCustomValueFilter1
        {
            // Right band 1 edge, default 1500.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1]; }
            set
            {
                if (RightCustomValueFilter1 == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1] = value;
                OnPropertyChanged("RightCustomValueFilter1");
            }
        }

        [Display(Name="Custom '>=' filter #2", Description = "", Order = 33, GroupName = "Right Footprint")]
        [Range(0, long.MaxValue)]
        public long RightCustomValueFilter2
        {
            // Right band 2 edge, default 2500.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2]; }
            set
            {
                if (RightCustomValueFilter2 == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2] = value;
                OnPropertyChanged("RightCustomValueFilter2");
            }
        }

        [Display(Name="Custom '>=' filter #3", Description = "", Order = 34, GroupName = "Right Footprint")]
        [Range(0, long.MaxValue)]
        public long RightCustomValueFilter3
        {
            // Right band 3 edge, default 3000, checked first.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3]; }
            set
            {
                if (RightCustomValueFilter3 == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3] = value;
                OnPropertyChanged("RightCustomValueFilter3");
            }
        }

        [Display(Name="Custom color 'less'", Description = "", Order = 35, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightCustomLessBrush
        {
            // Right less color, default teal.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR]; }
            set
            {
                if (object.Equals(RightCustomLessBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR] = value;
                OnPropertyChanged("RightCustomLessBrush");
            }
        }
        [Browsable(false)]
        public string RightCustomLessBrushSerializable
        {
            get { return Serialize.BrushToString(RightCustomLessBrush); }
            set { RightCustomLessBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Custom color #1", Description = "", Order = 36, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightCustomBrush1
        {
            // Right band 1 color, default dark gray.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1]; }
            set
            {
                if (object.Equals(RightCustomBrush1, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1] = value;
                OnPropertyChanged("RightCustomBrush1");
            }
        }
        [Browsable(false)]
        public string RightCustomBrush1Serializable
        {
            get { return Serialize.BrushToString(RightCustomBrush1); }
            set { RightCustomBrush1 = Serialize.StringToBrush(value); }
        }

        [Display(Name="Custom color #2", Description = "", Order = 37, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightCustomBrush2
        {
            // Right band 2 color, default royal blue.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2]; }
            set
            {
                if (object.Equals(RightCustomBrush2, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2] = value;
                OnPropertyChanged("RightCustomBrush2");
            }
        }
        [Browsable(false)]
        public string RightCustomBrush2Serializable
        {
            get { return Serialize.BrushToString(RightCustomBrush2); }
            set { RightCustomBrush2 = Serialize.StringToBrush(value); }
        }

        [Display(Name="Custom color #3", Description = "", Order = 38, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightCustomBrush3
        {
            // Right band 3 color, default red.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3]; }
            set
            {
                if (object.Equals(RightCustomBrush3, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3] = value;
                OnPropertyChanged("RightCustomBrush3");
            }
        }
        [Browsable(false)]
        public string RightCustomBrush3Serializable
        {
            get { return Serialize.BrushToString(RightCustomBrush3); }
            set { RightCustomBrush3 = Serialize.StringToBrush(value); }
        }

        #region Font
        [Display(Name="Values", Description = "", Order = 40, GroupName = "Right Footprint")]
        public bool RightShowValues
        {
            // Shows or hides numbers in right clusters, default on.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ShowValues; }
            set
            {
                if (RightShowValues == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ShowValues = value;
                OnPropertyChanged("RightShowValues");
            }
        }

        [Display(Name="Values divider", Description = "", Order = 41, GroupName = "Right Footprint")]
        [Range(1, float.MaxValue)]
        public float RightValuesDivider
        {
            // Divides right values before display, declared from 1 upward.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesDivider; }
            set
            {
                if (RightValuesDivider == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesDivider = value;
                OnPropertyChanged("RightValuesDivider");
            }
        }

        [Display(Name="Decimal places", Description = "", Order = 42, GroupName = "Right Footprint")]
        [TypeConverter(typeof(FootprintDecimalPlacesCollectionConverter))]
        public int RightValuesDecimalPlaces
        {
            // Right decimal places, chosen from the list given by
            // FootprintDecimalPlacesCollectionConverter.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesDecimalPlaces; }
            set
            {
                if (RightValuesDecimalPlaces == value)
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesDecimalPlaces = value;
                OnPropertyChanged("RightValuesDecimalPlaces");
            }
        }

        [Display(Name="Values color", Description = "", Order = 43, GroupName = "Right Footprint")]
        [XmlIgnore]
        public Brush RightValuesBrush
        {
            // Right value text color; a null value here makes CreateUnmanagedGraphics skip every
            // right-side Direct2D brush.
            get { return FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesBrush; }
            set
            {
                if (object.Equals(RightValuesBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesBrush = value;
                OnPropertyChanged("RightValuesBrush");
            }
        }
        [Browsable(false)]
        public string RightValuesBrushSerializable
        {
            get { return Serialize.BrushToString(RightValuesBrush); }
            set { RightValuesBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Values font", Description = "", Order = 44, GroupName = "Right Footprint")]
        public NinjaTrader.Gui.Tools.SimpleFont RightValuesSimpleFont
        {
            // Same SimpleFont cast as on the left side.
            get { return (NinjaTrader.Gui.Tools.SimpleFont)FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesFont; }
            set
            {
                if (object.Equals(RightValuesSimpleFont, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].ValuesFont = value;
                OnPropertyChanged("RightValuesSimpleFont");
            }
        }
        #endregion
        #endregion

        #region Filters
        [Range(1, int.MaxValue)]
        [Display(Name = "Ticks per level", Description = "Sets the level of aggregation for individual price levels, if price levels should be merged together", Order = 1, GroupName = "Filters")]
        [ModelAttribute]
        public int TicksPerLevel
        {
            // ModelAttribute marks this setting, as it does the other calculation settings below
            // such as imbalance, absorption and volume profile values.
            get { return ticksPerLevel; }
            set
            {
                // The equality check uses the raw input while storage is clamped. Setting 0 while
                // 1 is stored still stores 1 and raises a change notification.
                if (ticksPerLevel == value)
                    return;
                this.ticksPerLevel = Math.Max(value, 1);
                OnPropertyChanged("TicksPerLevel");
            }
        }

        [Range(1, int.MaxValue)]
        [Display(Name = "Trade volume", Description = "Single trade volume (size) filter", Order = 2, GroupName = "Filters")]
        public int TradeVolumeFilter
        {
            // Per-trade size filter, declared from 1 upward.
            get { return tradeVolumeFilter; }
            set {
                if (tradeVolumeFilter == value)
                    return;
                tradeVolumeFilter = value;
                OnPropertyChanged("TradeVolumeFilter");
                // Only while the script is in the historical or realtime state does a change pop
                // up a reload message; before that, the new value simply waits for startup.
                if (__State == NinjaTrader.NinjaScript.State.Historical || __State == NinjaTrader.NinjaScript.State.Realtime)
                    NinjaTrader.Gui.NTMessageBox.Show("Reload NinjaScript (press F5) to take effect", ProductName, MessageBoxImage.None);
            }
        }

        [Range(1, int.MaxValue)]
        [Display(Name = "Display value", Description = "Applied to current Footprint value", Order = 3, GroupName = "Filters")]
        public int DisplayValueFilter
        {
            // Applied to the current footprint value, declared from 1 upward, default 1.
            get { return displayValueFilter; }
            set
            {
                if (displayValueFilter == value)
                    return;
                displayValueFilter = value;
                OnPropertyChanged("DisplayValueFilter");
            }
        }
        #endregion

        #region Presentation
        [Display(Name = "Bid", Description = "Bid color", Order = 1, GroupName = "Presentation")]
        [XmlIgnore]
        public Brush BidBrush
        {
            // Reads the left side only. The setter writes both sides so that left and right bid
            // colors stay identical.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush; }
            set
            {
                if (object.Equals(BidBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].BidBrush = FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].BidBrush = value;
                OnPropertyChanged("BidBrush");
            }
        }
        [Browsable(false)]
        public string BidBrushSerializable
        {
            // String twin for the shared bid color; loading it goes through the setter above and
            // so updates both sides.
            get { return Serialize.BrushToString(BidBrush); }
            set { BidBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name = "Ask", Description = "Ask color", Order = 2, GroupName = "Presentation")]
        [XmlIgnore]
        public Brush AskBrush
        {
            // Shared ask color, read from the left side and written to both, default dark green.
            get { return FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush; }
            set
            {
                if (object.Equals(AskBrush, value))
                    return;
                FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].AskBrush = FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].AskBrush = value;
                OnPropertyChanged("AskBrush");
            }
        }
        [Browsable(false)]
        public string AskBrushSerializable
        {
            get { return Serialize.BrushToString(AskBrush); }
            set { AskBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name = "Auto-scale values", Description = "", Order = 3, GroupName = "Presentation")]
        public bool AutoscaleValues
        {
            // Auto-scaling of footprint values, default on.
            get { return autoscaleValues; }
            set
            {
                if (autoscaleValues == value)
                    return;
                autoscaleValues = value;
                OnPropertyChanged("AutoscaleValues");
            }
        }

        [Display(Name = "Bar border", Description = "", Order = 5, GroupName = "Presentation")]
        public bool ShowBarBorder
        {
            // Bar border switch, default off; the stroke below sets its look.
            get { return showBarBorder; }
            set
            {
                if (showBarBorder == value)
                    return;
                showBarBorder = value;
                OnPropertyChanged("ShowBarBorder");
            }
        }

        [Display(Name = "Bar border", Description = "", Order = 6, GroupName = "Presentation")]
        public Stroke BarBorderStroke
        {
            // Bar border stroke, default gray; bound to the render target and its brush frozen
            // like every other drawing stroke.
            get { return barBorderStroke; }
            set
            {
                if (object.Equals(barBorderStroke, value))
                    return;
                barBorderStroke = value;
                OnPropertyChanged("BarBorderStroke");
            }
        }

        [Display(Name = "Bar marker", Description = "Show bar markers instead of candles. To change marker color go to data series bars color settings", Order = 11, GroupName = "Presentation")]
        public bool ShowBarMarker
        {
            // A change goes through SetShowBarMarker so that BarUpdate repaints platform bar
            // brushes on the next primary-series update.
            get { return showBarMarker; }
            set
            {
                if (showBarMarker == value)
                    return;
                SetShowBarMarker(value);
                OnPropertyChanged("ShowBarMarker");
            }
        }

        /// <summary>
        /// Raises the repaint flag when the value actually changes. Called from the ShowBarMarker
        /// setter after its equality check, it always sets the flag to true.
        /// </summary>
        private void SetShowBarMarker(bool value)
        {
            updatePlatformBarBrushes = (showBarMarker == value) == false;
            showBarMarker = value;
        }

        [Display(Name = "Bar space, px", Description = "", Order = 12, GroupName = "Presentation")]
        [Range(0, float.MaxValue)]
        public float BarSpacePx
        {
            // Bar spacing in pixels, declared from 0 upward. Render also writes the backing field
            // from the chart, so reading it gives the chart's current spacing.
            get { return barSpacePx; }
            set
            {
                if (barSpacePx == value)
                    return;
                barSpacePx = value;
                OnPropertyChanged("BarSpacePx");
                // The chart is updated after the notification; zero is accepted by the declared
                // range.
                SetBarSpace(value);
            }
        }

        [Display(Name = "Bar width, px", Description = "", Order = 13, GroupName = "Presentation")]
        [Range(0, double.MaxValue)]
        public double BarWidthPx
        {
            // Bar width in pixels, declared from 0 upward, pushed to the chart through SetBarWidth
            // on change.
            get { return barWidthPx; }
            set
            {
                if (barWidthPx == value)
                    return;
                barWidthPx = value;
                OnPropertyChanged("BarWidthPx");
                SetBarWidth(value);
            }
        }

        [Display(Name = "Bar outer margin, px", Description = "Control inter-bar space", Order = 20, GroupName = "Presentation")]
        [Range(0, 20)]
        public int OuterMargin
        {
            // Gap between bars in pixels, declared 0 to 20, default 8.
            get { return outerMargin; }
            set
            {
                if (outerMargin == value)
                    return;
                outerMargin = value;
                OnPropertyChanged("OuterMargin");
            }
        }

        [Display(Name = "Control right margin", Description = "Override Ninja's chart right margin", Order = 21, GroupName = "Presentation")]
        public bool ControlChartRightMargin
        {
            // Off by default; when on, ControlMargin sets the chart's right bar margin during each
            // Render.
            get { return controlChartRightMargin; }
            set
            {
                if (controlChartRightMargin == value)
                    return;
                controlChartRightMargin = value;
                OnPropertyChanged("ControlChartRightMargin");
            }
        }

        [Range(0, int.MaxValue)]
        [Display(Name = "Chart right margin, px", Description = "", Order = 22, GroupName = "Presentation")]
        public int CustomChartRightMargin
        {
            // Extra right margin in pixels, declared from 0 upward, default 40; it is added to the
            // plot width in ControlMargin and is the minimum in GetCustomChartRightMargin.
            get { return customChartRightMargin; }
            set
            {
                if (customChartRightMargin == value)
                    return;
                customChartRightMargin = value;
                OnPropertyChanged("CustomChartRightMargin");
            }
        }
        #endregion

        #region Bar Statistic
        [Display(Name = "Volume", Description = "Show bar volume", Order = 1, GroupName = "Bar Statistic")]
        public bool ShowBarVolume
        {
            // Bar volume statistic, shown by default.
            get { return showBarVolume; }
            set
            {
                if (showBarVolume == value)
                    return;
                showBarVolume = value;
                OnPropertyChanged("ShowBarVolume");
            }
        }

        [Display(Name = "Delta", Description = "Show bar Bid/Ask delta", Order = 2, GroupName = "Bar Statistic")]
        public bool ShowBarDelta
        {
            // Bar delta statistic, shown by default.
            get { return showBarDelta; }
            set
            {
                if (showBarDelta == value)
                    return;
                showBarDelta = value;
                OnPropertyChanged("ShowBarDelta");
            }
        }

        [Display(Name = "Absolute Delta Average", Description = "Show bar Bid/Ask absolute delta average. Calculated as sum of all absolute Deltas for each price level of the bar", Order = 3, GroupName = "Bar Statistic")]
        public bool ShowBarAbsoluteDeltaAverage
        {
            // Absolute delta average statistic, the only bar statistic switched off by default.
            get { return showBarAbsoluteDeltaAverage; }
            set
            {
                if (showBarAbsoluteDeltaAverage == value)
                    return;
                showBarAbsoluteDeltaAverage = value;
                OnPropertyChanged("ShowBarAbsoluteDeltaAverage");
            }
        }
        //
        [Display(Name = "Min/Max Delta", Description = "Show bar minimal and maximal delta", Order = 4, GroupName = "Bar Statistic")]
        public bool ShowBarMinMaxDelta
        {
            // Minimum and maximum bar delta, shown by default.
            get { return showBarMinMaxDelta; }
            set
            {
                if (showBarMinMaxDelta == value)
                    return;
                showBarMinMaxDelta = value;
                OnPropertyChanged("ShowBarMinMaxDelta");
            }
        }

        [Display(Name = "Delta %", Description = "Show bar delta as Bid and Ask %", Order = 5, GroupName = "Bar Statistic")]
        public bool ShowBarDeltaPercent
        {
            // Delta as bid and ask percent, shown by default.
            get { return showBarDeltaPercent; }
            set
            {
                if (showBarDeltaPercent == value)
                    return;
                showBarDeltaPercent = value;
                OnPropertyChanged("ShowBarDeltaPercent");
            }
        }

        [Display(Name = "COT", Description = "", Order = 6, GroupName = "Bar Statistic")]
        public bool ShowBarCOT
        {
            // COT statistic, shown by default.
            get { return showBarCOT; }
            set
            {
                if (showBarCOT == value)
                    return;
                showBarCOT = value;
                OnPropertyChanged("ShowBarCOT");
            }
        }

        [Display(Name = "Values divider", Description = "", Order = 7, GroupName = "Bar Statistic")]
        [Range(1, float.MaxValue)]
        public float BarStatisticValuesDivider
        {
            // Divides bar statistic numbers before display, declared from 1 upward, default 1.
            get { return barStatisticValuesDivider; }
            set
            {
                if (barStatisticValuesDivider == value)
                    return;
                barStatisticValuesDivider = value;
                OnPropertyChanged("BarStatisticValuesDivider");
            }
        }

        [Display(Name = "Bid Delta", Description = "", Order = 11, GroupName = "Bar Statistic")]
        [XmlIgnore]
        public Brush BarBidDeltaBrush
        {
            // Color for bid-side bar delta, default red; converted to barBidDeltaBrushDx.
            get { return barBidDeltaBrush; }
            set
            {
                if (object.Equals(barBidDeltaBrush, value))
                    return;
                barBidDeltaBrush = value;
                OnPropertyChanged("BarBidDeltaBrush");
            }
        }
        [Browsable(false)]
        public string BarBidDeltaBrushSerializable
        {
            get { return Serialize.BrushToString(BarBidDeltaBrush); }
            set { BarBidDeltaBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name = "Ask Delta", Description = "", Order = 12, GroupName = "Bar Statistic")]
        [XmlIgnore]
        public Brush BarAskDeltaBrush
        {
            // Color for ask-side bar delta, default green; converted to barAskDeltaBrushDx.
            get { return barAskDeltaBrush; }
            set
            {
                if (object.Equals(barAskDeltaBrush, value))
                    return;
                barAskDeltaBrush = value;
                OnPropertyChanged("BarAskDeltaBrush");
            }
        }
        [Browsable(false)]
        public string BarAskDeltaBrushSerializable
        {
            get { return Serialize.BrushToString(BarAskDeltaBrush); }
            set { BarAskDeltaBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name="Font", Description = "", Order = 20, GroupName = "Bar Statistic")]
        public NinjaTrader.Gui.Tools.SimpleFont StatisticsSimpleFont
        {
            // Font of the bar statistic text, Arial 12 by default.
            get { return statisticsSimpleFont; }
            set
            {
                if (object.Equals(statisticsSimpleFont, value))
                    return;
                statisticsSimpleFont = value;
                OnPropertyChanged("StatisticsSimpleFont");
            }
        }
        #endregion
        #region Statistic grid
        [Display(Name = "Show", Description = "", Order = 1, GroupName = "Statistic grid")]
        public bool StatisticGridShow
        {
            // Master switch for the statistic grid, default on; the row flags below apply only
            // within it.
            get { return statisticGridShow; }
            set
            {
                if (statisticGridShow == value)
                    return;
                statisticGridShow = value;
                OnPropertyChanged("StatisticGridShow");
            }
        }

        [Display(Name = "Show legend", Description = "", Order = 2, GroupName = "Statistic grid")]
        public bool StatisticGridShowLegend
        {
            // Legend column showing the texts from StatisticGridLegendArr, default on.
            get { return statisticGridShowLegend; }
            set
            {
                if (statisticGridShowLegend == value)
                    return;
                statisticGridShowLegend = value;
                OnPropertyChanged("StatisticGridShowLegend");
            }
        }

        [Display(Name = "Trades", Description = "Number of trades in a bar", Order = 10, GroupName = "Statistic grid")]
        public bool StatisticGridShowTrades
        {
            // Row flags read and write StatisticGridShowArr at their STATGRID_* index; this trades
            // row is on by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_TRADES]; }
            set
            {
                if (StatisticGridShowTrades == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_TRADES] = value;
                OnPropertyChanged("StatisticGridShowTrades");
            }
        }

        [Display(Name = "Volume", Description = "Bar volume", Order = 11, GroupName = "Statistic grid")]
        public bool StatisticGridShowVolume
        {
            // Bar volume row, on by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_VOLUME]; }
            set
            {
                if (StatisticGridShowVolume == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_VOLUME] = value;
                OnPropertyChanged("StatisticGridShowVolume");
            }
        }

        [Display(Name = "Buy volume", Description = "Bar buy volume", Order = 12, GroupName = "Statistic grid")]
        public bool StatisticGridShowBuyVolume
        {
            // Buy volume row, on by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_BUYVOLUME]; }
            set
            {
                if (StatisticGridShowBuyVolume == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_BUYVOLUME] = value;
                OnPropertyChanged("StatisticGridShowBuyVolume");
            }
        }

        [Display(Name = "Sell volume", Description = "Bar sell volume", Order = 13, GroupName = "Statistic grid")]
        public bool StatisticGridShowSellVolume
        {
            // Sell volume row, on by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_SELLVOLUME]; }
            set
            {
                if (StatisticGridShowSellVolume == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_SELLVOLUME] = value;
                OnPropertyChanged("StatisticGridShowSellVolume");
            }
        }

        [Display(Name = "Delta", Description = "Bar buy/sell delta", Order = 14, GroupName = "Statistic grid")]
        public bool StatisticGridShowDelta
        {
            // Delta row, on by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTA]; }
            set
            {
                if (StatisticGridShowDelta == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTA] = value;
                OnPropertyChanged("StatisticGridShowDelta");
            }
        }

        [Display(Name = "Delta %", Description = "", Order = 15, GroupName = "Statistic grid")]
        public bool StatisticGridShowDeltaPercent
        {
            // Delta percent row, on by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTAPERCENT]; }
            set
            {
                if (StatisticGridShowDeltaPercent == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTAPERCENT] = value;
                OnPropertyChanged("StatisticGridShowDeltaPercent");
            }
        }

        [Display(Name = "Absolute Delta average", Description = "Show bar Bid/Ask absolute delta average. Calculated as sum of all absolute Deltas for each price level of the bar", Order = 16, GroupName = "Statistic grid")]
        public bool StatisticGridShowAbsoluteDeltaAverage
        {
            // Absolute delta average row, off by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE]; }
            set
            {
                if (StatisticGridShowAbsoluteDeltaAverage == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE] = value;
                OnPropertyChanged("StatisticGridShowAbsoluteDeltaAverage");
            }
        }

        [Display(Name = "Delta cumulative", Description = "", Order = 17, GroupName = "Statistic grid")]
        public bool StatisticGridShowDeltaCumulative
        {
            // Cumulative delta row, on by default; its notification is the one OnNewBar does not
            // reset.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTACUMULATIVE]; }
            set
            {
                if (StatisticGridShowDeltaCumulative == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTACUMULATIVE] = value;
                OnPropertyChanged("StatisticGridShowDeltaCumulative");
            }
        }

        [Display(Name = "Min Delta", Description = "", Order = 18, GroupName = "Statistic grid")]
        public bool StatisticGridShowMinDelta
        {
            // Min delta row, off by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_MINDELTA]; }
            set
            {
                if (StatisticGridShowMinDelta == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_MINDELTA] = value;
                OnPropertyChanged("StatisticGridShowMinDelta");
            }
        }

        [Display(Name = "Max Delta", Description = "", Order = 19, GroupName = "Statistic grid")]
        public bool StatisticGridShowMaxDelta
        {
            // Max delta row, off by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_MAXDELTA]; }
            set
            {
                if (StatisticGridShowMaxDelta == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_MAXDELTA] = value;
                OnPropertyChanged("StatisticGridShowMaxDelta");
            }
        }

        [Display(Name = "Delta change", Description = "", Order = 20, GroupName = "Statistic grid")]
        public bool StatisticGridShowDeltaChange
        {
            // Delta change row, off by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTACHANGE]; }
            set
            {
                if (StatisticGridShowDeltaChange == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTACHANGE] = value;
                OnPropertyChanged("StatisticGridShowDeltaChange");
            }
        }

        [Display(Name = "COT High", Description = "", Order = 30, GroupName = "Statistic grid")]
        public bool StatisticGridShowCOTHigh
        {
            // COT high row, off by default; in the property grid it is listed before COT low by
            // its Order value.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_COTHIGH]; }
            set
            {
                if (StatisticGridShowCOTHigh == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_COTHIGH] = value;
                OnPropertyChanged("StatisticGridShowCOTHigh");
            }
        }

        [Display(Name = "COT Low", Description = "", Order = 31, GroupName = "Statistic grid")]
        public bool StatisticGridShowCOTLow
        {
            // COT low row, off by default.
            get { return StatisticGridShowArr[FootprintBaseMVC.STATGRID_COTLOW]; }
            set
            {
                if (StatisticGridShowCOTLow == value)
                    return;
                StatisticGridShowArr[FootprintBaseMVC.STATGRID_COTLOW] = value;
                OnPropertyChanged("StatisticGridShowCOTLow");
            }
        }

        [Display(Name = "Values divider", Description = "", Order = 32, GroupName = "Statistic grid")]
        [Range(1, float.MaxValue)]
        public float StatisticGridValuesDivider
        {
            // Divides grid numbers before display, declared from 1 upward.
            get { return statisticGridValuesDivider; }
            set
            {
                if (statisticGridValuesDivider == value)
                    return;
                statisticGridValuesDivider = value;
                OnPropertyChanged("StatisticGridValuesDivider");
            }
        }

        [Display(Name = "Cell height, px", Description = "", Order = 40, GroupName = "Statistic grid")]
        public int StatisticGridCellHeight
        {
            // Height of each grid cell in pixels, default 16.
            get { return statisticGridCellHeight; }
            set
            {
                if (statisticGridCellHeight == value)
                    return;
                statisticGridCellHeight = value;
                OnPropertyChanged("StatisticGridCellHeight");
            }
        }

        [Display(Name="Cell color scale", Description = "", Order = 41, GroupName = "Statistic grid")]
        public CellScale StatisticGridCellScale
        {
            // Color scale mode for grid cells, left at the enum's default member.
            get { return statisticGridCellScale; }
            set
            {
                if (statisticGridCellScale == value)
                    return;
                statisticGridCellScale = value;
                OnPropertyChanged("StatisticGridCellScale");
            }
        }

        [Display(Name = "Cell border", Description = "", Order = 42, GroupName = "Statistic grid")]
        public bool StatisticGridShowCellBorder
        {
            // Cell border switch, off by default.
            get { return statisticGridShowCellBorder; }
            set
            {
                if (statisticGridShowCellBorder == value)
                    return;
                statisticGridShowCellBorder = value;
                OnPropertyChanged("StatisticGridShowCellBorder");
            }
        }

        [Display(Name = "Cell border", Description = "", Order = 43, GroupName = "Statistic grid")]
        public Stroke StatisticGridCellBorderStroke
        {
            // Cell border stroke, default black; bound to the render target together with the
            // other strokes.
            get { return statisticGridCellBorderStroke; }
            set
            {
                if (object.Equals(statisticGridCellBorderStroke, value))
                    return;
                statisticGridCellBorderStroke = value;
                OnPropertyChanged("StatisticGridCellBorderStroke");
            }
        }

        [Display(Name="Auto-scale values", Description = "", Order = 45, GroupName = "Statistic grid")]
        public bool StatisticGridAutoscaleValues
        {
            // Auto-scaling of grid values, default on.
            get { return statisticGridAutoscaleValues; }
            set
            {
                if (statisticGridAutoscaleValues == value)
                    return;
                statisticGridAutoscaleValues = value;
                OnPropertyChanged("StatisticGridAutoscaleValues");
            }
        }

        [Display(Name = "Auto-scale bars", Description = "", Order = 46, GroupName = "Statistic grid")]
        public bool AutoscaleBars
        {
            // Auto-scaling of bars, default on; listed in the statistic grid group of the property
            // grid.
            get { return autoscaleBars; }
            set
            {
                if (autoscaleBars == value)
                    return;
                autoscaleBars = value;
                OnPropertyChanged("AutoscaleBars");
            }
        }

        [Display(Name = "Font", Description = "", Order = 50, GroupName = "Statistic grid")]
        public NinjaTrader.Gui.Tools.SimpleFont StatisticGridSimpleFont
        {
            // Grid font, Arial 12 by default.
            get { return statisticGridSimpleFont; }
            set
            {
                if (object.Equals(statisticGridSimpleFont, value))
                    return;
                statisticGridSimpleFont = value;
                OnPropertyChanged("StatisticGridSimpleFont");
            }
        }

        [Display(Name="Align", Description = "", Order = 51, GroupName = "Statistic grid")]
        public NinjaTrader.Gui.CellTextAlignment StatisticGridAlignValues
        {
            // Horizontal alignment of grid values, default centered.
            get { return statisticGridAlignValues; }
            set
            {
                if (statisticGridAlignValues == value)
                    return;
                statisticGridAlignValues = value;
                OnPropertyChanged("StatisticGridAlignValues");
            }
        }

        [Display(Name = "Values color", Description = "", Order = 52, GroupName = "Statistic grid")]
        [XmlIgnore]
        public Brush StatisticGridValuesBrush
        {
            // Color of grid numbers, default light gray; converted to statisticGridValuesBrushDx.
            get { return statisticGridValuesBrush; }
            set
            {
                if (object.Equals(statisticGridValuesBrush, value))
                    return;
                statisticGridValuesBrush = value;
                OnPropertyChanged("StatisticGridValuesBrush");
            }
        }
        [Browsable(false)]
        public string StatisticGridValuesBrushSerializable
        {
            get { return Serialize.BrushToString(StatisticGridValuesBrush); }
            set { StatisticGridValuesBrush = Serialize.StringToBrush(value); }
        }
        #endregion
        #region Bar Volume Profile
        [Display(Name = "POCs", Description = "", Order = 1, GroupName = "Bar Volume Profile")]
        public bool ShowBarPOC
        {
            // Bar POC switch, default on.
            get { return showBarPOC; }
            set
            {
                if (showBarPOC == value)
                    return;
                showBarPOC = value;
                OnPropertyChanged("ShowBarPOC");
            }
        }

        [Display(Name = "POCs count", Description = "", Order = 2, GroupName = "Bar Volume Profile")]
        [Range(1, 10)]
        public int ShowBarPOCCount
        {
            // Number of POCs per bar, declared 1 to 10.
            get { return showBarPOCCount; }
            set
            {
                if (showBarPOCCount == value)
                    return;
                showBarPOCCount = value;
                OnPropertyChanged("ShowBarPOCCount");
            }
        }

        [Display(Name = "Primary POC border", Description = "", Order = 3, GroupName = "Bar Volume Profile")]
        public Stroke BarPOCStroke
        {
            // Stroke for the primary POC, default yellow.
            get { return barPOCStroke; }
            set
            {
                if (object.Equals(barPOCStroke, value))
                    return;
                barPOCStroke = value;
                OnPropertyChanged("BarPOCStroke");
            }
        }

        [Display(Name = "Other POCs border", Description = "", Order = 4, GroupName = "Bar Volume Profile")]
        public Stroke BarMultiplePOCStroke
        {
            // Stroke for the other POCs, default dark orange.
            get { return barMultiplePOCStroke; }
            set
            {
                if (object.Equals(barMultiplePOCStroke, value))
                    return;
                barMultiplePOCStroke = value;
                OnPropertyChanged("BarMultiplePOCStroke");
            }
        }

        [Display(Name = "VA", Description = "", Order = 10, GroupName = "Bar Volume Profile")]
        public bool ShowBarVA
        {
            // Bar value area switch, default on.
            get { return showBarVA; }
            set
            {
                if (showBarVA == value)
                    return;
                showBarVA = value;
                OnPropertyChanged("ShowBarVA");
            }
        }

        [Display(Name = "VA, %", Description = "", Order = 11, GroupName = "Bar Volume Profile")]
        [ModelAttribute]
        [Range(1, 100)]
        public float BarVAPercentage
        {
            // Value area share in percent, declared 1 to 100, default 68.
            get { return barVAPercentage; }
            set
            {
                if (barVAPercentage == value)
                    return;
                barVAPercentage = value;
                OnPropertyChanged("BarVAPercentage");
            }
        }

        [Display(Name = "VA", Description = "", Order = 12, GroupName = "Bar Volume Profile")]
        [XmlIgnore]
        public Brush BarVABrush
        {
            // Value-area fill color; its Direct2D brush is built with BarVABrushOpacity.
            get { return barVABrush; }
            set
            {
                if (object.Equals(barVABrush, value))
                    return;
                barVABrush = value;
                OnPropertyChanged("BarVABrush");
            }
        }
        [Browsable(false)]
        public string BarVABrushSerializable
        {
            get { return Serialize.BrushToString(BarVABrush); }
            set { BarVABrush = Serialize.StringToBrush(value); }
        }

        [Range(1, 100)]
        [Display(Name = "VA opacity, %", Description = "", Order = 13, GroupName = "Bar Volume Profile")]
        public int BarVABrushOpacity
        {
            // Value-area opacity percent, declared 1 to 100, default 20; it changes the fill only
            // after the next CreateUnmanagedGraphics.
            get { return barVABrushOpacity; }
            set
            {
                if (barVABrushOpacity == value)
                    return;
                barVABrushOpacity = value;
                OnPropertyChanged("BarVABrushOpacity");
            }
        }
        #endregion
        #region Session/Daily Volume Profile
        [Display(Name = "Profile mode", Description = "", Order = 1, GroupName = "Session/Daily Volume Profile")]
        [ModelAttribute]
        public SessionDailyProfileMode SessionDailyProfileMode
        {
            // Session or daily profile mode, left at the enum's default member.
            get { return sessionDailyProfileMode; }
            set
            {
                if (sessionDailyProfileMode == value)
                    return;
                sessionDailyProfileMode = value;
                OnPropertyChanged("SessionDailyProfileMode");
            }
        }

        [Display(Name = "POC", Description = "", Order = 2, GroupName = "Session/Daily Volume Profile")]
        [ModelAttribute]
        public bool ShowSessionPOC
        {
            // Session POC switch, off by default.
            get { return showSessionPOC; }
            set
            {
                if (showSessionPOC == value)
                    return;
                showSessionPOC = value;
                OnPropertyChanged("ShowSessionPOC");
            }
        }

        [Display(Name = "POC", Description = "", Order = 3, GroupName = "Session/Daily Volume Profile")]
        public Stroke SessionPOCStroke
        {
            // Session POC stroke, orange and two pixels wide by default.
            get { return sessionPOCStroke; }
            set
            {
                if (object.Equals(sessionPOCStroke, value))
                    return;
                sessionPOCStroke = value;
                OnPropertyChanged("SessionPOCStroke");
            }
        }

        [Display(Name = "VA", Description = "", Order = 10, GroupName = "Session/Daily Volume Profile")]
        [ModelAttribute]
        public bool ShowSessionVA
        {
            // Session value area switch, off by default.
            get { return showSessionVA; }
            set
            {
                if (showSessionVA == value)
                    return;
                showSessionVA = value;
                OnPropertyChanged("ShowSessionVA");
            }
        }

        [Display(Name = "VA, %", Description = "", Order = 11, GroupName = "Session/Daily Volume Profile")]
        [ModelAttribute]
        [Range(1, 100)]
        public float SessionVAPercentage
        {
            // Session value area percent, declared 1 to 100, default 68.
            get { return sessionVAPercentage; }
            set
            {
                if (sessionVAPercentage == value)
                    return;
                sessionVAPercentage = value;
                OnPropertyChanged("SessionVAPercentage");
            }
        }

        [Display(Name = "VA", Description = "", Order = 12, GroupName = "Session/Daily Volume Profile")]
        public Stroke SessionVAStroke
        {
            // Session value area stroke, royal blue and two pixels wide by default.
            get { return sessionVAStroke; }
            set
            {
                if (object.Equals(sessionVAStroke, value))
                    return;
                sessionVAStroke = value;
                OnPropertyChanged("SessionVAStroke");
            }
        }
        #endregion
        #region Imbalance
        [Display(Name = "Show", Description = "", Order = 1, GroupName = "Imbalance")]
        [ModelAttribute]
        public bool ShowImbalance
        {
            // Imbalance display switch, default on.
            get { return showImbalance; }
            set
            {
                if (showImbalance == value)
                    return;
                showImbalance = value;
                OnPropertyChanged("ShowImbalance");
            }
        }

        [Display(Name = "Only Imbalance", Description = "", Order = 2, GroupName = "Imbalance")]
        [ModelAttribute]
        public bool ShowOnlyImbalance
        {
            // Limits the display to imbalances, default off.
            get { return showOnlyImbalance; }
            set
            {
                if (showOnlyImbalance == value)
                    return;
                showOnlyImbalance = value;
                OnPropertyChanged("ShowOnlyImbalance");
            }
        }

        [Range(1, 100000)]
        [Display(Name = "Imbalance, %", Description = "", Order = 3, GroupName = "Imbalance")]
        [ModelAttribute]
        public int ImbalancePercentage
        {
            // Imbalance threshold percent, declared 1 to 100000, default 70.
            get { return imbalancePercentage; }
            set
            {
                if (imbalancePercentage == value)
                    return;
                imbalancePercentage = value;
                OnPropertyChanged("ImbalancePercentage");
            }
        }

        [Range(1, int.MaxValue)]
        [Display(Name = "Filter", Description = "", Order = 4, GroupName = "Imbalance")]
        [ModelAttribute]
        public int ImbalanceFilter
        {
            // Imbalance filter, declared from 1 upward, default 10.
            get { return imbalanceFilter; }
            set
            {
                if (imbalanceFilter == value)
                    return;
                imbalanceFilter = value;
                OnPropertyChanged("ImbalanceFilter");
            }
        }

        [Display(Name = "Marker", Description = "", Order = 5, GroupName = "Imbalance")]
        public FootprintImbalanceMarker ImbalanceMarker
        {
            // Marker style for imbalances, default NoValues.
            get { return imbalanceMarker; }
            set
            {
                if (imbalanceMarker == value)
                    return;
                imbalanceMarker = value;
                OnPropertyChanged("ImbalanceMarker");
            }
        }

        [Display(Name = "Bid", Description = "", Order = 6, GroupName = "Imbalance")]
        [XmlIgnore]
        public Brush BidImbalanceBrush
        {
            // Bid imbalance color, default dark orange. Initialize hands it to the model, and
            // CreateUnmanagedGraphics converts it to bidImbalanceBrushDx.
            get { return bidImbalanceBrush; }
            set
            {
                if (object.Equals(bidImbalanceBrush, value))
                    return;
                bidImbalanceBrush = value;
                OnPropertyChanged("BidImbalanceBrush");
            }
        }
        [Browsable(false)]
        public string BidImbalanceBrushSerializable
        {
            get { return Serialize.BrushToString(BidImbalanceBrush); }
            set { BidImbalanceBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name = "Ask", Description = "", Order = 7, GroupName = "Imbalance")]
        [XmlIgnore]
        public Brush AskImbalanceBrush
        {
            // Ask imbalance color, default lime, handled the same way as the bid color.
            get { return askImbalanceBrush; }
            set
            {
                if (object.Equals(askImbalanceBrush, value))
                    return;
                askImbalanceBrush = value;
                OnPropertyChanged("AskImbalanceBrush");
            }
        }
        [Browsable(false)]
        public string AskImbalanceBrushSerializable
        {
            get { return Serialize.BrushToString(AskImbalanceBrush); }
            set { AskImbalanceBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name = "Highlight values", Description = "", Order = 8, GroupName = "Imbalance")]
        public bool ImbalanceHighlightValues
        {
            // Highlights the values of imbalanced levels, default on.
            get { return imbalanceHighlightValues; }
            set
            {
                if (imbalanceHighlightValues == value)
                    return;
                imbalanceHighlightValues = value;
                OnPropertyChanged("ImbalanceHighlightValues");
            }
        }

        [Display(Name = "Font", Description = "", Order = 9, GroupName = "Imbalance")]
        public NinjaTrader.Gui.Tools.SimpleFont ImbalanceSimpleFont
        {
            // Font for imbalance values, Arial 13 bold by default.
            get { return imbalanceSimpleFont; }
            set
            {
                if (object.Equals(imbalanceSimpleFont, value))
                    return;
                imbalanceSimpleFont = value;
                OnPropertyChanged("ImbalanceSimpleFont");
            }
        }
        #region Imbalance S/R zones
        [Display(Name = "Auto S/R zones", Description = "", Order = 20, GroupName = "Imbalance")]
        [ModelAttribute]
        public bool ShowImbalanceSRZones
        {
            // Automatic imbalance support and resistance zones, default off.
            get { return showImbalanceSRZones; }
            set
            {
                if (showImbalanceSRZones == value)
                    return;
                showImbalanceSRZones = value;
                OnPropertyChanged("ShowImbalanceSRZones");
            }
        }

        [Display(Name = "Consecutive levels", Description = "Minimal  number of consecutive levels in a zone", Order = 21, GroupName = "Imbalance")]
        [ModelAttribute]
        [Range(1, int.MaxValue)]
        public int ImbalanceSRZonesConsecutiveLevels
        {
            // Minimum number of consecutive levels in a zone, declared from 1 upward, default 2.
            get { return imbalanceSRZonesConsecutiveLevels; }
            set
            {
                if (imbalanceSRZonesConsecutiveLevels == value)
                    return;
                imbalanceSRZonesConsecutiveLevels = value;
                OnPropertyChanged("ImbalanceSRZonesConsecutiveLevels");
            }
        }

        [Display(Name = "Volume filter", Description = "Filter for total volume of S/R zone", Order = 22, GroupName = "Imbalance")]
        [ModelAttribute]
        [Range(1, long.MaxValue)]
        public long ImbalanceSRZonesVolumeFilter
        {
            // Minimum total volume of a zone, declared from 1 to long.MaxValue.
            get { return imbalanceSRZonesVolumeFilter; }
            set
            {
                if (imbalanceSRZonesVolumeFilter == value)
                    return;
                imbalanceSRZonesVolumeFilter = value;
                OnPropertyChanged("ImbalanceSRZonesVolumeFilter");
            }
        }

        [Display(Name = "Break on session", Description = "Break zones on new session", Order = 23, GroupName = "Imbalance")]
        [ModelAttribute]
        public bool ImbalanceSRZonesBreakOnSession
        {
            // Ends zones at a new session, default on.
            get { return imbalanceSRZonesBreakOnSession; }
            set
            {
                if (imbalanceSRZonesBreakOnSession == value)
                    return;
                imbalanceSRZonesBreakOnSession = value;
                OnPropertyChanged("ImbalanceSRZonesBreakOnSession");
            }
        }

        [Display(Name = "Opacity, %", Description = "Opacity for zone color. Bid and Ask colors are used", Order = 24, GroupName = "Imbalance")]
        [Range(1, 100)]
        public int ImbalanceSRZoneOpacity
        {
            // Zone fill opacity percent, declared 1 to 100, default 25.
            get { return imbalanceSRZoneOpacity; }
            set
            {
                if (imbalanceSRZoneOpacity == value)
                    return;
                imbalanceSRZoneOpacity = value;
                OnPropertyChanged("ImbalanceSRZoneOpacity");
            }
        }

        [Display(Name = "Alert", Description = "", Order = 30, GroupName = "Imbalance")]
        public bool ImbalanceSRZoneAlert
        {
            // Zone alert switch, default off.
            get { return imbalanceSRZoneAlert; }
            set
            {
                if (imbalanceSRZoneAlert == value)
                    return;
                imbalanceSRZoneAlert = value;
                OnPropertyChanged("ImbalanceSRZoneAlert");
            }
        }

        [Display(Name = "Support zone sound", Description = "", Order = 31, GroupName = "Imbalance")]
        public string ImbalanceSupportZoneSound
        {
            // Sound file name for imbalance support zones; string setters compare ordinally, so a
            // change in letter case counts as a change.
            get { return imbalanceSupportZoneSound; }
            set
            {
                if (string.Equals(imbalanceSupportZoneSound, value, StringComparison.Ordinal))
                    return;
                imbalanceSupportZoneSound = value;
                OnPropertyChanged("ImbalanceSupportZoneSound");
            }
        }

        [Display(Name = "Resistance zone sound", Description = "", Order = 32, GroupName = "Imbalance")]
        public string ImbalanceResistanceZoneSound
        {
            // Sound file name for imbalance resistance zones.
            get { return imbalanceResistanceZoneSound; }
            set
            {
                if (string.Equals(imbalanceResistanceZoneSound, value, StringComparison.Ordinal))
                    return;
                imbalanceResistanceZoneSound = value;
                OnPropertyChanged("ImbalanceResistanceZoneSound");
            }
        }
        #endregion
        #endregion
        #region Absorption
        [Display(Name = "Show", Description = "", Order = 9, GroupName = "Absorption")]
        [ModelAttribute]
        public bool ShowAbsorption
        {
            // Absorption display switch, off by default, unlike imbalance.
            get { return showAbsorption; }
            set
            {
                if (showAbsorption == value)
                    return;
                showAbsorption = value;
                OnPropertyChanged("ShowAbsorption");
            }
        }

        [Display(Name = "Only Absorption", Description = "", Order = 10, GroupName = "Absorption")]
        [ModelAttribute]
        public bool ShowOnlyAbsorption
        {
            // Limits the display to absorption, default off.
            get { return showOnlyAbsorption; }
            set
            {
                if (showOnlyAbsorption == value)
                    return;
                showOnlyAbsorption = value;
                OnPropertyChanged("ShowOnlyAbsorption");
            }
        }

        [Range(1, 100000)]
        [Display(Name = "Absorption, %", Description = "", Order = 11, GroupName = "Absorption")]
        [ModelAttribute]
        public int AbsorptionPercentage
        {
            // Absorption threshold percent, declared 1 to 100000, default 70.
            get { return absorptionPercentage; }
            set
            {
                if (absorptionPercentage == value)
                    return;
                absorptionPercentage = value;
                OnPropertyChanged("AbsorptionPercentage");
            }
        }

        [Display(Name = "Depth", Description = "", Order = 12, GroupName = "Absorption")]
        [ModelAttribute]
        [Range(1, int.MaxValue)]
        public int AbsorptionDepth
        {
            // Absorption depth in levels, declared from 1 upward, default 1.
            get { return absorptionDepth; }
            set
            {
                if (absorptionDepth == value)
                    return;
                absorptionDepth = value;
                OnPropertyChanged("AbsorptionDepth");
            }
        }

        [Display(Name = "Filter", Description = "", Order = 13, GroupName = "Absorption")]
        [ModelAttribute]
        [Range(1, int.MaxValue)]
        public int AbsorptionFilter
        {
            // Absorption filter, declared from 1 upward, default 10.
            get { return absorptionFilter; }
            set
            {
                if (absorptionFilter == value)
                    return;
                absorptionFilter = value;
                OnPropertyChanged("AbsorptionFilter");
            }
        }

        [Display(Name = "Bid", Description = "", Order = 14, GroupName = "Absorption")]
        public Stroke BidAbsorptionStroke
        {
            // Bid absorption stroke, default red.
            get { return bidAbsorptionStroke; }
            set
            {
                if (object.Equals(bidAbsorptionStroke, value))
                    return;
                bidAbsorptionStroke = value;
                OnPropertyChanged("BidAbsorptionStroke");
            }
        }

        [Display(Name = "Ask", Description = "", Order = 15, GroupName = "Absorption")]
        public Stroke AskAbsorptionStroke
        {
            // Ask absorption stroke, default lime.
            get { return askAbsorptionStroke; }
            set
            {
                if (object.Equals(askAbsorptionStroke, value))
                    return;
                askAbsorptionStroke = value;
                OnPropertyChanged("AskAbsorptionStroke");
            }
        }

        #region Absorption S/R zone
        [Display(Name = "Auto S/R zones", Description = "", Order = 20, GroupName = "Absorption")]
        [ModelAttribute]
        public bool ShowAbsorptionSRZones
        {
            // Automatic absorption zones, default off.
            get { return showAbsorptionSRZones; }
            set
            {
                if (showAbsorptionSRZones == value)
                    return;
                showAbsorptionSRZones = value;
                OnPropertyChanged("ShowAbsorptionSRZones");
            }
        }

        [Display(Name = "Consecutive levels", Description = "", Order = 21, GroupName = "Absorption")]
        [ModelAttribute]
        [Range(1, int.MaxValue)]
        public int AbsorptionSRZonesConsecutiveLevels
        {
            // Minimum consecutive levels of an absorption zone, default 2.
            get { return absorptionSRZonesConsecutiveLevels; }
            set
            {
                if (absorptionSRZonesConsecutiveLevels == value)
                    return;
                absorptionSRZonesConsecutiveLevels = value;
                OnPropertyChanged("AbsorptionSRZonesConsecutiveLevels");
            }
        }

        [Display(Name = "Volume filter", Description = "Filter for total volume of S/R zone", Order = 22, GroupName = "Absorption")]
        [ModelAttribute]
        [Range(1, long.MaxValue)]
        public long AbsorptionSRZonesVolumeFilter
        {
            // Minimum total volume of an absorption zone, default 1.
            get { return absorptionSRZonesVolumeFilter; }
            set
            {
                if (absorptionSRZonesVolumeFilter == value)
                    return;
                absorptionSRZonesVolumeFilter = value;
                OnPropertyChanged("AbsorptionSRZonesVolumeFilter");
            }
        }

        [Display(Name = "S/R zone ending", Description = "", Order = 22, GroupName = "Imbalance")]
        [ModelAttribute]
        public SRZoneEnding ImbalanceSRZoneEnding
        {
            // Imbalance zone ending mode; it sits in this region but its GroupName places it in
            // the Imbalance group of the property grid.
            get { return imbalanceSRZoneEnding; }
            set
            {
                if (imbalanceSRZoneEnding == value)
                    return;
                imbalanceSRZoneEnding = value;
                OnPropertyChanged("ImbalanceSRZoneEnding");
            }
        }

        [Display(Name = "S/R zone ending", Description = "", Order = 22, GroupName = "Absorption")]
        [ModelAttribute]
        public SRZoneEnding AbsoprtionSRZoneEnding
        {
            // Absorption zone ending mode, saved under the property name AbsoprtionSRZoneEnding.
            get { return absoprtionSRZoneEnding; }
            set
            {
                if (absoprtionSRZoneEnding == value)
                    return;
                absoprtionSRZoneEnding = value;
                OnPropertyChanged("AbsoprtionSRZoneEnding");
            }
        }

        [Display(Name = "Break on session", Description = "", Order = 23, GroupName = "Absorption")]
        [ModelAttribute]
        public bool AbsorptionSRZonesBreakOnSession
        {
            // Ends absorption zones at a new session, default on.
            get { return absorptionSRZonesBreakOnSession; }
            set
            {
                if (absorptionSRZonesBreakOnSession == value)
                    return;
                absorptionSRZonesBreakOnSession = value;
                OnPropertyChanged("AbsorptionSRZonesBreakOnSession");
            }
        }

        [Display(Name = "Opacity, %", Description = "", Order = 24, GroupName = "Absorption")]
        [Range(1, 100)]
        public int AbsorptionSRZoneOpacity
        {
            // Absorption zone opacity percent, declared 1 to 100, default 25.
            get { return absorptionSRZoneOpacity; }
            set
            {
                if (absorptionSRZoneOpacity == value)
                    return;
                absorptionSRZoneOpacity = value;
                OnPropertyChanged("AbsorptionSRZoneOpacity");
            }
        }

        [Display(Name = "Alert", Description = "", Order = 30, GroupName = "Absorption")]
        public bool AbsorptionSRZoneAlert
        {
            // Absorption zone alert switch, default off.
            get { return absorptionSRZoneAlert; }
            set
            {
                if (absorptionSRZoneAlert == value)
                    return;
                absorptionSRZoneAlert = value;
                OnPropertyChanged("AbsorptionSRZoneAlert");
            }
        }

        [Display(Name = "Support zone sound", Description = "", Order = 31, GroupName = "Absorption")]
        public string AbsoprtionSupportZoneSound
        {
            // Sound file name for absorption support zones.
            get { return absoprtionSupportZoneSound; }
            set
            {
                if (string.Equals(absoprtionSupportZoneSound, value, StringComparison.Ordinal))
                    return;
                absoprtionSupportZoneSound = value;
                OnPropertyChanged("AbsoprtionSupportZoneSound");
            }
        }

        [Display(Name = "Resistance zone sound", Description = "", Order = 32, GroupName = "Absorption")]
        public string AbsoprtionResistanceZoneSound
        {
            // Sound file name for absorption resistance zones.
            get { return absoprtionResistanceZoneSound; }
            set
            {
                if (string.Equals(absoprtionResistanceZoneSound, value, StringComparison.Ordinal))
                    return;
                absoprtionResistanceZoneSound = value;
                OnPropertyChanged("AbsoprtionResistanceZoneSound");
            }
        }
        #endregion
        #endregion
        #region Unfinished Auction
        [Display(Name = "Show", Description = "", Order = 20, GroupName = "Unfinished Auction")]
        [ModelAttribute]
        public bool ShowUnfinishedAuction
        {
            // Unfinished auction display switch, default off.
            get { return showUnfinishedAuction; }
            set
            {
                if (showUnfinishedAuction == value)
                    return;
                showUnfinishedAuction = value;
                OnPropertyChanged("ShowUnfinishedAuction");
            }
        }

        [Display(Name = "Color", Description = "", Order = 21, GroupName = "Unfinished Auction")]
        [XmlIgnore]
        public Brush UnfinishedAuctionBackBrush
        {
            // Unfinished auction fill color, default indigo; built into
            // UnfinishedAuctionBackBrushDx with the opacity below.
            get { return unfinishedAuctionBackBrush; }
            set
            {
                if (object.Equals(unfinishedAuctionBackBrush, value))
                    return;
                unfinishedAuctionBackBrush = value;
                OnPropertyChanged("UnfinishedAuctionBackBrush");
            }
        }
        [Browsable(false)]
        public string UnfinishedAuctionBackBrushSerializable
        {
            get { return Serialize.BrushToString(UnfinishedAuctionBackBrush); }
            set { UnfinishedAuctionBackBrush = Serialize.StringToBrush(value); }
        }

        [Display(Name = "Opacity, %", Description = "", Order = 22, GroupName = "Unfinished Auction")]
        public int UnfinishedAuctionBackBrushOpacity
        {
            // Fill opacity percent, default 30, passed as the value into Helper.BrushDxByValue
            // with a 0 to 100 range.
            get { return unfinishedAuctionBackBrushOpacity; }
            set
            {
                if (unfinishedAuctionBackBrushOpacity == value)
                    return;
                unfinishedAuctionBackBrushOpacity = value;
                OnPropertyChanged("UnfinishedAuctionBackBrushOpacity");
            }
        }

        /// <summary>
        /// Unfinished auction border stroke, default indigo.
        /// </summary>
        [Display(Name = "Border", Description = "", Order = 23, GroupName = "Unfinished Auction")]
        public Stroke UnfinishedAuctionStroke
        {
            get { return unfinishedAuctionStroke; }
            set
            {
                if (object.Equals(unfinishedAuctionStroke, value))
                    return;
                unfinishedAuctionStroke = value;
                OnPropertyChanged("UnfinishedAuctionStroke");
            }
        }
        #endregion
        #region Notifications
        [Display(Name = "Trades number: alert", Description = "", Order = 1, GroupName = "Notifications")]
        public bool BarTradesNumberAlert
        {
            // Alert properties read and write fields of one Notifications entry, chosen by its
            // STATGRID_* index. IsActive turns the trades-number alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_TRADES].IsActive; }
            set
            {
                if (BarTradesNumberAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_TRADES].IsActive = value;
                OnPropertyChanged("BarTradesNumberAlert");
            }
        }

        [Display(Name = "Trades number: threshold", Description = "", Order = 2, GroupName = "Notifications")]
        public double BarTradesNumberAlertThreshold
        {
            // Threshold stored on the trades notification; this row exposes no absolute switch, so
            // it keeps the IsAbsolute value of true set in the constructor.
            get { return Notifications[FootprintBaseMVC.STATGRID_TRADES].Threshold; }
            set
            {
                if (BarTradesNumberAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_TRADES].Threshold = value;
                OnPropertyChanged("BarTradesNumberAlertThreshold");
            }
        }

        [Display(Name = "Trades number: sound", Description = "", Order = 3, GroupName = "Notifications")]
        public string BarTradesNumberAlertSound
        {
            // Sound file name; Notify appends it to the platform's sounds folder. Default
            // beep.wav.
            get { return Notifications[FootprintBaseMVC.STATGRID_TRADES].Sound; }
            set
            {
                if (string.Equals(BarTradesNumberAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_TRADES].Sound = value;
                OnPropertyChanged("BarTradesNumberAlertSound");
            }
        }

        [Display(Name = "Volume: alert", Description = "", Order = 10, GroupName = "Notifications")]
        public bool BarVolumeAlert
        {
            // Turns the bar volume alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_VOLUME].IsActive; }
            set
            {
                if (BarVolumeAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_VOLUME].IsActive = value;
                OnPropertyChanged("BarVolumeAlert");
            }
        }

        [Display(Name = "Volume: threshold", Description = "", Order = 11, GroupName = "Notifications")]
        public double BarVolumeAlertThreshold
        {
            // Threshold of the bar volume alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_VOLUME].Threshold; }
            set
            {
                if (BarVolumeAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_VOLUME].Threshold = value;
                OnPropertyChanged("BarVolumeAlertThreshold");
            }
        }

        [Display(Name = "Volume: sound", Description = "", Order = 12, GroupName = "Notifications")]
        public string BarVolumeAlertSound
        {
            // Sound file of the bar volume alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_VOLUME].Sound; }
            set
            {
                if (string.Equals(BarVolumeAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_VOLUME].Sound = value;
                OnPropertyChanged("BarVolumeAlertSound");
            }
        }

        [Display(Name = "Buy volume: alert", Description = "", Order = 20, GroupName = "Notifications")]
        public bool BarBuyVolumeAlert
        {
            // Turns the buy volume alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_BUYVOLUME].IsActive; }
            set
            {
                if (BarBuyVolumeAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_BUYVOLUME].IsActive = value;
                OnPropertyChanged("BarBuyVolumeAlert");
            }
        }

        [Display(Name = "Buy volume: threshold", Description = "", Order = 21, GroupName = "Notifications")]
        public double BarBuyVolumeAlertThreshold
        {
            // Threshold of the buy volume alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_BUYVOLUME].Threshold; }
            set
            {
                if (BarBuyVolumeAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_BUYVOLUME].Threshold = value;
                OnPropertyChanged("BarBuyVolumeAlertThreshold");
            }
        }

        [Display(Name = "Buy volume: sound", Description = "", Order = 22, GroupName = "Notifications")]
        public string BarBuyVolumeAlertSound
        {
            // Sound file of the buy volume alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_BUYVOLUME].Sound; }
            set
            {
                if (string.Equals(BarBuyVolumeAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_BUYVOLUME].Sound = value;
                OnPropertyChanged("BarBuyVolumeAlertSound");
            }
        }

        [Display(Name = "Sell volume: alert", Description = "", Order = 30, GroupName = "Notifications")]
        public bool BarSellVolumeAlert
        {
            // Turns the sell volume alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_SELLVOLUME].IsActive; }
            set
            {
                if (BarSellVolumeAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_SELLVOLUME].IsActive = value;
                OnPropertyChanged("BarSellVolumeAlert");
            }
        }

        [Display(Name = "Sell volume: threshold", Description = "", Order = 31, GroupName = "Notifications")]
        public double BarSellVolumeAlertThreshold
        {
            // Threshold of the sell volume alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_SELLVOLUME].Threshold; }
            set
            {
                if (BarSellVolumeAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_SELLVOLUME].Threshold = value;
                OnPropertyChanged("BarSellVolumeAlertThreshold");
            }
        }

        [Display(Name = "Sell volume: sound", Description = "", Order = 32, GroupName = "Notifications")]
        public string BarSellVolumeAlertSound
        {
            // Sound file of the sell volume alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_SELLVOLUME].Sound; }
            set
            {
                if (string.Equals(BarSellVolumeAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_SELLVOLUME].Sound = value;
                OnPropertyChanged("BarSellVolumeAlertSound");
            }
        }

        [Display(Name = "Delta: alert", Description = "", Order = 40, GroupName = "Notifications")]
        public bool BarDeltaAlert
        {
            // Turns the delta alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTA].IsActive; }
            set
            {
                if (BarDeltaAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTA].IsActive = value;
                OnPropertyChanged("BarDeltaAlert");
            }
        }

        [Display(Name = "Delta: threshold", Description = "", Order = 41, GroupName = "Notifications")]
        public double BarDeltaAlertThreshold
        {
            // Threshold of the delta alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTA].Threshold; }
            set
            {
                if (BarDeltaAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTA].Threshold = value;
                OnPropertyChanged("BarDeltaAlertThreshold");
            }
        }

        [Display(Name = "Delta: absolute", Description = "", Order = 42, GroupName = "Notifications")]
        public bool BarDeltaAlertAbsolute
        {
            // Exposes IsAbsolute for delta, true by default.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTA].IsAbsolute; }
            set
            {
                if (BarDeltaAlertAbsolute == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTA].IsAbsolute = value;
                OnPropertyChanged("BarDeltaAlertAbsolute");
            }
        }

        [Display(Name = "Delta: sound", Description = "", Order = 43, GroupName = "Notifications")]
        public string BarDeltaAlertSound
        {
            // Sound file of the delta alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTA].Sound; }
            set
            {
                if (string.Equals(BarDeltaAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTA].Sound = value;
                OnPropertyChanged("BarDeltaAlertSound");
            }
        }

        [Display(Name = "Delta %: alert", Description = "", Order = 50, GroupName = "Notifications")]
        public bool BarDeltaPercAlert
        {
            // Turns the delta percent alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].IsActive; }
            set
            {
                if (BarDeltaPercAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].IsActive = value;
                OnPropertyChanged("BarDeltaPercAlert");
            }
        }

        [Display(Name = "Delta %: threshold", Description = "", Order = 51, GroupName = "Notifications")]
        public double BarDeltaPercAlertThreshold
        {
            // Threshold of the delta percent alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].Threshold; }
            set
            {
                if (BarDeltaPercAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].Threshold = value;
                OnPropertyChanged("BarDeltaPercAlertThreshold");
            }
        }

        [Display(Name = "Delta %: absolute", Description = "", Order = 52, GroupName = "Notifications")]
        public bool BarDeltaPercAlertAbsolute
        {
            // IsAbsolute for delta percent, true by default.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].IsAbsolute; }
            set
            {
                if (BarDeltaPercAlertAbsolute == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].IsAbsolute = value;
                OnPropertyChanged("BarDeltaPercAlertAbsolute");
            }
        }

        [Display(Name = "Delta %: sound", Description = "", Order = 53, GroupName = "Notifications")]
        public string BarDeltaPercAlertSound
        {
            // Sound file of the delta percent alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].Sound; }
            set
            {
                if (string.Equals(BarDeltaPercAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].Sound = value;
                OnPropertyChanged("BarDeltaPercAlertSound");
            }
        }

        [Display(Name = "Abs Delta avr: alert", Description = "", Order = 60, GroupName = "Notifications")]
        public bool BarAbsDeltaAvrAlert
        {
            // Turns the absolute delta average alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE].IsActive; }
            set
            {
                if (BarAbsDeltaAvrAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE].IsActive = value;
                OnPropertyChanged("BarAbsDeltaAvrAlert");
            }
        }

        [Display(Name = "Abs Delta avr: threshold", Description = "", Order = 61, GroupName = "Notifications")]
        public double BarAbsDeltaAvrAlertThreshold
        {
            // Threshold of the absolute delta average alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE].Threshold; }
            set
            {
                if (BarAbsDeltaAvrAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE].Threshold = value;
                OnPropertyChanged("BarAbsDeltaAvrAlertThreshold");
            }
        }

        [Display(Name = "Abs Delta avr: sound", Description = "", Order = 62, GroupName = "Notifications")]
        public string BarAbsDeltaAvrAlertSound
        {
            // Sound file of the absolute delta average alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE].Sound; }
            set
            {
                if (string.Equals(BarAbsDeltaAvrAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE].Sound = value;
                OnPropertyChanged("BarAbsDeltaAvrAlertSound");
            }
        }

        [Display(Name = "Cumulative Delta: alert", Description = "", Order = 70, GroupName = "Notifications")]
        public bool CumulativeDeltaAlert
        {
            // Turns the cumulative delta alert on or off; OnNewBar skips its reset, so its state
            // lasts across bars.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].IsActive; }
            set
            {
                if (CumulativeDeltaAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].IsActive = value;
                OnPropertyChanged("CumulativeDeltaAlert");
            }
        }

        [Display(Name = "Cumulative Delta: threshold", Description = "", Order = 71, GroupName = "Notifications")]
        public double CumulativeDeltaAlertThreshold
        {
            // Threshold of the cumulative delta alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].Threshold; }
            set
            {
                if (CumulativeDeltaAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].Threshold = value;
                OnPropertyChanged("CumulativeDeltaAlertThreshold");
            }
        }

        [Display(Name = "Cumulative Delta: absolute", Description = "", Order = 72, GroupName = "Notifications")]
        public bool CumulativeDeltaAlertAbsolute
        {
            // IsAbsolute for cumulative delta, true by default.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].IsAbsolute; }
            set
            {
                if (CumulativeDeltaAlertAbsolute == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].IsAbsolute = value;
                OnPropertyChanged("CumulativeDeltaAlertAbsolute");
            }
        }

        [Display(Name = "Cumulative Delta: sound", Description = "", Order = 73, GroupName = "Notifications")]
        public string CumulativeDeltaAlertSound
        {
            // Sound file of the cumulative delta alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].Sound; }
            set
            {
                if (string.Equals(CumulativeDeltaAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].Sound = value;
                OnPropertyChanged("CumulativeDeltaAlertSound");
            }
        }

        [Display(Name = "Delta chng: alert", Description = "", Order = 80, GroupName = "Notifications")]
        public bool BarDeltaChangeAlert
        {
            // Turns the delta change alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].IsActive; }
            set
            {
                if (BarDeltaChangeAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].IsActive = value;
                OnPropertyChanged("BarDeltaChangeAlert");
            }
        }

        [Display(Name = "Delta chng: threshold", Description = "", Order = 81, GroupName = "Notifications")]
        public double BarDeltaChangeAlertThreshold
        {
            // Threshold of the delta change alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].Threshold; }
            set
            {
                if (BarDeltaChangeAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].Threshold = value;
                OnPropertyChanged("BarDeltaChangeAlertThreshold");
            }
        }

        [Display(Name = "Delta chng: absolute", Description = "", Order = 82, GroupName = "Notifications")]
        public bool BarDeltaChangeAlertAbsolute
        {
            // IsAbsolute for delta change, true by default.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].IsAbsolute; }
            set
            {
                if (BarDeltaChangeAlertAbsolute == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].IsAbsolute = value;
                OnPropertyChanged("BarDeltaChangeAlertAbsolute");
            }
        }

        [Display(Name = "Delta chng: sound", Description = "", Order = 83, GroupName = "Notifications")]
        public string BarDeltaChangeAlertSound
        {
            // Sound file of the delta change alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].Sound; }
            set
            {
                if (string.Equals(BarDeltaChangeAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].Sound = value;
                OnPropertyChanged("BarDeltaChangeAlertSound");
            }
        }

        [Display(Name = "COT High: alert", Description = "", Order = 90, GroupName = "Notifications")]
        public bool BarCOTHighAlert
        {
            // Turns the COT high alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTHIGH].IsActive; }
            set
            {
                if (BarCOTHighAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTHIGH].IsActive = value;
                OnPropertyChanged("BarCOTHighAlert");
            }
        }

        [Display(Name = "COT High: threshold", Description = "", Order = 91, GroupName = "Notifications")]
        public double BarCOTHighAlertThreshold
        {
            // Threshold of the COT high alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTHIGH].Threshold; }
            set
            {
                if (BarCOTHighAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTHIGH].Threshold = value;
                OnPropertyChanged("BarCOTHighAlertThreshold");
            }
        }

        [Display(Name = "COT High: absolute", Description = "", Order = 92, GroupName = "Notifications")]
        public bool BarCOTHighAlertAbsolute
        {
            // IsAbsolute for COT high, true by default.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTHIGH].IsAbsolute; }
            set
            {
                if (BarCOTHighAlertAbsolute == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTHIGH].IsAbsolute = value;
                OnPropertyChanged("BarCOTHighAlertAbsolute");
            }
        }

        [Display(Name = "COT High: sound", Description = "", Order = 93, GroupName = "Notifications")]
        public string BarCOTHighAlertSound
        {
            // Sound file of the COT high alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTHIGH].Sound; }
            set
            {
                if (string.Equals(BarCOTHighAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTHIGH].Sound = value;
                OnPropertyChanged("BarCOTHighAlertSound");
            }
        }

        [Display(Name = "COT Low: alert", Description = "", Order = 100, GroupName = "Notifications")]
        public bool BarCOTLowAlert
        {
            // Turns the COT low alert on or off.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTLOW].IsActive; }
            set
            {
                if (BarCOTLowAlert == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTLOW].IsActive = value;
                OnPropertyChanged("BarCOTLowAlert");
            }
        }

        [Display(Name = "COT Low: threshold", Description = "", Order = 101, GroupName = "Notifications")]
        public double BarCOTLowAlertThreshold
        {
            // Threshold of the COT low alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTLOW].Threshold; }
            set
            {
                if (BarCOTLowAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTLOW].Threshold = value;
                OnPropertyChanged("BarCOTLowAlertThreshold");
            }
        }

        [Display(Name = "COT Low: absolute", Description = "", Order = 102, GroupName = "Notifications")]
        public bool BarCOTLowAlertAbsolute
        {
            // IsAbsolute for COT low, true by default.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTLOW].IsAbsolute; }
            set
            {
                if (BarCOTLowAlertAbsolute == value)
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTLOW].IsAbsolute = value;
                OnPropertyChanged("BarCOTLowAlertAbsolute");
            }
        }

        [Display(Name = "COT Low: sound", Description = "", Order = 103, GroupName = "Notifications")]
        public string BarCOTLowAlertSound
        {
            // Sound file of the COT low alert.
            get { return Notifications[FootprintBaseMVC.STATGRID_COTLOW].Sound; }
            set
            {
                if (string.Equals(BarCOTLowAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.STATGRID_COTLOW].Sound = value;
                OnPropertyChanged("BarCOTLowAlertSound");
            }
        }

        [Display(Name = "Left cluster: alert", Description = "Alert for cluster value from Left footprint", Order = 110, GroupName = "Notifications")]
        public bool LeftClusterAlert
        {
            // Turns the left cluster value alert on or off, through the entry at
            // LEFTCLUSTER_NOTIFICATION.
            get { return Notifications[FootprintBaseMVC.LEFTCLUSTER_NOTIFICATION].IsActive; }
            set
            {
                if (LeftClusterAlert == value)
                    return;
                Notifications[FootprintBaseMVC.LEFTCLUSTER_NOTIFICATION].IsActive = value;
                OnPropertyChanged("LeftClusterAlert");
            }
        }

        [Display(Name = "Left cluster: threshold", Description = "", Order = 111, GroupName = "Notifications")]
        public double LeftClusterAlertThreshold
        {
            // Threshold that left cluster values are compared against.
            get { return Notifications[FootprintBaseMVC.LEFTCLUSTER_NOTIFICATION].Threshold; }
            set
            {
                if (LeftClusterAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.LEFTCLUSTER_NOTIFICATION].Threshold = value;
                OnPropertyChanged("LeftClusterAlertThreshold");
            }
        }

        [Display(Name = "Left cluster: sound", Description = "", Order = 112, GroupName = "Notifications")]
        public string LeftClusterAlertSound
        {
            // Sound file of the left cluster alert.
            get { return Notifications[FootprintBaseMVC.LEFTCLUSTER_NOTIFICATION].Sound; }
            set
            {
                if (string.Equals(LeftClusterAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.LEFTCLUSTER_NOTIFICATION].Sound = value;
                OnPropertyChanged("LeftClusterAlertSound");
            }
        }

        [Display(Name = "Right cluster: alert", Description = "Alert for cluster value from Right footprint", Order = 120, GroupName = "Notifications")]
        public bool RightClusterAlert
        {
            // Turns the right cluster value alert on or off, through the entry at
            // RIGHTCLUSTER_NOTIFICATION.
            get { return Notifications[FootprintBaseMVC.RIGHTCLUSTER_NOTIFICATION].IsActive; }
            set
            {
                if (RightClusterAlert == value)
                    return;
                Notifications[FootprintBaseMVC.RIGHTCLUSTER_NOTIFICATION].IsActive = value;
                OnPropertyChanged("RightClusterAlert");
            }
        }

        [Display(Name = "Right cluster: threshold", Description = "", Order = 121, GroupName = "Notifications")]
        public double RightClusterAlertThreshold
        {
            // Threshold for right cluster values.
            get { return Notifications[FootprintBaseMVC.RIGHTCLUSTER_NOTIFICATION].Threshold; }
            set
            {
                if (RightClusterAlertThreshold == value)
                    return;
                Notifications[FootprintBaseMVC.RIGHTCLUSTER_NOTIFICATION].Threshold = value;
                OnPropertyChanged("RightClusterAlertThreshold");
            }
        }

        [Display(Name = "Right cluster: sound", Description = "", Order = 122, GroupName = "Notifications")]
        public string RightClusterAlertSound
        {
            // Sound file of the right cluster alert.
            get { return Notifications[FootprintBaseMVC.RIGHTCLUSTER_NOTIFICATION].Sound; }
            set
            {
                if (string.Equals(RightClusterAlertSound, value, StringComparison.Ordinal))
                    return;
                Notifications[FootprintBaseMVC.RIGHTCLUSTER_NOTIFICATION].Sound = value;
                OnPropertyChanged("RightClusterAlertSound");
            }
        }

        [Display(Name = "Imbalance: alert", Description = "", Order = 200, GroupName = "Notifications")]
        public bool UseImbalanceAlert
        {
            // Enables the popup alert in NotifyImbalance; email is controlled separately by
            // UseNotificationEmail.
            get { return useImbalanceAlert; }
            set
            {
                if (useImbalanceAlert == value)
                    return;
                useImbalanceAlert = value;
                OnPropertyChanged("UseImbalanceAlert");
            }
        }

        [Display(Name = "Imbalance: sound", Description = "", Order = 201, GroupName = "Notifications")]
        public string ImbalanceAlert
        {
            // Imbalance sound file name, default imbalance.wav, joined to the sounds folder path.
            get { return imbalanceAlert; }
            set
            {
                if (string.Equals(imbalanceAlert, value, StringComparison.Ordinal))
                    return;
                imbalanceAlert = value;
                OnPropertyChanged("ImbalanceAlert");
            }
        }

        [Display(Name = "Absorption: alert", Description = "", Order = 202, GroupName = "Notifications")]
        public bool UseAbsorptionAlert
        {
            // Enables the popup alert in NotifyAbsorption.
            get { return useAbsorptionAlert; }
            set
            {
                if (useAbsorptionAlert == value)
                    return;
                useAbsorptionAlert = value;
                OnPropertyChanged("UseAbsorptionAlert");
            }
        }

        [Display(Name = "Absorption: sound", Description = "", Order = 203, GroupName = "Notifications")]
        public string AbsorptionAlert
        {
            // Absorption sound file name, default absorption.wav.
            get { return absorptionAlert; }
            set
            {
                if (string.Equals(absorptionAlert, value, StringComparison.Ordinal))
                    return;
                absorptionAlert = value;
                OnPropertyChanged("AbsorptionAlert");
            }
        }

        [Display(Name = "Imbalance/Absorption: send email", Description = "", Order = 204, GroupName = "Notifications")]
        public bool UseNotificationEmail
        {
            // Sends imbalance and absorption messages by email; it needs a non-empty
            // NotificationEmail as well.
            get { return useNotificationEmail; }
            set
            {
                if (useNotificationEmail == value)
                    return;
                useNotificationEmail = value;
                OnPropertyChanged("UseNotificationEmail");
            }
        }

        [Display(Name = "Imbalance/Absorption: email address", Description = "", Order = 205, GroupName = "Notifications")]
        public string NotificationEmail
        {
            // Used as both sender and recipient; when empty or null, no email is sent even with
            // the switch on.
            get { return notificationEmail; }
            set
            {
                if (string.Equals(notificationEmail, value, StringComparison.Ordinal))
                    return;
                notificationEmail = value;
                OnPropertyChanged("NotificationEmail");
            }
        }
        #endregion
        #region Easter
        [Browsable(false)]
        public bool ReconstructTape
        {
            // Hidden from the property grid but saved, since it has no XmlIgnore; the shown code
            // only stores and reports the value.
            get { return reconstructTapeOption; }
            set
            {
                if (reconstructTapeOption == value)
                    return;
                reconstructTapeOption = value;
                OnPropertyChanged("ReconstructTape");
            }
        }
        #endregion
        #endregion

    }
}
