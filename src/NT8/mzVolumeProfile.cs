using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Media;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;

namespace TelreVan.NT8 {
    /// <summary>
    /// Volume and TPO profiles: chart profiles made per session, period, bar count or
    /// volume/delta/tick amount, or drawn with the mouse (Custom), with POC, value area, VWAP and
    /// deviation bands, TPO letters and initial balance, plus up to three stacked profiles in the
    /// chart's right margin. The work is done by its VolumeProfileMVC.
    /// </summary>
    [CategoryOrder("Profile", 10)]
    [CategoryOrder("Presentation", 15)]
    [CategoryOrder("Colors", 20)]
    [CategoryOrder("Statistic", 25)]
    [CategoryOrder("TPO", 30)]
    [CategoryOrder("Stacked profiles", 35)]
    [TypeConverter(typeof(VolumeProfileTypeConverter))]
    public class mzVolumeProfile : LevelsIndicator, IVolumeProfileIndicator, IIndicator, ILevelsIndicator, ITickIndicator {

        /////////////////////////////////
        // Profile properties

        private ProfileType showProfileType_ = ProfileType.VP;

        /// <summary>
        /// TPO, volume profile, both or none
        /// </summary>
        [Display(Name = "Profile type", GroupName = "Profile", Order = 0, Description = "TPO, volume profile, both or none")]
        [Model(Profile = ProfileModelAttribute.Chart)]
        public ProfileType ShowProfileType {
            get { return showProfileType_; }
            set {
                if (showProfileType_ != value) {
                    showProfileType_ = value;
                    OnPropertyChanged("ShowProfileType");
                }
            }
        }

        private ProfileCreation profileCreation_ = ProfileCreation.Session;

        /// <summary>
        /// How profiles are made: custom (mouse), composite, per period, per N periods or per volume/delta/tick amount
        /// </summary>
        [Display(Name = "Creation", GroupName = "Profile", Order = 1, Description = "How profiles are made: custom (mouse), composite, per period, per N periods or per volume/delta/tick amount")]
        [Model(Profile = ProfileModelAttribute.Chart)]
        public ProfileCreation ProfileCreation {
            get { return profileCreation_; }
            set {
                if (profileCreation_ != value) {
                    profileCreation_ = value;
                    OnPropertyChanged("ProfileCreation");
                }
            }
        }

        private int creationValue_ = 10000;

        /// <summary>
        /// Volume, delta or tick count that closes a profile
        /// </summary>
        [Display(Name = "Creation value", GroupName = "Profile", Order = 2, Description = "Volume, delta or tick count that closes a profile")]
        [Model(Profile = ProfileModelAttribute.Chart)]
        [Range(1, int.MaxValue)]
        public int CreationValue {
            get { return creationValue_; }
            set {
                if (creationValue_ != value) {
                    creationValue_ = value;
                    OnPropertyChanged("CreationValue");
                }
            }
        }

        private bool sessionBreak_ = true;

        /// <summary>
        /// A new session also starts a new volume/delta/tick profile
        /// </summary>
        [Display(Name = "Session break", GroupName = "Profile", Order = 3, Description = "A new session also starts a new volume/delta/tick profile")]
        [Model(Profile = ProfileModelAttribute.Chart)]
        public bool SessionBreak {
            get { return sessionBreak_; }
            set {
                if (sessionBreak_ != value) {
                    sessionBreak_ = value;
                    OnPropertyChanged("SessionBreak");
                }
            }
        }

        private int ticksPerLevel_ = 1;

        /// <summary>
        /// Ticks aggregated into one profile level
        /// </summary>
        [Display(Name = "Ticks per level", GroupName = "Profile", Order = 4, Description = "Ticks aggregated into one profile level")]
        [Model]
        [Range(1, int.MaxValue)]
        public int TicksPerLevel {
            get { return ticksPerLevel_; }
            set {
                if (ticksPerLevel_ != value) {
                    ticksPerLevel_ = value;
                    OnPropertyChanged("TicksPerLevel");
                }
            }
        }

        private ProfileAccuracy profileAccuracy_ = ProfileAccuracy.Tick;

        /// <summary>
        /// Profiles from tick volumes or from one-minute bar volumes
        /// </summary>
        [Display(Name = "Accuracy", GroupName = "Profile", Order = 5, Description = "Profiles from tick volumes or from one-minute bar volumes")]
        public ProfileAccuracy ProfileAccuracy {
            get { return profileAccuracy_; }
            set {
                if (profileAccuracy_ != value) {
                    profileAccuracy_ = value;
                    OnPropertyChanged("ProfileAccuracy");
                }
            }
        }

        private float vAPercentage_ = 70f;

        /// <summary>
        /// Share of the volume in the value area
        /// </summary>
        [Display(Name = "Value area, %", GroupName = "Profile", Order = 6, Description = "Share of the volume in the value area")]
        [Model]
        [Range(1, 100)]
        public float VAPercentage {
            get { return vAPercentage_; }
            set {
                if (vAPercentage_ != value) {
                    vAPercentage_ = value;
                    OnPropertyChanged("VAPercentage");
                }
            }
        }

        private int showLastProfilesCount_ = -1;

        /// <summary>
        /// Number of the latest profiles drawn; -1 draws all
        /// </summary>
        [Display(Name = "Show last N profiles", GroupName = "Profile", Order = 7, Description = "Number of the latest profiles drawn; -1 draws all")]
        [Range(-1, int.MaxValue)]
        public int ShowLastProfilesCount {
            get { return showLastProfilesCount_; }
            set {
                if (showLastProfilesCount_ != value) {
                    showLastProfilesCount_ = value;
                    OnPropertyChanged("ShowLastProfilesCount");
                }
            }
        }

        private bool customProfileUniqueSettings_ = false;

        /// <summary>
        /// Custom profiles keep the settings chosen with their buttons
        /// </summary>
        [Display(Name = "Custom profile unique settings", GroupName = "Profile", Order = 8, Description = "Custom profiles keep the settings chosen with their buttons")]
        public bool CustomProfileUniqueSettings {
            get { return customProfileUniqueSettings_; }
            set {
                if (customProfileUniqueSettings_ != value) {
                    customProfileUniqueSettings_ = value;
                    OnPropertyChanged("CustomProfileUniqueSettings");
                }
            }
        }

        /////////////////////////////////
        // Presentation properties

        private ProfileMode profileMode_ = ProfileMode.Volume;

        /// <summary>
        /// Volume, buy/sell, delta or volume coloured by delta
        /// </summary>
        [Display(Name = "Mode", GroupName = "Presentation", Order = 0, Description = "Volume, buy/sell, delta or volume coloured by delta")]
        public ProfileMode ProfileMode {
            get { return profileMode_; }
            set {
                if (profileMode_ != value) {
                    profileMode_ = value;
                    OnPropertyChanged("ProfileMode");
                }
            }
        }

        private ProfilePresentation profilePresentation_ = ProfilePresentation.Ladders;

        /// <summary>
        /// Ladders, area or contour
        /// </summary>
        [Display(Name = "Presentation", GroupName = "Presentation", Order = 1, Description = "Ladders, area or contour")]
        public ProfilePresentation ProfilePresentation {
            get { return profilePresentation_; }
            set {
                if (profilePresentation_ != value) {
                    profilePresentation_ = value;
                    OnPropertyChanged("ProfilePresentation");
                }
            }
        }

        private ProfilePosition profilePosition_ = ProfilePosition.Left;

        /// <summary>
        /// Side the ladders grow from
        /// </summary>
        [Display(Name = "Position", GroupName = "Presentation", Order = 2, Description = "Side the ladders grow from")]
        public ProfilePosition ProfilePosition {
            get { return profilePosition_; }
            set {
                if (profilePosition_ != value) {
                    profilePosition_ = value;
                    OnPropertyChanged("ProfilePosition");
                }
            }
        }

        private float profileWidthPercentage_ = 100f;

        /// <summary>
        /// Width of the longest ladder in percent of the profile width
        /// </summary>
        [Display(Name = "Width, %", GroupName = "Presentation", Order = 3, Description = "Width of the longest ladder in percent of the profile width")]
        [Range(1, 100)]
        public float ProfileWidthPercentage {
            get { return profileWidthPercentage_; }
            set {
                if (profileWidthPercentage_ != value) {
                    profileWidthPercentage_ = value;
                    OnPropertyChanged("ProfileWidthPercentage");
                }
            }
        }

        private bool scaleProfiles_ = false;

        /// <summary>
        /// All profiles share the scale of the biggest one
        /// </summary>
        [Display(Name = "Scale profiles", GroupName = "Presentation", Order = 4, Description = "All profiles share the scale of the biggest one")]
        public bool ScaleProfiles {
            get { return scaleProfiles_; }
            set {
                if (scaleProfiles_ != value) {
                    scaleProfiles_ = value;
                    OnPropertyChanged("ScaleProfiles");
                }
            }
        }

        private int laddersOpacity_ = 60;

        [Display(Name = "Ladders opacity, %", GroupName = "Presentation", Order = 5, Description = "")]
        [Range(0, 100)]
        public int LaddersOpacity {
            get { return laddersOpacity_; }
            set {
                if (laddersOpacity_ != value) {
                    laddersOpacity_ = value;
                    OnPropertyChanged("LaddersOpacity");
                }
            }
        }

        private bool laddersSaturation_ = false;

        /// <summary>
        /// Ladder colour saturates with the volume
        /// </summary>
        [Display(Name = "Ladders saturation", GroupName = "Presentation", Order = 6, Description = "Ladder colour saturates with the volume")]
        public bool LaddersSaturation {
            get { return laddersSaturation_; }
            set {
                if (laddersSaturation_ != value) {
                    laddersSaturation_ = value;
                    OnPropertyChanged("LaddersSaturation");
                }
            }
        }

        private bool showLadderBorder_ = true;

        /// <summary>
        /// Separate the levels with lines
        /// </summary>
        [Display(Name = "Ladder borders", GroupName = "Presentation", Order = 7, Description = "Separate the levels with lines")]
        public bool ShowLadderBorder {
            get { return showLadderBorder_; }
            set {
                if (showLadderBorder_ != value) {
                    showLadderBorder_ = value;
                    OnPropertyChanged("ShowLadderBorder");
                }
            }
        }

        private bool showDelta_ = false;

        /// <summary>
        /// Delta column at the ladders' base
        /// </summary>
        [Display(Name = "Show delta", GroupName = "Presentation", Order = 8, Description = "Delta column at the ladders' base")]
        public bool ShowDelta {
            get { return showDelta_; }
            set {
                if (showDelta_ != value) {
                    showDelta_ = value;
                    OnPropertyChanged("ShowDelta");
                }
            }
        }

        private float profileDeltaWidthPercentage_ = 20f;

        /// <summary>
        /// Width of the delta column in percent of the profile width
        /// </summary>
        [Display(Name = "Delta width, %", GroupName = "Presentation", Order = 9, Description = "Width of the delta column in percent of the profile width")]
        [Range(1, 100)]
        public float ProfileDeltaWidthPercentage {
            get { return profileDeltaWidthPercentage_; }
            set {
                if (profileDeltaWidthPercentage_ != value) {
                    profileDeltaWidthPercentage_ = value;
                    OnPropertyChanged("ProfileDeltaWidthPercentage");
                }
            }
        }

        private int deltaOpacity_ = 60;

        [Display(Name = "Delta opacity, %", GroupName = "Presentation", Order = 10, Description = "")]
        [Range(0, 100)]
        public int DeltaOpacity {
            get { return deltaOpacity_; }
            set {
                if (deltaOpacity_ != value) {
                    deltaOpacity_ = value;
                    OnPropertyChanged("DeltaOpacity");
                }
            }
        }

        private bool deltaSaturation_ = true;

        /// <summary>
        /// Delta colour saturates with the delta
        /// </summary>
        [Display(Name = "Delta saturation", GroupName = "Presentation", Order = 11, Description = "Delta colour saturates with the delta")]
        public bool DeltaSaturation {
            get { return deltaSaturation_; }
            set {
                if (deltaSaturation_ != value) {
                    deltaSaturation_ = value;
                    OnPropertyChanged("DeltaSaturation");
                }
            }
        }

        private ValuesMode valuesMode_ = ValuesMode.None;

        /// <summary>
        /// Value printed on each level
        /// </summary>
        [Display(Name = "Values", GroupName = "Presentation", Order = 12, Description = "Value printed on each level")]
        public ValuesMode ValuesMode {
            get { return valuesMode_; }
            set {
                if (valuesMode_ != value) {
                    valuesMode_ = value;
                    OnPropertyChanged("ValuesMode");
                }
            }
        }

        private bool values1KDivider_ = false;

        /// <summary>
        /// Show 1000 and more as K
        /// </summary>
        [Display(Name = "Values in thousands", GroupName = "Presentation", Order = 13, Description = "Show 1000 and more as K")]
        public bool Values1KDivider {
            get { return values1KDivider_; }
            set {
                if (values1KDivider_ != value) {
                    values1KDivider_ = value;
                    OnPropertyChanged("Values1KDivider");
                }
            }
        }

        private LevelMode pOCMode_ = LevelMode.On;

        [Display(Name = "POC", GroupName = "Presentation", Order = 14, Description = "")]
        public LevelMode POCMode {
            get { return pOCMode_; }
            set {
                if (pOCMode_ != value) {
                    pOCMode_ = value;
                    OnPropertyChanged("POCMode");
                }
            }
        }

        private LevelMode vAHVALMode_ = LevelMode.On;

        [Display(Name = "VAH/VAL", GroupName = "Presentation", Order = 15, Description = "")]
        public LevelMode VAHVALMode {
            get { return vAHVALMode_; }
            set {
                if (vAHVALMode_ != value) {
                    vAHVALMode_ = value;
                    OnPropertyChanged("VAHVALMode");
                }
            }
        }

        private LevelsValuesMode levelsValuesMode_ = LevelsValuesMode.Price;

        /// <summary>
        /// Value shown on the POC/VA/VWAP tags
        /// </summary>
        [Display(Name = "Level labels", GroupName = "Presentation", Order = 16, Description = "Value shown on the POC/VA/VWAP tags")]
        public LevelsValuesMode LevelsValuesMode {
            get { return levelsValuesMode_; }
            set {
                if (levelsValuesMode_ != value) {
                    levelsValuesMode_ = value;
                    OnPropertyChanged("LevelsValuesMode");
                }
            }
        }

        private VWAPMode vWAPMode_ = VWAPMode.None;

        /// <summary>
        /// Last VWAP, dynamic VWAP or dynamic VWAP with deviation bands
        /// </summary>
        [Display(Name = "VWAP", GroupName = "Presentation", Order = 17, Description = "Last VWAP, dynamic VWAP or dynamic VWAP with deviation bands")]
        [Model(Profile = ProfileModelAttribute.Chart)]
        public VWAPMode VWAPMode {
            get { return vWAPMode_; }
            set {
                if (vWAPMode_ != value) {
                    vWAPMode_ = value;
                    OnPropertyChanged("VWAPMode");
                }
            }
        }

        private int sigma1_ = 1;

        /// <summary>
        /// Multiplier of the first deviation band
        /// </summary>
        [Display(Name = "Deviation 1", GroupName = "Presentation", Order = 18, Description = "Multiplier of the first deviation band")]
        public int Sigma1 {
            get { return sigma1_; }
            set {
                if (sigma1_ != value) {
                    sigma1_ = value;
                    OnPropertyChanged("Sigma1");
                }
            }
        }

        private int sigma2_ = 2;

        /// <summary>
        /// Multiplier of the second deviation band
        /// </summary>
        [Display(Name = "Deviation 2", GroupName = "Presentation", Order = 19, Description = "Multiplier of the second deviation band")]
        public int Sigma2 {
            get { return sigma2_; }
            set {
                if (sigma2_ != value) {
                    sigma2_ = value;
                    OnPropertyChanged("Sigma2");
                }
            }
        }

        private bool showBorder_ = true;

        [Display(Name = "Border", GroupName = "Presentation", Order = 20, Description = "")]
        public bool ShowBorder {
            get { return showBorder_; }
            set {
                if (showBorder_ != value) {
                    showBorder_ = value;
                    OnPropertyChanged("ShowBorder");
                }
            }
        }

        private bool showBackground_ = false;

        [Display(Name = "Background", GroupName = "Presentation", Order = 21, Description = "")]
        public bool ShowBackground {
            get { return showBackground_; }
            set {
                if (showBackground_ != value) {
                    showBackground_ = value;
                    OnPropertyChanged("ShowBackground");
                }
            }
        }

        private float profileRightMargin_ = 300f;

        /// <summary>
        /// Chart right margin kept free for the stacked profiles
        /// </summary>
        [Display(Name = "Right margin", GroupName = "Presentation", Order = 22, Description = "Chart right margin kept free for the stacked profiles")]
        [Range(0, 2000)]
        public float ProfileRightMargin {
            get { return profileRightMargin_; }
            set {
                if (profileRightMargin_ != value) {
                    profileRightMargin_ = value;
                    OnPropertyChanged("ProfileRightMargin");
                }
            }
        }

        /////////////////////////////////
        // Colors and lines

        private Brush ladderBrush_ = Brushes.Gray;
        private SharpDX.Direct2D1.Brush ladderBrushDx_;

        [Display(Name = "Ladder", GroupName = "Colors", Order = 0, Description = "")]
        [XmlIgnore]
        public Brush LadderBrush {
            get { return ladderBrush_; }
            set {
                if (!object.Equals(ladderBrush_, value)) {
                    ladderBrush_ = value;
                    OnPropertyChanged("LadderBrushSerialize");
                    OnPropertyChanged("LadderBrush");
                }
            }
        }

        [Browsable(false)]
        public string LadderBrushSerialize {
            get { return Serialize.BrushToString(LadderBrush); }
            set {
                if (!string.Equals(LadderBrushSerialize, value, StringComparison.Ordinal)) {
                    LadderBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("LadderBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush LadderBrushDx {
            get { return ladderBrushDx_; }
        }

        private Brush vALadderBrush_ = Brushes.SteelBlue;
        private SharpDX.Direct2D1.Brush vALadderBrushDx_;

        [Display(Name = "Value area ladder", GroupName = "Colors", Order = 1, Description = "")]
        [XmlIgnore]
        public Brush VALadderBrush {
            get { return vALadderBrush_; }
            set {
                if (!object.Equals(vALadderBrush_, value)) {
                    vALadderBrush_ = value;
                    OnPropertyChanged("VALadderBrushSerialize");
                    OnPropertyChanged("VALadderBrush");
                }
            }
        }

        [Browsable(false)]
        public string VALadderBrushSerialize {
            get { return Serialize.BrushToString(VALadderBrush); }
            set {
                if (!string.Equals(VALadderBrushSerialize, value, StringComparison.Ordinal)) {
                    VALadderBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("VALadderBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush VALadderBrushDx {
            get { return vALadderBrushDx_; }
        }

        private Brush buyLadderBrush_ = Brushes.LimeGreen;

        [Display(Name = "Buy ladder", GroupName = "Colors", Order = 2, Description = "")]
        [XmlIgnore]
        public Brush BuyLadderBrush {
            get { return buyLadderBrush_; }
            set {
                if (!object.Equals(buyLadderBrush_, value)) {
                    buyLadderBrush_ = value;
                    OnPropertyChanged("BuyLadderBrushSerialize");
                    OnPropertyChanged("BuyLadderBrush");
                }
            }
        }

        [Browsable(false)]
        public string BuyLadderBrushSerialize {
            get { return Serialize.BrushToString(BuyLadderBrush); }
            set {
                if (!string.Equals(BuyLadderBrushSerialize, value, StringComparison.Ordinal)) {
                    BuyLadderBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("BuyLadderBrushSerialize");
                }
            }
        }

        private Brush sellLadderBrush_ = Brushes.Red;

        [Display(Name = "Sell ladder", GroupName = "Colors", Order = 3, Description = "")]
        [XmlIgnore]
        public Brush SellLadderBrush {
            get { return sellLadderBrush_; }
            set {
                if (!object.Equals(sellLadderBrush_, value)) {
                    sellLadderBrush_ = value;
                    OnPropertyChanged("SellLadderBrushSerialize");
                    OnPropertyChanged("SellLadderBrush");
                }
            }
        }

        [Browsable(false)]
        public string SellLadderBrushSerialize {
            get { return Serialize.BrushToString(SellLadderBrush); }
            set {
                if (!string.Equals(SellLadderBrushSerialize, value, StringComparison.Ordinal)) {
                    SellLadderBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("SellLadderBrushSerialize");
                }
            }
        }

        private Brush positiveDeltaBrush_ = Brushes.Green;
        private SharpDX.Direct2D1.Brush positiveDeltaBrushDx_;

        [Display(Name = "Positive delta", GroupName = "Colors", Order = 4, Description = "")]
        [XmlIgnore]
        public Brush PositiveDeltaBrush {
            get { return positiveDeltaBrush_; }
            set {
                if (!object.Equals(positiveDeltaBrush_, value)) {
                    positiveDeltaBrush_ = value;
                    OnPropertyChanged("PositiveDeltaBrushSerialize");
                    OnPropertyChanged("PositiveDeltaBrush");
                }
            }
        }

        [Browsable(false)]
        public string PositiveDeltaBrushSerialize {
            get { return Serialize.BrushToString(PositiveDeltaBrush); }
            set {
                if (!string.Equals(PositiveDeltaBrushSerialize, value, StringComparison.Ordinal)) {
                    PositiveDeltaBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("PositiveDeltaBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush PositiveDeltaBrushDx {
            get { return positiveDeltaBrushDx_; }
        }

        private Brush negativeDeltaBrush_ = Brushes.Firebrick;
        private SharpDX.Direct2D1.Brush negativeDeltaBrushDx_;

        [Display(Name = "Negative delta", GroupName = "Colors", Order = 5, Description = "")]
        [XmlIgnore]
        public Brush NegativeDeltaBrush {
            get { return negativeDeltaBrush_; }
            set {
                if (!object.Equals(negativeDeltaBrush_, value)) {
                    negativeDeltaBrush_ = value;
                    OnPropertyChanged("NegativeDeltaBrushSerialize");
                    OnPropertyChanged("NegativeDeltaBrush");
                }
            }
        }

        [Browsable(false)]
        public string NegativeDeltaBrushSerialize {
            get { return Serialize.BrushToString(NegativeDeltaBrush); }
            set {
                if (!string.Equals(NegativeDeltaBrushSerialize, value, StringComparison.Ordinal)) {
                    NegativeDeltaBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("NegativeDeltaBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush NegativeDeltaBrushDx {
            get { return negativeDeltaBrushDx_; }
        }

        private Brush valuesBrush_ = Brushes.DarkGray;
        private SharpDX.Direct2D1.Brush valuesBrushDx_;

        [Display(Name = "Values", GroupName = "Colors", Order = 6, Description = "")]
        [XmlIgnore]
        public Brush ValuesBrush {
            get { return valuesBrush_; }
            set {
                if (!object.Equals(valuesBrush_, value)) {
                    valuesBrush_ = value;
                    OnPropertyChanged("ValuesBrushSerialize");
                    OnPropertyChanged("ValuesBrush");
                }
            }
        }

        [Browsable(false)]
        public string ValuesBrushSerialize {
            get { return Serialize.BrushToString(ValuesBrush); }
            set {
                if (!string.Equals(ValuesBrushSerialize, value, StringComparison.Ordinal)) {
                    ValuesBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("ValuesBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush ValuesBrushDx {
            get { return valuesBrushDx_; }
        }

        private Brush backgroundBrush_ = Brushes.WhiteSmoke;
        private SharpDX.Direct2D1.Brush backgroundBrushDx_;

        [Display(Name = "Background", GroupName = "Colors", Order = 7, Description = "")]
        [XmlIgnore]
        public Brush BackgroundBrush {
            get { return backgroundBrush_; }
            set {
                if (!object.Equals(backgroundBrush_, value)) {
                    backgroundBrush_ = value;
                    OnPropertyChanged("BackgroundBrushSerialize");
                    OnPropertyChanged("BackgroundBrush");
                }
            }
        }

        [Browsable(false)]
        public string BackgroundBrushSerialize {
            get { return Serialize.BrushToString(BackgroundBrush); }
            set {
                if (!string.Equals(BackgroundBrushSerialize, value, StringComparison.Ordinal)) {
                    BackgroundBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("BackgroundBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush BackgroundBrushDx {
            get { return backgroundBrushDx_; }
        }

        private Stroke pOCStroke_ = new Stroke(Brushes.Goldenrod, 2);

        [Display(Name = "POC line", GroupName = "Colors", Order = 8, Description = "")]
        public Stroke POCStroke {
            get { return pOCStroke_; }
            set {
                if (!object.Equals(pOCStroke_, value)) {
                    pOCStroke_ = value;
                    OnPropertyChanged("POCStroke");
                }
            }
        }

        private Stroke vAHVALStroke_ = new Stroke(Brushes.DodgerBlue, 1);

        [Display(Name = "VAH/VAL line", GroupName = "Colors", Order = 9, Description = "")]
        public Stroke VAHVALStroke {
            get { return vAHVALStroke_; }
            set {
                if (!object.Equals(vAHVALStroke_, value)) {
                    vAHVALStroke_ = value;
                    OnPropertyChanged("VAHVALStroke");
                }
            }
        }

        private Stroke vWAPStroke_ = new Stroke(Brushes.Magenta, 2);

        [Display(Name = "VWAP line", GroupName = "Colors", Order = 10, Description = "")]
        public Stroke VWAPStroke {
            get { return vWAPStroke_; }
            set {
                if (!object.Equals(vWAPStroke_, value)) {
                    vWAPStroke_ = value;
                    OnPropertyChanged("VWAPStroke");
                }
            }
        }

        private Stroke deviation1Stroke_ = new Stroke(Brushes.Magenta, DashStyleHelper.Dash, 1);

        [Display(Name = "Deviation 1 line", GroupName = "Colors", Order = 11, Description = "")]
        public Stroke Deviation1Stroke {
            get { return deviation1Stroke_; }
            set {
                if (!object.Equals(deviation1Stroke_, value)) {
                    deviation1Stroke_ = value;
                    OnPropertyChanged("Deviation1Stroke");
                }
            }
        }

        private Stroke deviation2Stroke_ = new Stroke(Brushes.Magenta, DashStyleHelper.Dot, 1);

        [Display(Name = "Deviation 2 line", GroupName = "Colors", Order = 12, Description = "")]
        public Stroke Deviation2Stroke {
            get { return deviation2Stroke_; }
            set {
                if (!object.Equals(deviation2Stroke_, value)) {
                    deviation2Stroke_ = value;
                    OnPropertyChanged("Deviation2Stroke");
                }
            }
        }

        private Stroke profileBorderStroke_ = new Stroke(Brushes.Gray, 1);

        [Display(Name = "Border", GroupName = "Colors", Order = 13, Description = "")]
        public Stroke ProfileBorderStroke {
            get { return profileBorderStroke_; }
            set {
                if (!object.Equals(profileBorderStroke_, value)) {
                    profileBorderStroke_ = value;
                    OnPropertyChanged("ProfileBorderStroke");
                }
            }
        }

        private Stroke developingProfileBorderStroke_ = new Stroke(Brushes.Orange, DashStyleHelper.Dash, 1);

        [Display(Name = "Developing profile border", GroupName = "Colors", Order = 14, Description = "")]
        public Stroke DevelopingProfileBorderStroke {
            get { return developingProfileBorderStroke_; }
            set {
                if (!object.Equals(developingProfileBorderStroke_, value)) {
                    developingProfileBorderStroke_ = value;
                    OnPropertyChanged("DevelopingProfileBorderStroke");
                }
            }
        }

        private SimpleFont profileLadderValueFont_ = new SimpleFont("Arial", 9);

        [Display(Name = "Values font", GroupName = "Colors", Order = 15, Description = "")]
        public SimpleFont ProfileLadderValueFont {
            get { return profileLadderValueFont_; }
            set {
                if (!object.Equals(profileLadderValueFont_, value)) {
                    profileLadderValueFont_ = value;
                    OnPropertyChanged("ProfileLadderValueFont");
                }
            }
        }

        private SimpleFont profileLabelsFont_ = new SimpleFont("Arial", 10);

        [Display(Name = "Labels font", GroupName = "Colors", Order = 16, Description = "")]
        public SimpleFont ProfileLabelsFont {
            get { return profileLabelsFont_; }
            set {
                if (!object.Equals(profileLabelsFont_, value)) {
                    profileLabelsFont_ = value;
                    OnPropertyChanged("ProfileLabelsFont");
                }
            }
        }

        /////////////////////////////////
        // Statistic properties

        private bool showTotalVolume_ = true;

        [Display(Name = "Total volume", GroupName = "Statistic", Order = 0, Description = "")]
        public bool ShowTotalVolume {
            get { return showTotalVolume_; }
            set {
                if (showTotalVolume_ != value) {
                    showTotalVolume_ = value;
                    OnPropertyChanged("ShowTotalVolume");
                }
            }
        }

        private TotalDeltaMode totalDeltaMode_ = TotalDeltaMode.Delta;

        [Display(Name = "Total delta", GroupName = "Statistic", Order = 1, Description = "")]
        public TotalDeltaMode TotalDeltaMode {
            get { return totalDeltaMode_; }
            set {
                if (totalDeltaMode_ != value) {
                    totalDeltaMode_ = value;
                    OnPropertyChanged("TotalDeltaMode");
                }
            }
        }

        private bool statisticShowHighLow_ = false;

        [Display(Name = "High/Low", GroupName = "Statistic", Order = 2, Description = "")]
        public bool StatisticShowHighLow {
            get { return statisticShowHighLow_; }
            set {
                if (statisticShowHighLow_ != value) {
                    statisticShowHighLow_ = value;
                    OnPropertyChanged("StatisticShowHighLow");
                }
            }
        }

        private bool statisticShowRange_ = false;

        [Display(Name = "Range", GroupName = "Statistic", Order = 3, Description = "")]
        public bool StatisticShowRange {
            get { return statisticShowRange_; }
            set {
                if (statisticShowRange_ != value) {
                    statisticShowRange_ = value;
                    OnPropertyChanged("StatisticShowRange");
                }
            }
        }

        private bool statisticShowPOC_ = false;

        [Display(Name = "POC", GroupName = "Statistic", Order = 4, Description = "")]
        public bool StatisticShowPOC {
            get { return statisticShowPOC_; }
            set {
                if (statisticShowPOC_ != value) {
                    statisticShowPOC_ = value;
                    OnPropertyChanged("StatisticShowPOC");
                }
            }
        }

        private bool statisticShowVAHVAL_ = false;

        [Display(Name = "VAH/VAL", GroupName = "Statistic", Order = 5, Description = "")]
        public bool StatisticShowVAHVAL {
            get { return statisticShowVAHVAL_; }
            set {
                if (statisticShowVAHVAL_ != value) {
                    statisticShowVAHVAL_ = value;
                    OnPropertyChanged("StatisticShowVAHVAL");
                }
            }
        }

        private bool statisticShowVWAP_ = false;

        [Display(Name = "VWAP", GroupName = "Statistic", Order = 6, Description = "")]
        public bool StatisticShowVWAP {
            get { return statisticShowVWAP_; }
            set {
                if (statisticShowVWAP_ != value) {
                    statisticShowVWAP_ = value;
                    OnPropertyChanged("StatisticShowVWAP");
                }
            }
        }

        private bool statisticShowBeginEnd_ = false;

        [Display(Name = "Begin/End", GroupName = "Statistic", Order = 7, Description = "")]
        public bool StatisticShowBeginEnd {
            get { return statisticShowBeginEnd_; }
            set {
                if (statisticShowBeginEnd_ != value) {
                    statisticShowBeginEnd_ = value;
                    OnPropertyChanged("StatisticShowBeginEnd");
                }
            }
        }

        /////////////////////////////////
        // TPO properties

        private int tPOLetterPeriod_ = 30;

        /// <summary>
        /// Minutes per TPO letter
        /// </summary>
        [Display(Name = "Letter period, min", GroupName = "TPO", Order = 0, Description = "Minutes per TPO letter")]
        [Model]
        [Range(1, int.MaxValue)]
        public int TPOLetterPeriod {
            get { return tPOLetterPeriod_; }
            set {
                if (tPOLetterPeriod_ != value) {
                    tPOLetterPeriod_ = value;
                    OnPropertyChanged("TPOLetterPeriod");
                }
            }
        }

        private TPOPresentation tPOPresentation_ = TPOPresentation.Letter;

        [Display(Name = "Presentation", GroupName = "TPO", Order = 1, Description = "")]
        public TPOPresentation TPOPresentation {
            get { return tPOPresentation_; }
            set {
                if (tPOPresentation_ != value) {
                    tPOPresentation_ = value;
                    OnPropertyChanged("TPOPresentation");
                }
            }
        }

        private bool tPOSplit_ = false;

        /// <summary>
        /// One column per letter period
        /// </summary>
        [Display(Name = "Split", GroupName = "TPO", Order = 2, Description = "One column per letter period")]
        [Model(Profile = ProfileModelAttribute.Chart)]
        public bool TPOSplit {
            get { return tPOSplit_; }
            set {
                if (tPOSplit_ != value) {
                    tPOSplit_ = value;
                    OnPropertyChanged("TPOSplit");
                }
            }
        }

        private ProfilePosition tPOProfilePosition_ = ProfilePosition.Left;

        /// <summary>
        /// Side the letters start from
        /// </summary>
        [Display(Name = "Position", GroupName = "TPO", Order = 3, Description = "Side the letters start from")]
        public ProfilePosition TPOProfilePosition {
            get { return tPOProfilePosition_; }
            set {
                if (tPOProfilePosition_ != value) {
                    tPOProfilePosition_ = value;
                    OnPropertyChanged("TPOProfilePosition");
                }
            }
        }

        private float tPOMaxWidthPercentage_ = 50f;

        /// <summary>
        /// Width the letters may take in percent of the profile width
        /// </summary>
        [Display(Name = "Max width, %", GroupName = "TPO", Order = 4, Description = "Width the letters may take in percent of the profile width")]
        [Range(1, 100)]
        public float TPOMaxWidthPercentage {
            get { return tPOMaxWidthPercentage_; }
            set {
                if (tPOMaxWidthPercentage_ != value) {
                    tPOMaxWidthPercentage_ = value;
                    OnPropertyChanged("TPOMaxWidthPercentage");
                }
            }
        }

        private float tPO_VAPercentage_ = 70f;

        /// <summary>
        /// Share of the letters in the TPO value area
        /// </summary>
        [Display(Name = "Value area, %", GroupName = "TPO", Order = 5, Description = "Share of the letters in the TPO value area")]
        [Model]
        [Range(1, 100)]
        public float TPO_VAPercentage {
            get { return tPO_VAPercentage_; }
            set {
                if (tPO_VAPercentage_ != value) {
                    tPO_VAPercentage_ = value;
                    OnPropertyChanged("TPO_VAPercentage");
                }
            }
        }

        private bool tPOShowPOC_ = true;

        [Display(Name = "POC", GroupName = "TPO", Order = 6, Description = "")]
        public bool TPOShowPOC {
            get { return tPOShowPOC_; }
            set {
                if (tPOShowPOC_ != value) {
                    tPOShowPOC_ = value;
                    OnPropertyChanged("TPOShowPOC");
                }
            }
        }

        private bool tPOShowVAHVAL_ = true;

        [Display(Name = "Value area", GroupName = "TPO", Order = 7, Description = "")]
        public bool TPOShowVAHVAL {
            get { return tPOShowVAHVAL_; }
            set {
                if (tPOShowVAHVAL_ != value) {
                    tPOShowVAHVAL_ = value;
                    OnPropertyChanged("TPOShowVAHVAL");
                }
            }
        }

        private bool tPOShowPeriodOpen_ = false;

        /// <summary>
        /// Circle at the first price of each period
        /// </summary>
        [Display(Name = "Period open", GroupName = "TPO", Order = 8, Description = "Circle at the first price of each period")]
        public bool TPOShowPeriodOpen {
            get { return tPOShowPeriodOpen_; }
            set {
                if (tPOShowPeriodOpen_ != value) {
                    tPOShowPeriodOpen_ = value;
                    OnPropertyChanged("TPOShowPeriodOpen");
                }
            }
        }

        private bool tPOShowInitialBalance_ = true;

        [Display(Name = "Initial balance", GroupName = "TPO", Order = 9, Description = "")]
        public bool TPOShowInitialBalance {
            get { return tPOShowInitialBalance_; }
            set {
                if (tPOShowInitialBalance_ != value) {
                    tPOShowInitialBalance_ = value;
                    OnPropertyChanged("TPOShowInitialBalance");
                }
            }
        }

        private int tPOInitialBalancePeriod_ = 60;

        /// <summary>
        /// Minutes from the profile begin that make the initial balance
        /// </summary>
        [Display(Name = "Initial balance, min", GroupName = "TPO", Order = 10, Description = "Minutes from the profile begin that make the initial balance")]
        [Model]
        [Range(1, int.MaxValue)]
        public int TPOInitialBalancePeriod {
            get { return tPOInitialBalancePeriod_; }
            set {
                if (tPOInitialBalancePeriod_ != value) {
                    tPOInitialBalancePeriod_ = value;
                    OnPropertyChanged("TPOInitialBalancePeriod");
                }
            }
        }

        private bool tPORotateColors_ = false;

        /// <summary>
        /// Each period takes the next of the six letter colors
        /// </summary>
        [Display(Name = "Rotate colors", GroupName = "TPO", Order = 11, Description = "Each period takes the next of the six letter colors")]
        public bool TPORotateColors {
            get { return tPORotateColors_; }
            set {
                if (tPORotateColors_ != value) {
                    tPORotateColors_ = value;
                    OnPropertyChanged("TPORotateColors");
                }
            }
        }

        private SimpleFont tPOLetterFont_ = new SimpleFont("Arial", 9);

        [Display(Name = "Letters font", GroupName = "TPO", Order = 12, Description = "")]
        public SimpleFont TPOLetterFont {
            get { return tPOLetterFont_; }
            set {
                if (!object.Equals(tPOLetterFont_, value)) {
                    tPOLetterFont_ = value;
                    OnPropertyChanged("TPOLetterFont");
                }
            }
        }

        private Brush tPOOpenPeriodBrush_ = Brushes.Orange;
        private SharpDX.Direct2D1.Brush tPOOpenPeriodBrushDx_;

        [Display(Name = "Period open", GroupName = "TPO", Order = 19, Description = "")]
        [XmlIgnore]
        public Brush TPOOpenPeriodBrush {
            get { return tPOOpenPeriodBrush_; }
            set {
                if (!object.Equals(tPOOpenPeriodBrush_, value)) {
                    tPOOpenPeriodBrush_ = value;
                    OnPropertyChanged("TPOOpenPeriodBrushSerialize");
                    OnPropertyChanged("TPOOpenPeriodBrush");
                }
            }
        }

        [Browsable(false)]
        public string TPOOpenPeriodBrushSerialize {
            get { return Serialize.BrushToString(TPOOpenPeriodBrush); }
            set {
                if (!string.Equals(TPOOpenPeriodBrushSerialize, value, StringComparison.Ordinal)) {
                    TPOOpenPeriodBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("TPOOpenPeriodBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush TPOOpenPeriodBrushDx {
            get { return tPOOpenPeriodBrushDx_; }
        }

        private Brush tPOIBBrush_ = Brushes.DodgerBlue;
        private SharpDX.Direct2D1.Brush tPOIBBrushDx_;

        [Display(Name = "Initial balance", GroupName = "TPO", Order = 20, Description = "")]
        [XmlIgnore]
        public Brush TPOIBBrush {
            get { return tPOIBBrush_; }
            set {
                if (!object.Equals(tPOIBBrush_, value)) {
                    tPOIBBrush_ = value;
                    OnPropertyChanged("TPOIBBrushSerialize");
                    OnPropertyChanged("TPOIBBrush");
                }
            }
        }

        [Browsable(false)]
        public string TPOIBBrushSerialize {
            get { return Serialize.BrushToString(TPOIBBrush); }
            set {
                if (!string.Equals(TPOIBBrushSerialize, value, StringComparison.Ordinal)) {
                    TPOIBBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("TPOIBBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush TPOIBBrushDx {
            get { return tPOIBBrushDx_; }
        }

        private Brush tPOPOCBrush_ = Brushes.Khaki;
        private SharpDX.Direct2D1.Brush tPOPOCBrushDx_;

        [Display(Name = "POC", GroupName = "TPO", Order = 21, Description = "")]
        [XmlIgnore]
        public Brush TPOPOCBrush {
            get { return tPOPOCBrush_; }
            set {
                if (!object.Equals(tPOPOCBrush_, value)) {
                    tPOPOCBrush_ = value;
                    OnPropertyChanged("TPOPOCBrushSerialize");
                    OnPropertyChanged("TPOPOCBrush");
                }
            }
        }

        [Browsable(false)]
        public string TPOPOCBrushSerialize {
            get { return Serialize.BrushToString(TPOPOCBrush); }
            set {
                if (!string.Equals(TPOPOCBrushSerialize, value, StringComparison.Ordinal)) {
                    TPOPOCBrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("TPOPOCBrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush TPOPOCBrushDx {
            get { return tPOPOCBrushDx_; }
        }

        private Brush tPOVABrush_ = Brushes.LightSteelBlue;
        private SharpDX.Direct2D1.Brush tPOVABrushDx_;

        [Display(Name = "Value area", GroupName = "TPO", Order = 22, Description = "")]
        [XmlIgnore]
        public Brush TPOVABrush {
            get { return tPOVABrush_; }
            set {
                if (!object.Equals(tPOVABrush_, value)) {
                    tPOVABrush_ = value;
                    OnPropertyChanged("TPOVABrushSerialize");
                    OnPropertyChanged("TPOVABrush");
                }
            }
        }

        [Browsable(false)]
        public string TPOVABrushSerialize {
            get { return Serialize.BrushToString(TPOVABrush); }
            set {
                if (!string.Equals(TPOVABrushSerialize, value, StringComparison.Ordinal)) {
                    TPOVABrush = Serialize.StringToBrush(value);
                    OnPropertyChanged("TPOVABrushSerialize");
                }
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public SharpDX.Direct2D1.Brush TPOVABrushDx {
            get { return tPOVABrushDx_; }
        }

        private Brush[] tpoBrush_ = new Brush[] { Brushes.DodgerBlue, Brushes.Orange, Brushes.LimeGreen, Brushes.Magenta, Brushes.Goldenrod, Brushes.Cyan };

        /// <summary>
        /// The six letter colors; only the first is used unless TPORotateColors is set.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Brush[] TPOBrush {
            get { return tpoBrush_; }
        }

        private void SetTPOBrush(int index, Brush value) {
            if (!object.Equals(tpoBrush_[index], value)) {
                tpoBrush_[index] = value;
                OnPropertyChanged("TPOBrush" + (index + 1) + "Serialize");
                OnPropertyChanged("TPOBrush" + (index + 1));
            }
        }

        [Display(Name = "Letters 1", GroupName = "TPO", Order = 13, Description = "")]
        [XmlIgnore]
        public Brush TPOBrush1 {
            get { return tpoBrush_[0]; }
            set { SetTPOBrush(0, value); }
        }

        [Browsable(false)]
        public string TPOBrush1Serialize {
            get { return Serialize.BrushToString(TPOBrush1); }
            set {
                if (!string.Equals(TPOBrush1Serialize, value, StringComparison.Ordinal)) {
                    TPOBrush1 = Serialize.StringToBrush(value);
                }
            }
        }

        [Display(Name = "Letters 2", GroupName = "TPO", Order = 14, Description = "")]
        [XmlIgnore]
        public Brush TPOBrush2 {
            get { return tpoBrush_[1]; }
            set { SetTPOBrush(1, value); }
        }

        [Browsable(false)]
        public string TPOBrush2Serialize {
            get { return Serialize.BrushToString(TPOBrush2); }
            set {
                if (!string.Equals(TPOBrush2Serialize, value, StringComparison.Ordinal)) {
                    TPOBrush2 = Serialize.StringToBrush(value);
                }
            }
        }

        [Display(Name = "Letters 3", GroupName = "TPO", Order = 15, Description = "")]
        [XmlIgnore]
        public Brush TPOBrush3 {
            get { return tpoBrush_[2]; }
            set { SetTPOBrush(2, value); }
        }

        [Browsable(false)]
        public string TPOBrush3Serialize {
            get { return Serialize.BrushToString(TPOBrush3); }
            set {
                if (!string.Equals(TPOBrush3Serialize, value, StringComparison.Ordinal)) {
                    TPOBrush3 = Serialize.StringToBrush(value);
                }
            }
        }

        [Display(Name = "Letters 4", GroupName = "TPO", Order = 16, Description = "")]
        [XmlIgnore]
        public Brush TPOBrush4 {
            get { return tpoBrush_[3]; }
            set { SetTPOBrush(3, value); }
        }

        [Browsable(false)]
        public string TPOBrush4Serialize {
            get { return Serialize.BrushToString(TPOBrush4); }
            set {
                if (!string.Equals(TPOBrush4Serialize, value, StringComparison.Ordinal)) {
                    TPOBrush4 = Serialize.StringToBrush(value);
                }
            }
        }

        [Display(Name = "Letters 5", GroupName = "TPO", Order = 17, Description = "")]
        [XmlIgnore]
        public Brush TPOBrush5 {
            get { return tpoBrush_[4]; }
            set { SetTPOBrush(4, value); }
        }

        [Browsable(false)]
        public string TPOBrush5Serialize {
            get { return Serialize.BrushToString(TPOBrush5); }
            set {
                if (!string.Equals(TPOBrush5Serialize, value, StringComparison.Ordinal)) {
                    TPOBrush5 = Serialize.StringToBrush(value);
                }
            }
        }

        [Display(Name = "Letters 6", GroupName = "TPO", Order = 18, Description = "")]
        [XmlIgnore]
        public Brush TPOBrush6 {
            get { return tpoBrush_[5]; }
            set { SetTPOBrush(5, value); }
        }

        [Browsable(false)]
        public string TPOBrush6Serialize {
            get { return Serialize.BrushToString(TPOBrush6); }
            set {
                if (!string.Equals(TPOBrush6Serialize, value, StringComparison.Ordinal)) {
                    TPOBrush6 = Serialize.StringToBrush(value);
                }
            }
        }

        /////////////////////////////////
        // Stacked profile properties

        private ProfileType[] stackedShowProfileType_ = new ProfileType[] { ProfileType.None, ProfileType.None, ProfileType.None };

        [Browsable(false)]
        [XmlIgnore]
        public ProfileType[] StackedShowProfileType {
            get { return stackedShowProfileType_; }
        }

        private ProfileCreation[] stackedProfileCreation_ = new ProfileCreation[] { ProfileCreation.None, ProfileCreation.None, ProfileCreation.None };

        [Browsable(false)]
        [XmlIgnore]
        public ProfileCreation[] StackedProfileCreation {
            get { return stackedProfileCreation_; }
        }

        private int[] stackedCreationValue_ = new int[] { 1, 1, 1 };

        [Browsable(false)]
        [XmlIgnore]
        public int[] StackedCreationValue {
            get { return stackedCreationValue_; }
        }

        private ProfileMode[] stackedProfileMode_ = new ProfileMode[] { ProfileMode.Volume, ProfileMode.Volume, ProfileMode.Volume };

        [Browsable(false)]
        [XmlIgnore]
        public ProfileMode[] StackedProfileMode {
            get { return stackedProfileMode_; }
        }

        private ProfilePresentation[] stackedProfilePresentation_ = new ProfilePresentation[] { ProfilePresentation.Ladders, ProfilePresentation.Ladders, ProfilePresentation.Ladders };

        [Browsable(false)]
        [XmlIgnore]
        public ProfilePresentation[] StackedProfilePresentation {
            get { return stackedProfilePresentation_; }
        }

        private LevelMode[] stackedPOCVAHVALMode_ = new LevelMode[] { LevelMode.On, LevelMode.On, LevelMode.On };

        [Browsable(false)]
        [XmlIgnore]
        public LevelMode[] StackedPOCVAHVALMode {
            get { return stackedPOCVAHVALMode_; }
        }

        [Display(Name = "1: Profile type", GroupName = "Stacked profiles", Order = 0, Description = "")]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public ProfileType StackedShowProfileType1 {
            get { return stackedShowProfileType_[0]; }
            set {
                if (stackedShowProfileType_[0] != value) {
                    stackedShowProfileType_[0] = value;
                    OnPropertyChanged("StackedShowProfileType1");
                }
            }
        }

        [Display(Name = "1: Creation", GroupName = "Stacked profiles", Order = 1, Description = "")]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public ProfileCreation StackedProfileCreation1 {
            get { return stackedProfileCreation_[0]; }
            set {
                if (stackedProfileCreation_[0] != value) {
                    stackedProfileCreation_[0] = value;
                    OnPropertyChanged("StackedProfileCreation1");
                }
            }
        }

        [Display(Name = "1: Creation N", GroupName = "Stacked profiles", Order = 2, Description = "")]
        [Range(1, int.MaxValue)]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public int StackedCreationN1 {
            get { return stackedCreationValue_[0]; }
            set {
                if (stackedCreationValue_[0] != value) {
                    stackedCreationValue_[0] = value;
                    OnPropertyChanged("StackedCreationN1");
                }
            }
        }

        [Display(Name = "1: Mode", GroupName = "Stacked profiles", Order = 3, Description = "")]
        public ProfileMode StackedProfileMode1 {
            get { return stackedProfileMode_[0]; }
            set {
                if (stackedProfileMode_[0] != value) {
                    stackedProfileMode_[0] = value;
                    OnPropertyChanged("StackedProfileMode1");
                }
            }
        }

        [Display(Name = "1: Presentation", GroupName = "Stacked profiles", Order = 4, Description = "")]
        public ProfilePresentation StackedProfilePresentation1 {
            get { return stackedProfilePresentation_[0]; }
            set {
                if (stackedProfilePresentation_[0] != value) {
                    stackedProfilePresentation_[0] = value;
                    OnPropertyChanged("StackedProfilePresentation1");
                }
            }
        }

        [Display(Name = "1: POC, VAH/VAL", GroupName = "Stacked profiles", Order = 5, Description = "")]
        public LevelMode StackedPOCVAHVALMode1 {
            get { return stackedPOCVAHVALMode_[0]; }
            set {
                if (stackedPOCVAHVALMode_[0] != value) {
                    stackedPOCVAHVALMode_[0] = value;
                    OnPropertyChanged("StackedPOCVAHVALMode1");
                }
            }
        }

        private Stroke stackedPOCStroke1_ = new Stroke(Brushes.Goldenrod, 2);

        [Display(Name = "1: POC line", GroupName = "Stacked profiles", Order = 6, Description = "")]
        public Stroke StackedPOCStroke1 {
            get { return stackedPOCStroke1_; }
            set {
                if (!object.Equals(stackedPOCStroke1_, value)) {
                    stackedPOCStroke1_ = value;
                    OnPropertyChanged("StackedPOCStroke1");
                }
            }
        }

        private Stroke stackedVAHVALStroke1_ = new Stroke(Brushes.DodgerBlue, 1);

        [Display(Name = "1: VAH/VAL line", GroupName = "Stacked profiles", Order = 7, Description = "")]
        public Stroke StackedVAHVALStroke1 {
            get { return stackedVAHVALStroke1_; }
            set {
                if (!object.Equals(stackedVAHVALStroke1_, value)) {
                    stackedVAHVALStroke1_ = value;
                    OnPropertyChanged("StackedVAHVALStroke1");
                }
            }
        }

        [Display(Name = "2: Profile type", GroupName = "Stacked profiles", Order = 8, Description = "")]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public ProfileType StackedShowProfileType2 {
            get { return stackedShowProfileType_[1]; }
            set {
                if (stackedShowProfileType_[1] != value) {
                    stackedShowProfileType_[1] = value;
                    OnPropertyChanged("StackedShowProfileType2");
                }
            }
        }

        [Display(Name = "2: Creation", GroupName = "Stacked profiles", Order = 9, Description = "")]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public ProfileCreation StackedProfileCreation2 {
            get { return stackedProfileCreation_[1]; }
            set {
                if (stackedProfileCreation_[1] != value) {
                    stackedProfileCreation_[1] = value;
                    OnPropertyChanged("StackedProfileCreation2");
                }
            }
        }

        [Display(Name = "2: Creation N", GroupName = "Stacked profiles", Order = 10, Description = "")]
        [Range(1, int.MaxValue)]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public int StackedCreationN2 {
            get { return stackedCreationValue_[1]; }
            set {
                if (stackedCreationValue_[1] != value) {
                    stackedCreationValue_[1] = value;
                    OnPropertyChanged("StackedCreationN2");
                }
            }
        }

        [Display(Name = "2: Mode", GroupName = "Stacked profiles", Order = 11, Description = "")]
        public ProfileMode StackedProfileMode2 {
            get { return stackedProfileMode_[1]; }
            set {
                if (stackedProfileMode_[1] != value) {
                    stackedProfileMode_[1] = value;
                    OnPropertyChanged("StackedProfileMode2");
                }
            }
        }

        [Display(Name = "2: Presentation", GroupName = "Stacked profiles", Order = 12, Description = "")]
        public ProfilePresentation StackedProfilePresentation2 {
            get { return stackedProfilePresentation_[1]; }
            set {
                if (stackedProfilePresentation_[1] != value) {
                    stackedProfilePresentation_[1] = value;
                    OnPropertyChanged("StackedProfilePresentation2");
                }
            }
        }

        [Display(Name = "2: POC, VAH/VAL", GroupName = "Stacked profiles", Order = 13, Description = "")]
        public LevelMode StackedPOCVAHVALMode2 {
            get { return stackedPOCVAHVALMode_[1]; }
            set {
                if (stackedPOCVAHVALMode_[1] != value) {
                    stackedPOCVAHVALMode_[1] = value;
                    OnPropertyChanged("StackedPOCVAHVALMode2");
                }
            }
        }

        private Stroke stackedPOCStroke2_ = new Stroke(Brushes.Goldenrod, 2);

        [Display(Name = "2: POC line", GroupName = "Stacked profiles", Order = 14, Description = "")]
        public Stroke StackedPOCStroke2 {
            get { return stackedPOCStroke2_; }
            set {
                if (!object.Equals(stackedPOCStroke2_, value)) {
                    stackedPOCStroke2_ = value;
                    OnPropertyChanged("StackedPOCStroke2");
                }
            }
        }

        private Stroke stackedVAHVALStroke2_ = new Stroke(Brushes.DodgerBlue, 1);

        [Display(Name = "2: VAH/VAL line", GroupName = "Stacked profiles", Order = 15, Description = "")]
        public Stroke StackedVAHVALStroke2 {
            get { return stackedVAHVALStroke2_; }
            set {
                if (!object.Equals(stackedVAHVALStroke2_, value)) {
                    stackedVAHVALStroke2_ = value;
                    OnPropertyChanged("StackedVAHVALStroke2");
                }
            }
        }

        [Display(Name = "3: Profile type", GroupName = "Stacked profiles", Order = 16, Description = "")]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public ProfileType StackedShowProfileType3 {
            get { return stackedShowProfileType_[2]; }
            set {
                if (stackedShowProfileType_[2] != value) {
                    stackedShowProfileType_[2] = value;
                    OnPropertyChanged("StackedShowProfileType3");
                }
            }
        }

        [Display(Name = "3: Creation", GroupName = "Stacked profiles", Order = 17, Description = "")]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public ProfileCreation StackedProfileCreation3 {
            get { return stackedProfileCreation_[2]; }
            set {
                if (stackedProfileCreation_[2] != value) {
                    stackedProfileCreation_[2] = value;
                    OnPropertyChanged("StackedProfileCreation3");
                }
            }
        }

        [Display(Name = "3: Creation N", GroupName = "Stacked profiles", Order = 18, Description = "")]
        [Range(1, int.MaxValue)]
        [Model(Profile = ProfileModelAttribute.Stacked)]
        public int StackedCreationN3 {
            get { return stackedCreationValue_[2]; }
            set {
                if (stackedCreationValue_[2] != value) {
                    stackedCreationValue_[2] = value;
                    OnPropertyChanged("StackedCreationN3");
                }
            }
        }

        [Display(Name = "3: Mode", GroupName = "Stacked profiles", Order = 19, Description = "")]
        public ProfileMode StackedProfileMode3 {
            get { return stackedProfileMode_[2]; }
            set {
                if (stackedProfileMode_[2] != value) {
                    stackedProfileMode_[2] = value;
                    OnPropertyChanged("StackedProfileMode3");
                }
            }
        }

        [Display(Name = "3: Presentation", GroupName = "Stacked profiles", Order = 20, Description = "")]
        public ProfilePresentation StackedProfilePresentation3 {
            get { return stackedProfilePresentation_[2]; }
            set {
                if (stackedProfilePresentation_[2] != value) {
                    stackedProfilePresentation_[2] = value;
                    OnPropertyChanged("StackedProfilePresentation3");
                }
            }
        }

        [Display(Name = "3: POC, VAH/VAL", GroupName = "Stacked profiles", Order = 21, Description = "")]
        public LevelMode StackedPOCVAHVALMode3 {
            get { return stackedPOCVAHVALMode_[2]; }
            set {
                if (stackedPOCVAHVALMode_[2] != value) {
                    stackedPOCVAHVALMode_[2] = value;
                    OnPropertyChanged("StackedPOCVAHVALMode3");
                }
            }
        }

        private Stroke stackedPOCStroke3_ = new Stroke(Brushes.Goldenrod, 2);

        [Display(Name = "3: POC line", GroupName = "Stacked profiles", Order = 22, Description = "")]
        public Stroke StackedPOCStroke3 {
            get { return stackedPOCStroke3_; }
            set {
                if (!object.Equals(stackedPOCStroke3_, value)) {
                    stackedPOCStroke3_ = value;
                    OnPropertyChanged("StackedPOCStroke3");
                }
            }
        }

        private Stroke stackedVAHVALStroke3_ = new Stroke(Brushes.DodgerBlue, 1);

        [Display(Name = "3: VAH/VAL line", GroupName = "Stacked profiles", Order = 23, Description = "")]
        public Stroke StackedVAHVALStroke3 {
            get { return stackedVAHVALStroke3_; }
            set {
                if (!object.Equals(stackedVAHVALStroke3_, value)) {
                    stackedVAHVALStroke3_ = value;
                    OnPropertyChanged("StackedVAHVALStroke3");
                }
            }
        }

        private int stackedLeftMargin_ = 5;

        [Display(Name = "Left margin", GroupName = "Stacked profiles", Order = 24, Description = "")]
        [Range(0, int.MaxValue)]
        public int StackedLeftMargin {
            get { return stackedLeftMargin_; }
            set {
                if (stackedLeftMargin_ != value) {
                    stackedLeftMargin_ = value;
                    OnPropertyChanged("StackedLeftMargin");
                }
            }
        }

        private int stackedRightMargin_ = 5;

        [Display(Name = "Right margin", GroupName = "Stacked profiles", Order = 25, Description = "")]
        [Range(0, int.MaxValue)]
        public int StackedRightMargin {
            get { return stackedRightMargin_; }
            set {
                if (stackedRightMargin_ != value) {
                    stackedRightMargin_ = value;
                    OnPropertyChanged("StackedRightMargin");
                }
            }
        }

        private float stackedProfileDeltaWidthPercentage_ = 20f;

        [Display(Name = "Delta width, %", GroupName = "Stacked profiles", Order = 26, Description = "")]
        [Range(1, 100)]
        public float StackedProfileDeltaWidthPercentage {
            get { return stackedProfileDeltaWidthPercentage_; }
            set {
                if (stackedProfileDeltaWidthPercentage_ != value) {
                    stackedProfileDeltaWidthPercentage_ = value;
                    OnPropertyChanged("StackedProfileDeltaWidthPercentage");
                }
            }
        }

        private bool stackedShowLegend_ = true;

        [Display(Name = "Legend", GroupName = "Stacked profiles", Order = 27, Description = "")]
        public bool StackedShowLegend {
            get { return stackedShowLegend_; }
            set {
                if (stackedShowLegend_ != value) {
                    stackedShowLegend_ = value;
                    OnPropertyChanged("StackedShowLegend");
                }
            }
        }

        /////////////////////////////////
        // Other properties

        private KeyBase addProfileKey_ = KeyBase.LeftCtrl;

        /// <summary>
        /// Held down, a left click starts a custom profile.
        /// </summary>
        [Display(Name = "Add profile key", GroupName = "Profile", Order = 9, Description = "Hold this key and click to add a custom profile")]
        [XmlIgnore]
        public KeyBase AddProfileKey {
            get { return addProfileKey_; }
            set {
                if (addProfileKey_ != value) {
                    addProfileKey_ = value;
                    OnPropertyChanged("AddProfileKeySerialize");
                    OnPropertyChanged("AddProfileKey");
                }
            }
        }

        [Browsable(false)]
        public int AddProfileKeySerialize {
            get { return (int)AddProfileKey; }
            set {
                if (AddProfileKeySerialize != value) {
                    AddProfileKey = (KeyBase)value;
                }
            }
        }

        /// <summary>
        /// Kept between frames so that the MVC disposes the previous frame's TPO letter brushes
        /// when it makes new ones.
        /// </summary>
        private readonly SharpDX.Direct2D1.Brush[] tpoPeriodBrushesDx_ = new SharpDX.Direct2D1.Brush[6];

        public override void Initialize() {
            base.Initialize();
            indicatorMVC = new VolumeProfileMVC(this, SellLadderBrush, BuyLadderBrush);
        }

        /// <summary>
        /// Returning false states that there is no historical support without tick replay.
        /// </summary>
        public override bool NoTickReplayHistoricalSupport() {
            return false;
        }

        protected override void OnMarketDepth(MarketDepthEventArgs e) {
            OnMarketDepthExceptionWrapper(e);
        }

        public override void Render(ChartControl chartControl, ChartScale chartScale) {
            base.Render(chartControl, chartScale);
            // Nothing of this indicator is drawn unless the license check passes.
            if (CheckLicense(1)) {
                // The right margin is widened for the stacked profiles before the panel is read.
                ControlMargin(chartControl);

                ChartPanel chartPanel = GetChartPanel();

                VolumeProfileRenderArgs args = new VolumeProfileRenderArgs() {
                    Bounds = new System.Drawing.Rectangle(chartPanel.X, chartPanel.Y,
                                                          chartPanel.W - chartControl.Properties.BarMarginRight, chartPanel.H),
                    ChartPanelBounds = new System.Drawing.Rectangle(chartPanel.X, chartPanel.Y, chartPanel.W, chartPanel.H),
                    CanvasRight = GetCanvasRight(),
                    ChartRightMargin = ChartRightMargin,
                    FromIndex = ChartBars.FromIndex, FromIndexAdjusted = ChartBars.FromIndex,
                    ToIndex = ChartBars.ToIndex, ToIndexAdjusted = ChartBars.ToIndex,
                    Presentation = new Presentation() {
                        ChartControl = chartControl,
                        ChartScale = chartScale,
                        ChartPanel = chartPanel,
                        RenderTarget = RenderTarget
                    },
                    TPOPeriodBrushes = tpoPeriodBrushesDx_,
                    POCStroke = POCStroke,
                    VAHVALStroke = VAHVALStroke,
                    StackedPOCStrokes = new Stroke[] { StackedPOCStroke1, StackedPOCStroke2, StackedPOCStroke3 },
                    StackedVAHVALStrokes = new Stroke[] { StackedVAHVALStroke1, StackedVAHVALStroke2, StackedVAHVALStroke3 },
                    ColorRender = new ColorRenderArgs[1]
                };
                // Ask is the buy side and bid the sell side, as in the buy/sell ladders.
                args.ColorRender[0] = new ColorRenderArgs() {
                    BidBrush = SellLadderBrush, AskBrush = BuyLadderBrush,
                    BidExtremalBrush = SellLadderBrush, AskExtremalBrush = BuyLadderBrush,
                    MinAlpha = ProfileViewItemBase.MIN_ALPHA,
                    MaxAlpha = (byte)(ProfileViewItemBase.MAX_ALPHA * LaddersOpacity / 100)
                };

                IndicatorMVC.Render(args);
            }
        }

        /// <summary>
        /// Keeps ProfileRightMargin free on the right while a stacked profile is shown.
        /// </summary>
        public override ChartMargin GetCustomChartRightMargin(ChartControl chartControl) {
            bool stacked = false;
            for (int i = 0; i < VolumeProfileBaseMVC.STACKED_COUNT; i++) {
                stacked |= StackedProfileCreation[i] != ProfileCreation.None && StackedShowProfileType[i] != ProfileType.None;
            }
            return new ChartMargin { Min = stacked ? (int)ProfileRightMargin : 0, Max = 0 };
        }

        public override void RenderTargetChanged() {
            if (RenderTarget != null) {
                DisposeUnmanagedGraphics();
                CreateUnmanagedGraphics();
                // Strokes build their own Dx brushes from the target they are given.
                foreach (Stroke stroke in new Stroke[] { POCStroke, VAHVALStroke, VWAPStroke, Deviation1Stroke, Deviation2Stroke,
                                                         ProfileBorderStroke, DevelopingProfileBorderStroke,
                                                         StackedPOCStroke1, StackedPOCStroke2, StackedPOCStroke3,
                                                         StackedVAHVALStroke1, StackedVAHVALStroke2, StackedVAHVALStroke3 }) {
                    stroke.RenderTarget = RenderTarget;
                }
                IndicatorMVC?.RenderTargetChanged();
            }
        }

        protected override void CreateUnmanagedGraphics() {
            ladderBrushDx_ = LadderBrush.ToDxBrush(RenderTarget);
            vALadderBrushDx_ = VALadderBrush.ToDxBrush(RenderTarget);
            positiveDeltaBrushDx_ = PositiveDeltaBrush.ToDxBrush(RenderTarget);
            negativeDeltaBrushDx_ = NegativeDeltaBrush.ToDxBrush(RenderTarget);
            valuesBrushDx_ = ValuesBrush.ToDxBrush(RenderTarget);
            backgroundBrushDx_ = BackgroundBrush.ToDxBrush(RenderTarget);
            tPOOpenPeriodBrushDx_ = TPOOpenPeriodBrush.ToDxBrush(RenderTarget);
            tPOIBBrushDx_ = TPOIBBrush.ToDxBrush(RenderTarget);
            tPOPOCBrushDx_ = TPOPOCBrush.ToDxBrush(RenderTarget);
            tPOVABrushDx_ = TPOVABrush.ToDxBrush(RenderTarget);
        }

        protected override void DisposeUnmanagedGraphics() {
            // Fields are nulled after disposal so that a second dispose never touches a released brush.
            ladderBrushDx_?.Dispose();
            ladderBrushDx_ = null;
            vALadderBrushDx_?.Dispose();
            vALadderBrushDx_ = null;
            positiveDeltaBrushDx_?.Dispose();
            positiveDeltaBrushDx_ = null;
            negativeDeltaBrushDx_?.Dispose();
            negativeDeltaBrushDx_ = null;
            valuesBrushDx_?.Dispose();
            valuesBrushDx_ = null;
            backgroundBrushDx_?.Dispose();
            backgroundBrushDx_ = null;
            tPOOpenPeriodBrushDx_?.Dispose();
            tPOOpenPeriodBrushDx_ = null;
            tPOIBBrushDx_?.Dispose();
            tPOIBBrushDx_ = null;
            tPOPOCBrushDx_?.Dispose();
            tPOPOCBrushDx_ = null;
            tPOVABrushDx_?.Dispose();
            tPOVABrushDx_ = null;
            for (int i = 0; i < tpoPeriodBrushesDx_.Length; i++) {
                tpoPeriodBrushesDx_[i]?.Dispose();
                tpoPeriodBrushesDx_[i] = null;
            }
        }

        public override string IndicatorName() {
            return "mzVolumeProfile";
        }
    }
}
