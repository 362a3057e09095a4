/*
 * Holds the indicator's user settings: backing fields with defaults, and public properties that
 * Display attributes sort into the Common, Realtime DOM, Historical DOM, Liquidity migration,
 * Imbalance and Notifications groups. Each setter returns early when the value is equal, stores
 * the new value and raises OnPropertyChanged with the property name. WPF brushes are XmlIgnore and
 * each has a hidden string twin that converts through Serialize, so saved settings carry the
 * string form and either setter raises both names. A few setters clamp the value (MaxMarketDepth,
 * HistoryDepthBars) or push it into the live order book (MultipleMarketMaker). The lifecycle part
 * reads these values on each render and builds its DX brushes from the colors.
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

#endregion
namespace TelreVan.NT8 {
	public partial class mzMarketDepth {

		// Model

		private bool m_MultipleMarketMaker;

		/// <summary>
		/// Starts at 10 ticks; every later value passes through CheckMaxMarketDepth before it is
		/// stored.
		/// </summary>
		private int m_MaxMarketDepth = 10;

		/// <summary>
		/// The default of 2000 bars lies inside the 10..5000 window that the HistoryDepthBars
		/// setter clamps to.
		/// </summary>
		private int m_HistoryDepthBars = 2000;

		// Level II
		private NinjaTrader.Gui.Tools.SimpleFont m_VolumeTextFont = new NinjaTrader.Gui.Tools.SimpleFont() { Family = new System.Windows.Media.FontFamily("Arial"), Size = 10 };
		/// <summary>
		/// The realtime ladder text defaults to Arial 12, two points larger than the Arial 10
		/// historical volume font above it.
		/// </summary>
		private NinjaTrader.Gui.Tools.SimpleFont m_LevelIIVolumeTextFont = new NinjaTrader.Gui.Tools.SimpleFont() { Family = new System.Windows.Media.FontFamily("Arial"), Size = 12 };

		// Brushes

		private System.Windows.Media.Brush m_BidBaseBrush = System.Windows.Media.Brushes.Cyan;
		private System.Windows.Media.Brush m_AskBaseBrush = System.Windows.Media.Brushes.Fuchsia;
		/// <summary>
		/// Both extremal fills default to white, set apart from the cyan bid and fuchsia offer base
		/// colors.
		/// </summary>
		private System.Windows.Media.Brush m_BidAboveExpectedBrush = System.Windows.Media.Brushes.White;
		private System.Windows.Media.Brush m_AskAboveExpectedBrush = System.Windows.Media.Brushes.White;
		/// <summary>
		/// The bid and ask text brushes are passed to the MarketDepthMVC constructor, so the MVC
		/// receives whatever values they hold when Initialize runs.
		/// </summary>
		private System.Windows.Media.Brush m_BidVolumeTextBrush = System.Windows.Media.Brushes.Black;
		private System.Windows.Media.Brush m_AskVolumeTextBrush = System.Windows.Media.Brushes.Black;
		private System.Windows.Media.Brush m_BidAboveExpVolumeTextBrush= System.Windows.Media.Brushes.Black;
		private System.Windows.Media.Brush m_AskAboveExpVolumeTextBrush = System.Windows.Media.Brushes.Black;

		/// <summary>
		/// The Display attributes give the name, group and order shown in the property grid; Order
		/// sorts entries within the "Common" group.
		/// </summary>
		[Display(Name = "Multiple Market Maker", GroupName = "Common", Order = 0, Description = "Multiple Market Maker support for stock markets. Don't turn it on for futures via IQfeed!")]
		[Model]
		public bool MultipleMarketMaker {
			get { return m_MultipleMarketMaker; }
			set {
				// An equal value returns at once, so the order book is not touched and no change
				// is raised.
				if (m_MultipleMarketMaker == value) {
					return;
				}

				// Saved values arrive before Initialize creates the MVC, whose book then takes the flag.
				m_MultipleMarketMaker = value;
				// IndicatorMVC is cast to MarketDepthMVC, which is the type Initialize creates,
				// and the flag is applied to its OrderBook immediately.
				if (IndicatorMVC != null) {
					((MarketDepthMVC) IndicatorMVC).OrderBook.MultipleMarketMaker = value;
				}

				// Raised only after both the field and any live order book hold the new flag.
				OnPropertyChanged("MultipleMarketMaker");
			}
		}

		/// <summary>
		/// The grid limits input to 1..1000, the same ceiling as MAX_MARKETDEPTH; the setter still
		/// applies its own clamp.
		/// </summary>
		[Range(1, 1000)]
		[Display(Name = "Depth of market", GroupName = "Common", Order = 1, Description = "Depth of market in ticks")]
		[Model]
		public int MaxMarketDepth {
			get { return m_MaxMarketDepth; }
			set {
				// The comparison uses the raw input, before clamping: entering 1500 while 1000 is
				// stored still reaches the clamp, stores 1000 again and raises the change.
				if (m_MaxMarketDepth == value) {
					return;
				}

				// CheckMaxMarketDepth turns 0 into 1, caps values at 1000 and raises anything
				// below -1 to -1. So 0 gives 1, 25 stays 25, 1500 gives 1000 and -7 gives -1.
				m_MaxMarketDepth = CheckMaxMarketDepth(value);
				OnPropertyChanged("MaxMarketDepth");
			}
		}

		/// <summary>
		/// XmlIgnore keeps the brush object out of saved settings; BidBaseBrushSerializable below
		/// is the form that is saved and restored.
		/// </summary>
		[Display(Name = "Bid", GroupName = "Common", Order = 2, Description = "Bid color")]
		[XmlIgnore] public System.Windows.Media.Brush BidBaseBrush { 
			get { return m_BidBaseBrush;  }
			set {
				// The static object.Equals accepts null on either side without throwing.
				if (object.Equals(m_BidBaseBrush, value)) {
					return ;
				}

				m_BidBaseBrush = value;
				// Both names are raised so that anything bound to the brush or to its string form
				// refreshes.
				base.OnPropertyChanged("BidBaseBrushSerializable");
				base.OnPropertyChanged("BidBaseBrush");
			}
		}

		/// <summary>
		/// Browsable(false) hides the string twin from the grid, but it stays public so the XML
		/// serializer can read and write it.
		/// </summary>
		[Browsable(false)]
		public string BidBaseBrushSerializable {
			// The brush is converted each time the property is read; no string is cached.
			get { return Serialize.BrushToString(BidBaseBrush); }
			set {
				// The incoming text is compared ordinally with the current brush's serialized
				// form, so restoring a value equal to the brush in use builds no new brush.
				if (string.Equals(this.BidBaseBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				// The assignment goes through the BidBaseBrush property, not the field, so that
				// setter's equality check and its two notifications run; the next line then raises
				// the string name once more.
				BidBaseBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("BidBaseBrushSerializable");
			}
		}

		/// <summary>
		/// The offer color follows the same brush-and-string pattern as the bid color above.
		/// </summary>
		[Display(Name = "Offer", GroupName = "Common", Order = 3, Description = "Offer color")]
		[XmlIgnore] public System.Windows.Media.Brush AskBaseBrush {
			get { return m_AskBaseBrush; }
			set {
				// An equal brush leaves both the field and the DX copy that
				// CreateUnmanagedGraphics builds from it unchanged.
				if (object.Equals(m_AskBaseBrush, value)) {
					return;
				}

				m_AskBaseBrush = value;
				base.OnPropertyChanged("AskBaseBrushSerializable");
				base.OnPropertyChanged("AskBaseBrush");
			}
		}

		/// <summary>
		/// The saved string form of AskBaseBrush; it is converted on every read.
		/// </summary>
		[Browsable(false)]
		public string AskBaseBrushSerializable {
			get { return Serialize.BrushToString(AskBaseBrush); }
			set {
				if (string.Equals(this.AskBaseBrushSerializable, value, StringComparison.Ordinal)) {
					return;
				}

				// The property setter is used so that the change still goes through the equality
				// test and raises both names.
				AskBaseBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("AskBaseBrushSerializable");
			}
		}

		/// <summary>
		/// The extremal brushes go to Render as BidExtremalBrush and AskExtremalBrush, in both the
		/// realtime and the historical color args.
		/// </summary>
		[Display(Name = "Extremal Bid", GroupName = "Common", Order = 5, Description = "Bid color if volume is extremal")]
		[XmlIgnore] public System.Windows.Media.Brush BidAboveExpectedBrush {
			get { return m_BidAboveExpectedBrush; }
			set {
				if (object.Equals(m_BidAboveExpectedBrush, value)) {
					return ;
				}

				// CreateUnmanagedGraphics builds the DX extremal brush from this value, so drawing
				// picks up the new color when that method runs again.
				m_BidAboveExpectedBrush = value;
				base.OnPropertyChanged("BidAboveExpectedBrushSerializable");
				base.OnPropertyChanged("BidAboveExpectedBrush");
			}
		}

		/// <summary>
		/// The string twin carries the extremal bid color through saved settings.
		/// </summary>
		[Browsable(false)]
		public string BidAboveExpectedBrushSerializable {
			get { return Serialize.BrushToString(this.BidAboveExpectedBrush); }
			set {
				if (string.Equals(this.BidAboveExpectedBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				// A string that deserializes to a different brush goes through the brush setter's
				// own checks.
				BidAboveExpectedBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("BidAboveExpectedBrushSerializable");
			}
		}

		/// <summary>
		/// This is the offer counterpart of the extremal bid color, with the same storage and
		/// notification flow.
		/// </summary>
		[Display(Name = "Extremal Offer", GroupName = "Common", Order = 6, Description = "Offer color if volume is extremal")]
		[XmlIgnore] public System.Windows.Media.Brush AskAboveExpectedBrush {
			get { return m_AskAboveExpectedBrush; }
			set {
				if (object.Equals(m_AskAboveExpectedBrush, value)) {
					return ;
				}

				// The Render method places this brush in the AskExtremalBrush slot of both
				// ColorRenderArgs it builds.
				m_AskAboveExpectedBrush = value;
				base.OnPropertyChanged("AskAboveExpectedBrushSerializable");
				base.OnPropertyChanged("AskAboveExpectedBrush");
			}
		}

		/// <summary>
		/// The hidden, serializable form of AskAboveExpectedBrush.
		/// </summary>
		[Browsable(false)]
		public string AskAboveExpectedBrushSerializable {
			get { return Serialize.BrushToString(this.AskAboveExpectedBrush); }
			set {
				if (string.Equals(this.AskAboveExpectedBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				AskAboveExpectedBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("AskAboveExpectedBrushSerializable");
			}
		}

		/// <summary>
		/// The bid volume text color is one of the two text brushes passed to MarketDepthMVC when
		/// it is constructed.
		/// </summary>
		[Display(Name = "Bid text", GroupName = "Common", Order = 11, Description = "Bid volume text color")]
		[XmlIgnore] public System.Windows.Media.Brush BidVolumeTextBrush {
			get { return m_BidVolumeTextBrush;  }
			set {
				if (object.Equals(m_BidVolumeTextBrush, value)) {
					return;
				}

				// FreezeCustomBrushes freezes whatever brush this field holds, provided CanFreeze
				// allows it.
				m_BidVolumeTextBrush = value;
				base.OnPropertyChanged("BidVolumeTextBrushSerializable");
				base.OnPropertyChanged("BidVolumeTextBrush");
			}
		}

		/// <summary>
		/// The string form of the bid text color, used for saving and restoring it.
		/// </summary>
		[Browsable(false)]
		public string BidVolumeTextBrushSerializable {
			get { return Serialize.BrushToString(BidVolumeTextBrush); }
			set {
				if (string.Equals(this.BidVolumeTextBrushSerializable, value, StringComparison.Ordinal)) {
					return;
				}

				BidVolumeTextBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("BidVolumeTextBrushSerializable");
			}
		}
		
		/// <summary>
		/// The offer volume text color is the second brush passed to the MarketDepthMVC
		/// constructor.
		/// </summary>
		[Display(Name = "Offer text", GroupName = "Common", Order = 12, Description = "Offer volume text color")]
		[XmlIgnore] public System.Windows.Media.Brush AskVolumeTextBrush {
			get { return m_AskVolumeTextBrush;  }
			set {
				if (object.Equals(m_AskVolumeTextBrush, value)) {
					return;
				}

				// Both the brush name and the string-twin name are raised for every real change.
				m_AskVolumeTextBrush = value;
				base.OnPropertyChanged("AskVolumeTextBrushSerializable");
				base.OnPropertyChanged("AskVolumeTextBrush");
			}
		}
		
		/// <summary>
		/// The saved form of AskVolumeTextBrush, converted by Serialize on read and on write.
		/// </summary>
		[Browsable(false)]
		public string AskVolumeTextBrushSerializable {
			get { return Serialize.BrushToString(AskVolumeTextBrush); }
			set {
				if (string.Equals(this.AskVolumeTextBrushSerializable, value, StringComparison.Ordinal)) {
					return;
				}

				AskVolumeTextBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("AskVolumeTextBrushSerializable");
			}
		}
		
		
		
		/// <summary>
		/// The text color for extremal bid volumes; it is not passed to the MVC constructor, unlike
		/// the plain text brushes.
		/// </summary>
		[Display(Name = "Extremal Bid text", GroupName = "Common", Order = 13, Description = "Bid text color if volume is extremal")]
		[XmlIgnore] public System.Windows.Media.Brush BidAboveExpVolumeTextBrush {
			get { return m_BidAboveExpVolumeTextBrush;  }
			set {
				if (object.Equals(m_BidAboveExpVolumeTextBrush, value)) {
					return;
				}

				// This brush is frozen in FreezeCustomBrushes when it can be.
				m_BidAboveExpVolumeTextBrush = value;
				base.OnPropertyChanged("BidAboveExpVolumeTextBrushSerializable");
				base.OnPropertyChanged("BidAboveExpVolumeTextBrush");
			}
		}
		
		/// <summary>
		/// The serializable twin of BidAboveExpVolumeTextBrush.
		/// </summary>
		[Browsable(false)]
		public string BidAboveExpVolumeTextBrushSerializable {
			get { return Serialize.BrushToString(BidAboveExpVolumeTextBrush); }
			set {
				if (string.Equals(this.BidAboveExpVolumeTextBrushSerializable, value, StringComparison.Ordinal)) {
					return;
				}

				BidAboveExpVolumeTextBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("BidAboveExpVolumeTextBrushSerializable");
			}
		}
		
		/// <summary>
		/// The text color for extremal offer volumes, stored and notified like its bid counterpart.
		/// </summary>
		[Display(Name = "Extremal Offer text", GroupName = "Common", Order = 14, Description = "Offer text color if volume is extremal")]
		[XmlIgnore] public System.Windows.Media.Brush AskAboveExpVolumeTextBrush {
			get { return m_AskAboveExpVolumeTextBrush;  }
			set {
				if (object.Equals(m_AskAboveExpVolumeTextBrush, value)) {
					return;
				}

				// The string-twin name is raised first, then the brush name, matching the other
				// brush setters.
				m_AskAboveExpVolumeTextBrush = value;
				base.OnPropertyChanged("AskAboveExpVolumeTextBrushSerializable");
				base.OnPropertyChanged("AskAboveExpVolumeTextBrush");
			}
		}
		
		/// <summary>
		/// The serializable twin of AskAboveExpVolumeTextBrush.
		/// </summary>
		[Browsable(false)]
		public string AskAboveExpVolumeTextBrushSerializable {
			get { return Serialize.BrushToString(AskAboveExpVolumeTextBrush); }
			set {
				if (string.Equals(this.AskAboveExpVolumeTextBrushSerializable, value, StringComparison.Ordinal)) {
					return;
				}

				AskAboveExpVolumeTextBrush = Serialize.StringToBrush(value);
				base.OnPropertyChanged("AskAboveExpVolumeTextBrushSerializable");
			}
		}
		
		
		
		/// <summary>
		/// Ladder histogram and volume text are on by default; imbalance and cumulative lines start
		/// off.
		/// </summary>
		private bool m_ShowLevelIIHistogram = true;
		/// <summary>
		/// Each of these Stroke defaults is handed the current RenderTarget in RenderTargetChanged.
		/// </summary>
		NinjaTrader.Gui.Stroke m_LevelIILadderBorderStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Black);
		private bool m_ShowLevelIIVolumes = true;
		private bool m_CodeExtremeVolume;
		/// <summary>
		/// The realtime ladder defaults to Saturation coloring with preset 3, which Render reads as
		/// Helper.SaturationPreset[2].
		/// </summary>
		private ColorMode m_LevelIIColorMode = ColorMode.Saturation;
		private int m_LevelIISaturationPresetNumber = 3;
		/// <summary>
		/// The default ratio is 1.5, within the 0.01..100 range that the property allows.
		/// </summary>
		private float m_LevelIIImbalanceRatio = 1.5f;
		private bool m_ShowLevelIIImbalance;
		/// <summary>
		/// Both imbalance sides default to orange; DX copies of them are made in
		/// CreateUnmanagedGraphics.
		/// </summary>
		private System.Windows.Media.Brush m_LevelIIImbalanceBidBrush = System.Windows.Media.Brushes.Orange;
		private System.Windows.Media.Brush m_LevelIIImbalanceAskBrush = System.Windows.Media.Brushes.Orange;
		private bool m_ShowCumulativeLevelII;
		/// <summary>
		/// The cumulative lines default to green for bids and red for offers, both 2 px wide.
		/// </summary>
		NinjaTrader.Gui.Stroke m_LevelIICumulativeBidStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Green, 2);
		NinjaTrader.Gui.Stroke m_LevelIICumulativeAskStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Red, 2);
		/// <summary>
		/// These are the liquidity migration colors for added and removed volume on each side; all
		/// four are frozen in FreezeCustomBrushes when possible.
		/// </summary>
		private System.Windows.Media.Brush m_AddedAskVolumeBrush = System.Windows.Media.Brushes.Fuchsia;
		private System.Windows.Media.Brush m_AddedBidVolumeBrush = System.Windows.Media.Brushes.Aqua;
		private System.Windows.Media.Brush m_RemovedAskVolumeBrush = System.Windows.Media.Brushes.Yellow;
		private System.Windows.Media.Brush m_RemovedBidVolumeBrush = System.Windows.Media.Brushes.Green;
		
		// Level II
		[Display(Name = "Show histogram", GroupName = "Realtime DOM", Order = 1)]
		public bool ShowLevelIIHistogram {
			// This flag, with ShowLevelIIVolumes and ShowCumulativeLevelII, decides in
			// GetCustomChartRightMargin whether the chart reserves the ladder width;
			// ShowRealtimeOrderBook sets all three together.
			get { return m_ShowLevelIIHistogram;  }
			set {
				if (m_ShowLevelIIHistogram == value) {
					return ;
				}

				m_ShowLevelIIHistogram = value;
				OnPropertyChanged("ShowLevelIIHistogram");
			}
		}
		
		/// <summary>
		/// The border stroke gets the current render target in RenderTargetChanged, along with the
		/// other stroke settings.
		/// </summary>
		[Display(Name = "Histogram border", Order = 4, GroupName = "Realtime DOM")]
		public NinjaTrader.Gui.Stroke LevelIILadderBorderStroke {
			get { return m_LevelIILadderBorderStroke;  }
			set {
				if (object.Equals(m_LevelIILadderBorderStroke, value)) {
					return;
				}

				m_LevelIILadderBorderStroke = value;
				OnPropertyChanged("LevelIILadderBorderStroke");
			}
		}

		/// <summary>
		/// Turning this off, together with the histogram and the cumulative lines, drops the
		/// reserved right margin to 0.
		/// </summary>
		[Display(Name = "Show volumes", Order = 5, GroupName = "Realtime DOM")]
		public bool ShowLevelIIVolumes {
			get { return m_ShowLevelIIVolumes;  }
			set {
				if (m_ShowLevelIIVolumes == value) {
					return;
				}

				m_ShowLevelIIVolumes = value;
				OnPropertyChanged("ShowLevelIIVolumes");
			}
		}

		/// <summary>
		/// This font is separate from the historical VolumeTextSimpleFont; the two settings do not
		/// affect each other.
		/// </summary>
		[Display(Name = "Volume font", GroupName = "Realtime DOM", Order = 6, Description = "Volume text font")]
		public NinjaTrader.Gui.Tools.SimpleFont LevelIIVolumeTextSimpleFont {
			get { return m_LevelIIVolumeTextFont;  }
			set {
				if (object.Equals(m_LevelIIVolumeTextFont, value)) {
					return;
				}

				m_LevelIIVolumeTextFont = value;
				OnPropertyChanged("LevelIIVolumeTextSimpleFont");
			}
		}
		
		
	
		
		/// <summary>
		/// Render copies this flag into args.CodeExtremal at the MVC's REALTIME_DOM slot.
		/// </summary>
		[Display(Name="Code extremal", GroupName = "Realtime DOM", Order = 7, Description="Code extramal volumes by color")]
		public bool CodeExtremeVolume
		{
			get { return m_CodeExtremeVolume; }
			set { 
				if (m_CodeExtremeVolume == value)
				{
					return;
				}
					
				m_CodeExtremeVolume = value; 
				OnPropertyChanged("CodeExtremeVolume");
			}
		}
		
		

		/// <summary>
		/// Render passes this mode to Helper.GetColorFunctionDx to choose the realtime color
		/// function.
		/// </summary>
		[Display(Name = "Color mode", GroupName = "Realtime DOM", Order = 8)]
		public ColorMode LevelIIColorMode {
			get { return m_LevelIIColorMode;  }
			set {
				if (m_LevelIIColorMode == value) {
					return;
				}

				m_LevelIIColorMode = value;
				OnPropertyChanged("LevelIIColorMode");
			}
		}

		
		/// <summary>
		/// The grid keeps the value in 1..4, but the setter does not clamp it; Render subtracts 1
		/// to index Helper.SaturationPreset.
		/// </summary>
		[Range(1, 4)]
		[Display(Name = "Saturation preset", GroupName = "Realtime DOM", Order = 9)]
		[TypeConverter(typeof(SaturationPresetCollectionConverter))]
		public int LevelIISaturationPresetNumber {
			get { return m_LevelIISaturationPresetNumber; }
			set {
				if (m_LevelIISaturationPresetNumber == value) {
					return;
				}

				m_LevelIISaturationPresetNumber = value;
				OnPropertyChanged("LevelIISaturationPresetNumber");
			}
		}
		
		

		/// <summary>
		/// The float is compared exactly, so any different value counts as a change.
		/// </summary>
		[Range(0.01, 100.0)]
		[Display(Name = "Imbalance on Bid or Offer ratio", Order = 10, GroupName = "Realtime DOM")]
		public float LevelIIImbalanceRatio {
			get { return m_LevelIIImbalanceRatio; } 
			set {
				if (m_LevelIIImbalanceRatio == value) {
					return ;
				}

				m_LevelIIImbalanceRatio = value;
				OnPropertyChanged("LevelIIImbalanceRatio");
			} 
		}

		/// <summary>
		/// Shown or hidden independently of the Imbalance group settings further down.
		/// </summary>
		[Display(Name = "Show imbalance", Order = 11, GroupName = "Realtime DOM")]
		public bool ShowLevelIIImbalance {
			get { return m_ShowLevelIIImbalance; }
			set {
				if (m_ShowLevelIIImbalance == value) {
					return;
				}

				m_ShowLevelIIImbalance = value;
				OnPropertyChanged("ShowLevelIIImbalance");
			}
		}

		/// <summary>
		/// XmlIgnore applies here as on the other brushes; LevelIIImbalanceBidBrushSerializable
		/// carries the saved value.
		/// </summary>
		[XmlIgnore] [Display(Name = "Bid Imbalance", Order = 12, GroupName = "Realtime DOM")]
		public System.Windows.Media.Brush LevelIIImbalanceBidBrush { 
			get { return m_LevelIIImbalanceBidBrush; }
			set {
				if (object.Equals(value, m_LevelIIImbalanceBidBrush)) {
					return ;
				}

				// The DX bid imbalance brush exposed by LevelIIImbalanceBidBrushDx is rebuilt from
				// this value in CreateUnmanagedGraphics.
				m_LevelIIImbalanceBidBrush = value;
				OnPropertyChanged("LevelIIImbalanceBidBrushSerializable");
				OnPropertyChanged("LevelIIImbalanceBidBrush");
			}
		}

		[Browsable(false)]
		public string LevelIIImbalanceBidBrushSerializable {
			get { return Serialize.BrushToString(LevelIIImbalanceBidBrush); }
			set {
				// An ordinal comparison with the current serialized brush skips rebuilding an
				// identical color.
				if (string.Equals(LevelIIImbalanceBidBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				LevelIIImbalanceBidBrush = Serialize.StringToBrush(value);
				OnPropertyChanged("LevelIIImbalanceBidBrushSerializable");
			}
		}

		/// <summary>
		/// The offer imbalance color, handled the same way as the bid imbalance color.
		/// </summary>
		[XmlIgnore] [Display(Name = "Offer Imbalance", Order = 13, GroupName = "Realtime DOM")]
		public System.Windows.Media.Brush LevelIIImbalanceAskBrush { 
			get { return m_LevelIIImbalanceAskBrush; }
			set {
				if (object.Equals(value, m_LevelIIImbalanceAskBrush))
				{
					return ;
				}

				// It feeds LevelIIImbalanceAskBrushDx when the DX brushes are next created.
				m_LevelIIImbalanceAskBrush = value;
				OnPropertyChanged("LevelIIImbalanceAskBrushSerializable");
				OnPropertyChanged("LevelIIImbalanceAskBrush");
			}
		}

		[Browsable(false)]
		public string LevelIIImbalanceAskBrushSerializable {
			// The hidden string form of the offer imbalance color.
			get { return Serialize.BrushToString(LevelIIImbalanceAskBrush); }
			set {
				if (string.Equals(LevelIIImbalanceAskBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				LevelIIImbalanceAskBrush = Serialize.StringToBrush(value);
				OnPropertyChanged("LevelIIImbalanceAskBrushSerializable");
			}
		}

		/// <summary>
		/// This is the third of the flags that GetCustomChartRightMargin checks before it reserves
		/// the ladder width.
		/// </summary>
		[Display(Name = "Show cumulative", GroupName = "Realtime DOM", Order = 30)]
		public bool ShowCumulativeLevelII {
			get { return m_ShowCumulativeLevelII; }
			set {
				if (m_ShowCumulativeLevelII == value) {
					return ;
				}

				m_ShowCumulativeLevelII = value; 
				OnPropertyChanged("ShowCumulativeLevelII");
			}
		}

		/// <summary>
		/// The stroke for the cumulative bid line; its Brush is frozen in FreezeCustomBrushes.
		/// </summary>
		[Display(Name = "Cumulative Bid", Order = 31, GroupName = "Realtime DOM")]
		public NinjaTrader.Gui.Stroke LevelIICumulativeBidStroke {
			get { return m_LevelIICumulativeBidStroke; }
			set {
				if (object.Equals(m_LevelIICumulativeBidStroke, value)) {
					return ;
				}

				m_LevelIICumulativeBidStroke = value;
				OnPropertyChanged("LevelIICumulativeBidStroke");
			}
		}

		/// <summary>
		/// The stroke for the cumulative offer line, frozen and bound to the render target like the
		/// bid stroke.
		/// </summary>
		[Display(Name = "Cumulative Offer", Order = 32, GroupName = "Realtime DOM")]
		public NinjaTrader.Gui.Stroke LevelIICumulativeAskStroke { 
			get { return m_LevelIICumulativeAskStroke; }
			set {
				if (object.Equals(m_LevelIICumulativeAskStroke, value)) {
					return ;
				}

				m_LevelIICumulativeAskStroke = value;
				OnPropertyChanged("LevelIICumulativeAskStroke");
			}
		}
		

		/// <summary>
		/// The ladder width defaults to 200 px.
		/// </summary>
		private int m_LevelIIWidth = 200;

		/// <summary>
		/// The grid limits ladder width to 40..1900 px; the setter stores whatever value it
		/// receives.
		/// </summary>
		[Display(Name = "Ladders width, px", Order = 40, GroupName = "Realtime DOM")]
		[Range(40, 1900)]
		public int LevelIIWidth { 
			get { return m_LevelIIWidth; }
			set {
				if (m_LevelIIWidth == value) {
					return ;
				}

				m_LevelIIWidth = value; 
				OnPropertyChanged("LevelIIWidth");
			} 
		}

		/// <summary>
		/// Off by default; the property only stores the flag and raises the change.
		/// </summary>
		private bool m_LevelIIExtendLadders;
		[Display(Name = "Extend ladders", Order = 41, GroupName = "Realtime DOM")]
		public bool LevelIIExtendLadders {
			get { return m_LevelIIExtendLadders; } 
			set {
				if (m_LevelIIExtendLadders == value) {
					return; 
				}

				m_LevelIIExtendLadders = value; 
				OnPropertyChanged("LevelIIExtendLadders");
			}
		}

		/// <summary>
		/// Left and right margins both default to 5 px, with 0..1000 allowed by the grid.
		/// </summary>
		private int m_LevelIILeftMargin = 5;
		[Display(Name = "Left margin, px", Order = 42, GroupName = "Realtime DOM")]
		[Range(0, 1000)]
		public int LevelIILeftMargin { 
			get { return m_LevelIILeftMargin; } 
			set {
				if (m_LevelIILeftMargin == value) {
					return ;
				}

				m_LevelIILeftMargin = value; 
				OnPropertyChanged("LevelIILeftMargin");
			}
		}

		private int m_LevelIIRightMargin = 5;
		[Display(Name = "Right margin, px", Order = 43, GroupName = "Realtime DOM")]
		[Range(0, 1000)]
		public int LevelIIRightMargin {
			get { return m_LevelIIRightMargin; }
			set {
				if (m_LevelIIRightMargin == value) {
					return;
				}

				m_LevelIIRightMargin = value;
				OnPropertyChanged("LevelIIRightMargin");
			}
		}

		/// <summary>
		/// While this is on, Render calls ControlMargin on every pass before it reads the panel
		/// bounds.
		/// </summary>
		private bool m_LevelIIControlMargin = true;
		[Display(Name = "Control chart margin", GroupName = "Realtime DOM", Order = 44, Description = "Control chart minimal margin")]
		public bool LevelIIControlMargin { 
			get { return m_LevelIIControlMargin; }
			set {
				if (m_LevelIIControlMargin == value) {
					return;
				}

				m_LevelIIControlMargin = value;
				OnPropertyChanged("LevelIIControlMargin");
			}
		}

		// Historical DOM	

		private bool m_ShowHistoricalDOM = true;
		private bool m_HistoricalDOMCodeExtremeVolume;
		/// <summary>
		/// The historical book has its own color mode and saturation preset, separate from the
		/// realtime ones but with the same defaults.
		/// </summary>
		private ColorMode m_ColorMode = ColorMode.Saturation;
		private int m_SaturationPresetNumber = 3;
		/// <summary>
		/// Out-of-scope levels are held by default, and levels are not extended past the right
		/// margin.
		/// </summary>
		private bool m_HoldLevels = true;
		private int m_ExtendLevelsPx;
		private bool m_ShowVolumes;

		/// <summary>
		/// Historical DOM drawing is on by default.
		/// </summary>
		[Display(Name = "Show", GroupName = "Historical DOM", Order = 0)]
		public bool ShowHistoricalDOM {
			get { return m_ShowHistoricalDOM; }
			set {
				if (m_ShowHistoricalDOM == value) {
					return;
				}

				m_ShowHistoricalDOM = value;
				OnPropertyChanged("ShowHistoricalDOM");
			}
		}
		
		/// <summary>
		/// Values outside 10..5000 are clamped by the setter as well as blocked by the grid.
		/// </summary>
		[Display(Name = "History depth, bars", GroupName = "Historical DOM", Order = 1, Description = "History depth range is 10..5000. Use smaller values if you have performance issues on your machine.")]
		[Range(10 ,5000)]
		[Model]
		public int HistoryDepthBars {
			get { return m_HistoryDepthBars; }
			set {
				if (m_HistoryDepthBars == value) {
					return;
				}

				// For example, 20000 is stored as 5000 and 3 as 10; the equality test runs on the
				// unclamped input, so re-entering 20000 clamps and notifies again.
				m_HistoryDepthBars = Math.Max(10, Math.Min(5000, value)); 
				OnPropertyChanged("HistoryDepthBars");
			}
		}
		

		
		/// <summary>
		/// With no initializer, the default is the enum's zero value.
		/// </summary>
		private MarketDepthFilteringMode m_MarketDepthFilteringMode;
		[Display(Name = "Filtering mode", GroupName = "Historical DOM", Order = 2, Description = "Market depth filtering mode")]
		[Model]
		public MarketDepthFilteringMode MarketDepthFilteringMode {
			get { return m_MarketDepthFilteringMode; }
			set {
				if (m_MarketDepthFilteringMode == value) {
					return;
				}

				m_MarketDepthFilteringMode = value;
				OnPropertyChanged("MarketDepthFilteringMode");
			}
		}
		
		/// <summary>
		/// By default 55 % of volumes are displayed and the top 20 % count as extremal; both values
		/// are limited to 0..100.
		/// </summary>
		private int m_DisplayVolumePercentage = 55;
		[Model]
		[Range(0, 100)]
		[Display(Name="Display volume, %", GroupName = "Historical DOM", Order = 3, Description="Display only given % of volumes")]
		public int DisplayVolumePercentage {
			get { return m_DisplayVolumePercentage; } 
			set {
				if (m_DisplayVolumePercentage == value) {
					return;
				}
					
				m_DisplayVolumePercentage = value; 
				OnPropertyChanged("DisplayVolumePercentage");
			}
		}
		
		private int m_ExtremeVolumePercentage = 20;
		[Display(Name="Extreme volume, %", GroupName = "Historical DOM", Order = 4, Description="This % of volumes from bigger end treated as extremal" )]
		[Range(0, 100)]
		[Model]
		public int ExtremeVolumePercentage {
			get { return m_ExtremeVolumePercentage; }
			set {
				if (m_ExtremeVolumePercentage == value) {
					return;
				}
					
				m_ExtremeVolumePercentage = value; 
				OnPropertyChanged("ExtremeVolumePercentage");
			}
		}
		
		
		/// <summary>
		/// By default the display and extreme filters are 50 and 500 contracts; the grid requires
		/// at least 1 for each.
		/// </summary>
		private long m_DisplayVolume = 50;
		[Range(1, Int64.MaxValue)]
		[Display(Name = "Display volume, contracts", GroupName = "Historical DOM", Order = 5, Description = "Display volume filter in contracts")]
		[Model]
		public long DisplayVolume { 
			get { return m_DisplayVolume; } 
			set {
				if (m_DisplayVolume == value) {
					return ;
				}

				m_DisplayVolume = value; 
				OnPropertyChanged("DisplayVolume"); 
			}
		}
		
		/// <summary>
		/// Notify alerts only when a quote reaches both the ExtremeVolume and the DisplayVolume
		/// held by the MVC.
		/// </summary>
		private long m_ExtremeVolume = 500;
		[Range(1, Int64.MaxValue)]
		[Display(Name="Extreme volume, contracts", GroupName = "Historical DOM", Order = 6, Description="Extremal volume. Total quantity in limit orders in contracts on one level of DOM" )]
		[Model]
		public long ExtremeVolume { 
			get { return m_ExtremeVolume; }
			set {
				if (m_ExtremeVolume == value)
				{
					return;
				}
					
				m_ExtremeVolume = value; 
				OnPropertyChanged("ExtremeVolume");

			} 
		}
		
		
		
		
		/// <summary>
		/// Render copies this flag into args.CodeExtremal at the MVC's HISTORICAL_DOM slot.
		/// </summary>
		[Display(Name="Code extremal", GroupName = "Historical DOM", Order = 7, Description="Code extramal volumes by color")]
		public bool HistoricalDOMCodeExtremeVolume
		{
			get { return m_HistoricalDOMCodeExtremeVolume; }
			set { 
				if (m_HistoricalDOMCodeExtremeVolume == value)
				{
					return;
				}
					
				m_HistoricalDOMCodeExtremeVolume = value; 
				OnPropertyChanged("HistoricalDOMCodeExtremeVolume");
			}
		}
		
		
		/// <summary>
		/// The enum is XmlIgnore; ColorModeSerialize saves it as an int.
		/// </summary>
		[Display(Name = "Color mode", GroupName = "Historical DOM", Order = 8)]
		[XmlIgnore]
		public ColorMode ColorMode {
			get { return m_ColorMode;  }
			set {
				if (m_ColorMode == value) {
					return ;
				}

				m_ColorMode = value; 
				// The int twin's name is raised as well, so its view stays in step.
				OnPropertyChanged("ColorModeSerialize");
				OnPropertyChanged("ColorMode");
			}
		}
		
		[Browsable(false)]
		public int ColorModeSerialize {
			// The enum is read back as its underlying int value.
			get { return (int) ColorMode; }
			set {
				if (ColorModeSerialize == value) {
					return ;
				}

				// The saved int is cast straight back to ColorMode and assigned through the enum
				// setter.
				ColorMode = (ColorMode) value;
				OnPropertyChanged("ColorModeSerialize");
			}
		}
		
		
		/// <summary>
		/// The grid limits this to 1..4; Render reads
		/// Helper.SaturationPreset[SaturationPresetNumber - 1] for the historical args, so 3 reads
		/// entry 2.
		/// </summary>
		[Range(1, 4)]
		[TypeConverter(typeof(SaturationPresetCollectionConverter))]
		[Display(Name = "Saturation preset", GroupName = "Historical DOM", Order = 9)]
		public int SaturationPresetNumber {
			get { return m_SaturationPresetNumber; }
			set {
				if (m_SaturationPresetNumber == value)
					return;

				m_SaturationPresetNumber = value;
				OnPropertyChanged("SaturationPresetNumber");
			}
		}
		
		
		/// <summary>
		/// Holding out-of-scope levels is on by default.
		/// </summary>
		[Display(Name = "Hold levels", GroupName = "Historical DOM", Order = 10, Description = "Hold out of scope DOM levels")]
		public bool HoldLevels {
			get { return m_HoldLevels; } 
			set {
				if (m_HoldLevels == value) {
					return;
				}

				m_HoldLevels = value;
				OnPropertyChanged("HoldLevels");
			}
		}
		
		
		/// <summary>
		/// The grid allows 0..10000 px, and the default is 0.
		/// </summary>
		[Display(Name = "Extend levels, px", GroupName = "Historical DOM", Order = 11, Description = "Extend levels on right chart margin in pixels")]
		[Range(0, 10000)]
		public int ExtendLevelsPx {
			get { return m_ExtendLevelsPx; }
			set {
				if (m_ExtendLevelsPx == value) {
					return;
				}

				m_ExtendLevelsPx = value;
				OnPropertyChanged("ExtendLevelsPx");
			}
		}
		
		

		/// <summary>
		/// Off by default; it is a plain stored flag with change notification.
		/// </summary>
		private bool m_HoldHigherVolume;
		[Display(Name = "Hold higher volume", GroupName = "Historical DOM", Order = 12, Description="Hold higher volume in each cluster")]
		public bool HoldHigherVolume {
			get { return m_HoldHigherVolume; }
			set {
				if (m_HoldHigherVolume == value)
				{
					return;
				}
					
				m_HoldHigherVolume = value;
				OnPropertyChanged("HoldHigherVolume");
			}
		}

		/// <summary>
		/// This property is backed by showPopupInfo rather than an m_ field, and its equality test
		/// reads through the getter.
		/// </summary>
		[Display(Name = "Show popup info", GroupName = "Historical DOM", Order = 13, Description = "Show detailed popup info on mouse move over order book")]
		public bool ShowPopupInfo {
			get { return showPopupInfo; }
			set {
				if (ShowPopupInfo == value) {
					return ;
				}

				showPopupInfo = value;
				OnPropertyChanged("ShowPopupInfo");
			}
		}



		/// <summary>
		/// The historical volume text is hidden by default, and so are the max volumes below.
		/// </summary>
		[Display(Name = "Show volumes", GroupName = "Historical DOM", Order = 20)]
		public bool ShowVolumes {
			get { return m_ShowVolumes; } 
			set {
				if (m_ShowVolumes == value) {
					return ;
				}

				m_ShowVolumes = value; 
				OnPropertyChanged("ShowVolumes");
			}
		}

		private bool m_ShowMaxVolumes;
		[Display(Name = "Show max volumes", GroupName = "Historical DOM", Order = 21)]
		public bool ShowMaxVolumes { 
			get { return m_ShowMaxVolumes;  }
			set {
				if (m_ShowMaxVolumes == value) {
					return;
				}

				m_ShowMaxVolumes = value;
				OnPropertyChanged("ShowMaxVolumes");
			}
		}

		/// <summary>
		/// The historical volume font defaults to Arial 10.
		/// </summary>
		[Display(Name = "Volume font", GroupName = "Historical DOM", Order = 22, Description = "Volume text font")]
		public NinjaTrader.Gui.Tools.SimpleFont VolumeTextSimpleFont {
			get { return m_VolumeTextFont; }
			set {
				if (object.Equals(m_VolumeTextFont, value)) {
					return;
				}

				m_VolumeTextFont =  value; 
				OnPropertyChanged("VolumeTextSimpleFont");
			}
		}

		/// <summary>
		/// Liquidity migration starts hidden.
		/// </summary>
		private bool m_ShowLiquidityMigration;

		[Display(Name = "Show", GroupName = "Liquidity migration", Order = 1)]
		public bool ShowLiquidityMigration { 
			get { return m_ShowLiquidityMigration; }
			set {
				if (m_ShowLiquidityMigration == value) {
					return;
				}

				m_ShowLiquidityMigration = value;
				OnPropertyChanged("ShowLiquidityMigration");
			}
		}

		/// <summary>
		/// The added and removed volume filters both default to 20, with a minimum of 1 in the
		/// grid.
		/// </summary>
		private long m_AddedVolumeFilter = 20;
		[Display(Name = "Added volume filter", GroupName = "Liquidity migration", Order = 2)]
		[Range(1, Int64.MaxValue)]
		[Model]
		public long AddedVolumeFilter {
			get { return m_AddedVolumeFilter; }
			set {
				if (m_AddedVolumeFilter == value) {
					return;
				}

				m_AddedVolumeFilter = value; 
				OnPropertyChanged("AddedVolumeFilter");
			}
		}

		private long m_RemovedVolumeFilter = 20;
		[Display(Name = "Removed volume filter", GroupName = "Liquidity migration", Order = 3)]
		[Range(1, Int64.MaxValue)]
		[Model]
		public long RemovedVolumeFilter {
			get { return m_RemovedVolumeFilter; }
			set {
				if (m_RemovedVolumeFilter == value) {
					return;
				}

				m_RemovedVolumeFilter = value;
				OnPropertyChanged("RemovedVolumeFilter");
			}
		}

		/// <summary>
		/// The four migration colors follow the brush-and-string pattern used throughout this file.
		/// </summary>
		[Display(Name = "Added offer", GroupName = "Liquidity migration", Order = 4)]
		[XmlIgnore]
		public System.Windows.Media.Brush AddedAskVolumeBrush { 
			get { return m_AddedAskVolumeBrush;  }
			set {
				if (object.Equals(m_AddedAskVolumeBrush, value)) {
					return;
				}

				// Both names are raised so that the string twin refreshes together with the brush.
				m_AddedAskVolumeBrush = value;
				OnPropertyChanged("AddedAskVolumeBrushSerializable");
				OnPropertyChanged("AddedAskVolumeBrush");
			}
		}

		/// <summary>
		/// The saved form of the added offer color.
		/// </summary>
		[Browsable(false)]
		public string AddedAskVolumeBrushSerializable {
			get { return Serialize.BrushToString(AddedAskVolumeBrush); }
			set {
				if (string.Equals(AddedAskVolumeBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				AddedAskVolumeBrush = Serialize.StringToBrush(value);
				OnPropertyChanged("AddedAskVolumeBrushSerializable");
			}
		}

		/// <summary>
		/// The added bid color defaults to aqua.
		/// </summary>
		[Display(Name = "Added bid", GroupName = "Liquidity migration", Order = 5)]
		[XmlIgnore]
		public System.Windows.Media.Brush AddedBidVolumeBrush { 
			get { return m_AddedBidVolumeBrush;  }
			set {
				if (object.Equals(m_AddedBidVolumeBrush, value)) {
					return;
				}

				m_AddedBidVolumeBrush = value;
				OnPropertyChanged("AddedBidVolumeBrushSerializable");
				OnPropertyChanged("AddedBidVolumeBrush");
			}
		}

		/// <summary>
		/// The serializable twin of AddedBidVolumeBrush.
		/// </summary>
		[Browsable(false)]
		public string AddedBidVolumeBrushSerializable {
			get { return Serialize.BrushToString(AddedBidVolumeBrush); }
			set {
				if (string.Equals(AddedBidVolumeBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				AddedBidVolumeBrush = Serialize.StringToBrush(value);
				OnPropertyChanged("AddedBidVolumeBrushSerializable");
			}
		}

		/// <summary>
		/// The removed offer color defaults to yellow.
		/// </summary>
		[Display(Name = "Removed offer", GroupName = "Liquidity migration", Order = 6)]
		[XmlIgnore]
		public System.Windows.Media.Brush RemovedAskVolumeBrush {
			get { return m_RemovedAskVolumeBrush;  }
			set {
				if (object.Equals(m_RemovedAskVolumeBrush, value)) {
					return;
				}

				m_RemovedAskVolumeBrush = value;
				OnPropertyChanged("RemovedAskVolumeBrushSerializable");
				OnPropertyChanged("RemovedAskVolumeBrush");
			}
		}

		/// <summary>
		/// The serializable twin of RemovedAskVolumeBrush.
		/// </summary>
		[Browsable(false)]
		public string RemovedAskVolumeBrushSerializable {
			get { return Serialize.BrushToString(RemovedAskVolumeBrush); }
			set {
				if (string.Equals(RemovedAskVolumeBrushSerializable, value, StringComparison.Ordinal)) {
					return;
				}

				RemovedAskVolumeBrush = Serialize.StringToBrush(value);
				OnPropertyChanged("RemovedAskVolumeBrushSerializable");
			}
		}

		/// <summary>
		/// The removed bid color defaults to green.
		/// </summary>
		[Display(Name = "Removed bid", GroupName = "Liquidity migration", Order = 7)]
		[XmlIgnore]
		public System.Windows.Media.Brush RemovedBidVolumeBrush {
			get { return m_RemovedBidVolumeBrush;  }
			set {
				if (object.Equals(m_RemovedBidVolumeBrush, value)) {
					return;
				}

				m_RemovedBidVolumeBrush =  value; 
				OnPropertyChanged("RemovedBidVolumeBrushSerializable");
				OnPropertyChanged("RemovedBidVolumeBrush");
			}
		}

		/// <summary>
		/// The serializable twin of RemovedBidVolumeBrush.
		/// </summary>
		[Browsable(false)]
		public string RemovedBidVolumeBrushSerializable {
			get { return Serialize.BrushToString(RemovedBidVolumeBrush); }
			set {
				if (string.Equals(RemovedBidVolumeBrushSerializable, value, StringComparison.Ordinal)) {
					return;
				}

				RemovedBidVolumeBrush = Serialize.StringToBrush(value);
				OnPropertyChanged("RemovedBidVolumeBrushSerializable");
			}
		}

		/// <summary>
		/// The overall migration plot is off by default; when shown, it defaults to an offer-bid
		/// delta, cumulated and drawn as candles.
		/// </summary>
		private bool m_ShowOverallLiquidityMigration = false;
		[Display(Name = "Show overall", GroupName = "Liquidity migration", Order = 20)]
		public bool ShowOverallLiquidityMigration {
			get { return m_ShowOverallLiquidityMigration; }
			set {
				if (m_ShowOverallLiquidityMigration == value) {
					return;
				}

				m_ShowOverallLiquidityMigration = value;
				OnPropertyChanged("ShowOverallLiquidityMigration");
			}
		}

		private OverallLiquidityMigrationType m_OverallLiquidityMigrationType = OverallLiquidityMigrationType.OfferBidDelta;
		[Display(Name = "Overall type", GroupName = "Liquidity migration", Order = 21)]
		public OverallLiquidityMigrationType OverallLiquidityMigrationType {
			get { return m_OverallLiquidityMigrationType; }
			set {
				if (m_OverallLiquidityMigrationType == value) {
					return;
				}

				m_OverallLiquidityMigrationType = value;
				OnPropertyChanged("OverallLiquidityMigrationType");
			}
		}

		private bool m_OverallLiquidityMigrationCumulate = true;
		[Display(Name = "Cumulate", GroupName = "Liquidity migration", Order = 22)]
		public bool OverallLiquidityMigrationCumulate {
			get { return m_OverallLiquidityMigrationCumulate; }
			set {
				if (m_OverallLiquidityMigrationCumulate == value) {
					return;
				}

				m_OverallLiquidityMigrationCumulate = value;
				OnPropertyChanged("OverallLiquidityMigrationCumulate");
			}
		}

		private LiquidityMigrationPlot m_LiquidityMigrationPlot = LiquidityMigrationPlot.Candle;
		[Display(Name = "Plot", GroupName = "Liquidity migration", Order = 23)]
		public LiquidityMigrationPlot LiquidityMigrationPlot {
			get { return m_LiquidityMigrationPlot; }
			set {
				if (m_LiquidityMigrationPlot == value) {
					return;
				}

				m_LiquidityMigrationPlot =  value;
				OnPropertyChanged("LiquidityMigrationPlot");
			}
		}

		/// <summary>
		/// The Brush of this stroke is also the source for LiquidityMigrationPlotsUpBrushDx, which
		/// is built at a fixed value of 60.
		/// </summary>
		private NinjaTrader.Gui.Stroke m_LiquidityMigrationPlotsBidUpStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Green);
		[Display(Name = "Plot Bid/Up-candle", GroupName = "Liquidity migration", Order = 24)]
		public NinjaTrader.Gui.Stroke LiquidityMigrationPlotsBidUpStroke {
			get { return m_LiquidityMigrationPlotsBidUpStroke; }
			set {
				if (object.Equals(m_LiquidityMigrationPlotsBidUpStroke, value)) {
					return;
				}

				m_LiquidityMigrationPlotsBidUpStroke = value;
				OnPropertyChanged("LiquidityMigrationPlotsBidUpStroke");
			}
		}

		/// <summary>
		/// The Brush of this stroke is the source for LiquidityMigrationPlotsDownBrushDx, also
		/// built at a fixed value of 60.
		/// </summary>
		private NinjaTrader.Gui.Stroke m_LiquidityMigrationPlotsOfferDownStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Red);
		[Display(Name = "Plot Offer/Down-candle", GroupName = "Liquidity migration", Order = 25)]
		public NinjaTrader.Gui.Stroke LiquidityMigrationPlotsOfferDownStroke {
			get { return m_LiquidityMigrationPlotsOfferDownStroke; }
			set {
				if (object.Equals(m_LiquidityMigrationPlotsOfferDownStroke, value)) {
					return;
				}

				m_LiquidityMigrationPlotsOfferDownStroke = value;
				OnPropertyChanged("LiquidityMigrationPlotsOfferDownStroke");
			}
		}

		/// <summary>
		/// Plot height defaults to 140 px, with 10..1000 allowed by the grid.
		/// </summary>
		private int m_LiquidityMigrationPlotsHeightPx = 140;
		[Display(Name = "Plots height, px", GroupName = "Liquidity migration", Order = 26)]
		[Range(10, 1000)]
		public int LiquidityMigrationPlotsHeightPx {
			get { return m_LiquidityMigrationPlotsHeightPx; }
			set {
				if (m_LiquidityMigrationPlotsHeightPx == value) {
					return;
				}

				m_LiquidityMigrationPlotsHeightPx =  value; 
				OnPropertyChanged("LiquidityMigrationPlotsHeightPx");
			}
		}

		/// <summary>
		/// The plot background is on by default, black at 60 % opacity.
		/// </summary>
		private bool m_ShowLiquidityMigrationPlotsBackground = true;
		[Display(Name = "Plots background", GroupName = "Liquidity migration", Order = 30)]
		public bool ShowLiquidityMigrationPlotsBackground { 
			get { return m_ShowLiquidityMigrationPlotsBackground; }
			set {
				if (m_ShowLiquidityMigrationPlotsBackground == value) {
					return ;
				}

				m_ShowLiquidityMigrationPlotsBackground = value; 
				OnPropertyChanged("ShowLiquidityMigrationPlotsBackground");
			}
		}

		/// <summary>
		/// CreateUnmanagedGraphics combines this color with the opacity setting below to build
		/// LiquidityMigrationPlotsBackgroundBrushDx.
		/// </summary>
		private System.Windows.Media.Brush m_LiquidityMigrationPlotsBackgroundBrush = System.Windows.Media.Brushes.Black;
		[Display(Name = "Plots background color", GroupName = "Liquidity migration", Order = 31)]
		[XmlIgnore]
		public System.Windows.Media.Brush LiquidityMigrationPlotsBackgroundBrush {
			get { return m_LiquidityMigrationPlotsBackgroundBrush;  }
			set {
				if (object.Equals(m_LiquidityMigrationPlotsBackgroundBrush, value)) {
					return;
				}

				m_LiquidityMigrationPlotsBackgroundBrush =  value;
				OnPropertyChanged("LiquidityMigrationPlotsBackgroundBrushSerializable");
				OnPropertyChanged("LiquidityMigrationPlotsBackgroundBrush");
			}
		}

		/// <summary>
		/// The hidden string form of the plot background color.
		/// </summary>
		[Browsable(false)]
		public string LiquidityMigrationPlotsBackgroundBrushSerializable {
			get { return Serialize.BrushToString(LiquidityMigrationPlotsBackgroundBrush); }
			set {
				if (string.Equals(LiquidityMigrationPlotsBackgroundBrushSerializable, value, StringComparison.Ordinal)) {
					return ;
				}

				LiquidityMigrationPlotsBackgroundBrush = Serialize.StringToBrush(value);
				OnPropertyChanged("LiquidityMigrationPlotsBackgroundBrushSerializable");
			}
		}

		/// <summary>
		/// Passed to Helper.BrushDxByValue as a value on a 0..100 scale; for example, 60 sits at 60
		/// % of that range.
		/// </summary>
		private int m_LiquidityMigrationPlotsBackgroundBrushOpacity = 60;
		[Display(Name = "Plots background opacity, %", GroupName = "Liquidity migration", Order = 32)]
		[Range(0, 100)]
		public int LiquidityMigrationPlotsBackgroundBrushOpacity { 
			get { return m_LiquidityMigrationPlotsBackgroundBrushOpacity; }
			set {
				if (m_LiquidityMigrationPlotsBackgroundBrushOpacity == value) {
					return;
				}

				m_LiquidityMigrationPlotsBackgroundBrushOpacity =  value; 
				OnPropertyChanged("LiquidityMigrationPlotsBackgroundBrushOpacity");
			}
		}

		/// <summary>
		/// The imbalance display is on by default, with a 20 % threshold.
		/// </summary>
		private bool m_ShowImbalance = true;
		[Display(Name = "Show", GroupName = "Imbalance", Order = 1, Description = "Show Imbalance between bids and offers in DOM")]
		public bool ShowImbalance {
			get { return m_ShowImbalance; }
			set {
				if (m_ShowImbalance == value) {
					return ;
				}

				m_ShowImbalance = value; 
				OnPropertyChanged("ShowImbalance");
			}
		}

		/// <summary>
		/// The lower bound of 0.01 keeps the percentage above zero.
		/// </summary>
		private double m_ImbalancePercentage = 20;
		[Display(Name = "Imbalance, %", GroupName = "Imbalance", Order = 2, Description = "Imbalance percantage between bids and offers to display")]
		[Range(0.01, Double.MaxValue)]
		public double ImbalancePercentage {
			get { return m_ImbalancePercentage; }
			set {
				if (m_ImbalancePercentage == value) {
					return;
				}

				m_ImbalancePercentage = value;
				OnPropertyChanged("ImbalancePercentage");
			}
		}

		/// <summary>
		/// Bid and offer imbalance strokes default to yellow and the no-imbalance stroke to gray;
		/// all three get the render target in RenderTargetChanged.
		/// </summary>
		private NinjaTrader.Gui.Stroke m_BidImbalanceStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Yellow);
		[Display(Name = "Bid imbalance", GroupName = "Imbalance", Order = 3)]
		public NinjaTrader.Gui.Stroke BidImbalanceStroke {
			get { return m_BidImbalanceStroke; }
			set {
				if (object.Equals(m_BidImbalanceStroke, value)) {
					return;
				}
				
				m_BidImbalanceStroke = value; 
				OnPropertyChanged("BidImbalanceStroke");
			}
		}

		private NinjaTrader.Gui.Stroke m_AskImbalanceStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Yellow);
		[Display(Name = "Offer imbalance", GroupName = "Imbalance", Order = 4)]
		public NinjaTrader.Gui.Stroke AskImbalanceStroke {
			get { return m_AskImbalanceStroke; }
			set {
				if (object.Equals(m_AskImbalanceStroke, value)) {
					return;
				}

				m_AskImbalanceStroke = value;
				OnPropertyChanged("AskImbalanceStroke");
			}
		}

		private NinjaTrader.Gui.Stroke m_NoImbalanceStroke = new NinjaTrader.Gui.Stroke(System.Windows.Media.Brushes.Gray);
		[Display(Name = "No imbalance", GroupName = "Imbalance", Order = 5)]
		public NinjaTrader.Gui.Stroke NoImbalanceStroke {
			get { return m_NoImbalanceStroke; }
			set {
				if (object.Equals(m_NoImbalanceStroke, value)) {
					return;
				}

				m_NoImbalanceStroke = value;
				OnPropertyChanged("NoImbalanceStroke");
			}
		}

		/// <summary>
		/// Alerts are off by default; when on, Notify also needs a non-empty sound name.
		/// </summary>
		private bool m_UseAboveExpectedAlert;
		[Display(Name = "Extreme alert", GroupName = "Notifications", Order = 1, Description = "Use extreme volume alert")]
		public bool UseAboveExpectedAlert {
			get { return m_UseAboveExpectedAlert; }
			set {
				if (m_UseAboveExpectedAlert == value) {
					return;
				}

				m_UseAboveExpectedAlert = value;
				OnPropertyChanged("UseAboveExpectedAlert");
			}
		}

		/// <summary>
		/// A bare file name, which Notify joins to the install folder's sounds directory.
		/// </summary>
		private string m_AboveExpectedAlert = "ding.wav";
		[Display(Name = "Extreme sound", GroupName = "Notifications", Order = 2, Description = "Use extreme volume alert")]
		public string AboveExpectedAlert {
			get { return m_AboveExpectedAlert; }
			set {
				if (string.Equals(m_AboveExpectedAlert, value, StringComparison.Ordinal)) {
					return;
				}

				m_AboveExpectedAlert = value;
				OnPropertyChanged("AboveExpectedAlert"); 
			}
		}

		/// <summary>
		/// This overrides the base setting with a default of true, and Browsable(true) shows it in
		/// the property grid.
		/// </summary>
		private bool m_OptimizeRenderPerformance = true;
		[Browsable(true)]
		public override bool OptimizeRenderPerformance {
			get { return m_OptimizeRenderPerformance; }
			set {
				if (m_OptimizeRenderPerformance == value) {
					return;
				}

				m_OptimizeRenderPerformance = value;
				OnPropertyChanged("OptimizeRenderPerformance");
			}
		}

		/// <summary>
		/// The render time limit defaults to 120 ms and is exposed in the grid like the setting
		/// above.
		/// </summary>
		private int m_MaximalRenderMs = 120;
		[Browsable(true)]
		public override int MaximalRenderMs {
			get { return m_MaximalRenderMs; }
			set {
				if (m_MaximalRenderMs == value) {
					return;
				}

				m_MaximalRenderMs = value;
				OnPropertyChanged("MaximalRenderMs");
			}
		}
	}
}
