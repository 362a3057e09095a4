/*
 * Holds the footprint chart's view class, plus a small assertion helper, two integer choice lists,
 * a level alert settings window and an abstract indicator base that stores level settings and
 * creates levels. The view computes its scaled bounds once, on the first PrepareViewModel call
 * that finds a chart panel and chart control. On every Render it rebuilds its DirectWrite text
 * formats from the indicator's current settings and passes them into the render args. It also
 * creates the zone brushes for that frame, draws through the base class, then disposes those
 * brushes. Dispose releases the text formats the view owns.
 */
namespace TelreVan.NT8
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using NinjaTrader.Gui.Chart;

  public class FootprintMVC : FootprintBaseMVC
  {

    /// <summary>
    /// Two slots, indexed 0 and 1; RefreshView replaces each one, passing the slot index to the
    /// FootprintTextFormats constructor, and Dispose releases them.
    /// </summary>
    private FootprintTextFormats[] footprintTextFormats = new FootprintTextFormats[2];
    /// <summary>
    /// Rebuilt only while AutoscaleValues is off, so a slot stays null if autoscaling was on at
    /// every refresh.
    /// </summary>
    private SharpDX.DirectWrite.TextFormat[] barStatisticsTextFormats = new SharpDX.DirectWrite.TextFormat[2];
    private SharpDX.DirectWrite.TextFormat gridStatisticTextFormat;
    private SharpDX.DirectWrite.TextFormat gridStatisticLegendTextFormat;
    /// <summary>
    /// True until PrepareViewModel finds both the chart panel and the chart control; after that the
    /// bounds are not recomputed by this class.
    /// </summary>
    private bool boundsPending;

    public FootprintMVC(IFootprintIndicator Indicator, Brush bidBrush, Brush askBrush) : base(Indicator)
    {
      // Makes the first usable PrepareViewModel call compute the bounds.
      this.boundsPending = true;

      // The view passes itself as the third argument and null as the second.
      this.FootprintBars = new FootprintBars(Indicator, null, this);
      this.BidBrush      = bidBrush;
      this.AskBrush      = askBrush;
    }

    public override void Dispose()
    {
      // Each slot is disposed and then set to null, so a later pass does not dispose the same
      // object twice.
      for (int i = 0; i < this.footprintTextFormats.Length; i++)
      {
        FootprintTextFormats textFormat = this.footprintTextFormats[i];

        if (textFormat != null) textFormat.Dispose();

        this.footprintTextFormats[i] = null;
      }

      for (int i = 0; i < this.barStatisticsTextFormats.Length; i++)
      {
        SharpDX.DirectWrite.TextFormat textFormat = this.barStatisticsTextFormats[i];

        if (textFormat != null) textFormat.Dispose();

        this.barStatisticsTextFormats[i] = null;
      }

      if (this.gridStatisticTextFormat != null)
        this.gridStatisticTextFormat.Dispose();

      if (this.gridStatisticLegendTextFormat != null)
        this.gridStatisticLegendTextFormat.Dispose();

      // Base disposal runs last, after every text format owned here has been released.
      base.Dispose();
    }

    public override void PrepareViewModel()
    {
      base.PrepareViewModel();

      // The bounds work below runs at most once, because the flag is cleared only after it
      // succeeds.
      if (this.boundsPending)
      {
        mzFootprint Indicator   = (mzFootprint)this.Indicator;
        ChartPanel ChartPanel   = Indicator.GetChartPanel();
        ChartControl ChartControl = Indicator.GetChartControl();

        // Either can be null before the indicator is attached to a chart; the flag then stays set,
        // and the next call tries again.
        if (ChartPanel != null && ChartControl != null)
        {
          // The width leaves out the right bar margin; for example, a panel with W 800 and
          // BarMarginRight 8 gives a bounds width of 792.
          FootprintRenderArgs renderArgs = new FootprintRenderArgs(Indicator)
          {
            Bounds = new System.Drawing.Rectangle(ChartPanel.X, ChartPanel.Y, ChartPanel.W - ChartControl.Properties.BarMarginRight, ChartPanel.H)
          };

          // PrepareRenderArgs runs before CalculateScaledBounds reads renderArgs.ChartBars, and
          // the grid's bounds are computed from the same args before its scaled bounds.
          this.FootprintBars.PrepareRenderArgs(renderArgs);
          this.FootprintBars.CalculateScaledBounds(renderArgs.ChartBars);
          this.FootprintBars.StatisticGrid.CalcBounds(renderArgs);
          this.FootprintBars.StatisticGrid.CalculateScaledBounds(null);

          this.boundsPending = false;
        }
      }
    }

    /// <summary>
    /// Rebuilds every text format from the current indicator settings and disposes each old format
    /// before replacing it. Render calls this first, so a changed font or alignment shows up on the
    /// next frame.
    /// </summary>
    public override void RefreshView()
    {
      for (int index = 0; index < this.footprintTextFormats.Length; ++index)
      {
        if (this.footprintTextFormats[index] != null)
          this.footprintTextFormats[index].Dispose();
        this.footprintTextFormats[index] = new FootprintTextFormats((mzFootprint) this.Indicator, index);
      }

      // While autoscaling is on, the bar statistics formats are left as they are.
      if (!((mzFootprint) this.Indicator).AutoscaleValues)
      {
        for (int index = 0; index < this.barStatisticsTextFormats.Length; ++index)
        {
          if (this.barStatisticsTextFormats[index] != null)
            this.barStatisticsTextFormats[index].Dispose();

          this.barStatisticsTextFormats[index] = ((mzFootprint) this.Indicator).StatisticsSimpleFont.ToDirectWriteTextFormat();
          // Leading and Near anchor the text at the top-left of its layout box.
          this.barStatisticsTextFormats[index].TextAlignment = SharpDX.DirectWrite.TextAlignment.Leading;
          this.barStatisticsTextFormats[index].ParagraphAlignment = SharpDX.DirectWrite.ParagraphAlignment.Near;
        }
      }

      // The grid format follows the same rule, using the grid's own autoscale setting.
      if (!((mzFootprint) this.Indicator).StatisticGridAutoscaleValues)
      {
        if (this.gridStatisticTextFormat != null) this.gridStatisticTextFormat.Dispose();

        this.gridStatisticTextFormat                   = ((mzFootprint) this.Indicator).StatisticGridSimpleFont.ToDirectWriteTextFormat();
        // The horizontal alignment is taken from the StatisticGridAlignValues setting and
        // converted through Helper.
        this.gridStatisticTextFormat.TextAlignment     = Helper.NinjaCellTextAlignmentToSharpDXTextAlignment(((mzFootprint) this.Indicator).StatisticGridAlignValues);
        this.gridStatisticTextFormat.ParagraphAlignment= SharpDX.DirectWrite.ParagraphAlignment.Near;
      }

      // The legend format is rebuilt on every refresh, whatever the autoscale settings are.
      if (this.gridStatisticLegendTextFormat != null) this.gridStatisticLegendTextFormat.Dispose();

      // Uses the first family name of the grid font at a fixed size of 12, not the font's own
      // size; First throws if the family has no names.
      this.gridStatisticLegendTextFormat = new SharpDX.DirectWrite.TextFormat(NinjaTrader.Core.Globals.DirectWriteFactory, ((mzFootprint) this.Indicator).StatisticGridSimpleFont.Family.FamilyNames.First<KeyValuePair<System.Windows.Markup.XmlLanguage, string>>().Value, 12f);

      this.gridStatisticLegendTextFormat.TextAlignment     = SharpDX.DirectWrite.TextAlignment.Leading;
      this.gridStatisticLegendTextFormat.ParagraphAlignment= SharpDX.DirectWrite.ParagraphAlignment.Near;
    }

    /// <summary>
    /// Sets bar and candle outline brushes to Transparent when ShowBarMarker is on, and to null
    /// otherwise. When last is true only index 0 is written; otherwise one entry is written for
    /// each chart bar.
    /// </summary>
    public void UpdateBarBrush(bool last)
    {
      // All five chart objects must exist and there must be at least one bar, or nothing is
      // written.
      if (((CoreIndicator) this.Indicator).__ChartControl != null && ((CoreIndicator) this.Indicator).__ChartBars != null && ((CoreIndicator) this.Indicator).__ChartBars.Count > 0 && ((CoreIndicator) this.Indicator).__BarBrushes != null && ((CoreIndicator) this.Indicator).__CandleOutlineBrushes != null)
      {
        Brush brush = ((mzFootprint) this.Indicator).ShowBarMarker ? System.Windows.Media.Brushes.Transparent : (Brush) null;
        // Any exception raised while writing the brush series is swallowed, so this method does
        // not throw from here.
        try
        {
          // For example, with 500 chart bars, last false writes indexes 0 to 499, while last true
          // writes only index 0.
          int barCount = last ? 1 : ((CoreIndicator) this.Indicator).__ChartBars.Count;
          for (int index = 0; index < barCount; ++index)
          {
            ((CoreIndicator) this.Indicator).__BarBrushes[index] = brush;
            ((CoreIndicator) this.Indicator).__CandleOutlineBrushes[index] = brush;
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// The order matters: refresh the formats, hand them and this frame's zone brushes to the args,
    /// draw in base.Render, then dispose the brushes.
    /// </summary>
    public override void Render(RenderArgs e)
    {
      // Runs on every frame, so the formats always match the current settings.
      this.RefreshView();

      ((FootprintRenderArgs) e).FootprintTextFormats = this.footprintTextFormats;
      ((FootprintRenderArgs) e).BarStatisticsTextFormat = this.barStatisticsTextFormats;
      ((FootprintRenderArgs) e).GridStatisticTextFormat = this.gridStatisticTextFormat;
      ((FootprintRenderArgs) e).GridStatisticLegengTextFormat = this.gridStatisticLegendTextFormat;

      // Zone brushes are device brushes built on this frame's render target, with the configured
      // zone opacity.
      if (((mzFootprint) this.Indicator).ShowImbalanceSRZones)
      {
        ((FootprintRenderArgs) e).AskZoneBrushDx[BaseFootprintRenderArgs.IMBALANCE_ZONE] = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzFootprint)this.Indicator).AskImbalanceBrush, 0.0f, 100L, (long)((mzFootprint)this.Indicator).ImbalanceSRZoneOpacity);
        ((FootprintRenderArgs) e).BidZoneBrushDx[BaseFootprintRenderArgs.IMBALANCE_ZONE] = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzFootprint)this.Indicator).BidImbalanceBrush, 0.0f, 100L, (long)((mzFootprint)this.Indicator).ImbalanceSRZoneOpacity);
      }

      // The absorption zone brushes use the absorption stroke brushes as shown: the ask zone takes
      // the bid stroke and the bid zone takes the ask stroke.
      if (((mzFootprint) this.Indicator).ShowAbsorptionSRZones)
      {
        ((FootprintRenderArgs) e).AskZoneBrushDx[BaseFootprintRenderArgs.ABSORPTION_ZONE] = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzFootprint)this.Indicator).BidAbsorptionStroke.Brush, 0.0f, 100L, (long)((mzFootprint)this.Indicator).AbsorptionSRZoneOpacity);
        ((FootprintRenderArgs) e).BidZoneBrushDx[BaseFootprintRenderArgs.ABSORPTION_ZONE] = Helper.BrushDxByValue(e.Presentation.RenderTarget, ((mzFootprint)this.Indicator).AskAbsorptionStroke.Brush, 0.0f, 100L, (long)((mzFootprint)this.Indicator).AbsorptionSRZoneOpacity);
      }

      // The zone brushes must stay alive until base drawing returns, and they are released right
      // after.
      base.Render(e);

      ((FootprintRenderArgs) e).AskZoneBrushDx[BaseFootprintRenderArgs.IMBALANCE_ZONE]?.Dispose();
      ((FootprintRenderArgs) e).BidZoneBrushDx[BaseFootprintRenderArgs.IMBALANCE_ZONE]?.Dispose();
      ((FootprintRenderArgs) e).AskZoneBrushDx[BaseFootprintRenderArgs.ABSORPTION_ZONE]?.Dispose();
      ((FootprintRenderArgs) e).BidZoneBrushDx[BaseFootprintRenderArgs.ABSORPTION_ZONE]?.Dispose();
    }

    /// <summary>
    /// Sets the indicator's value range from the footprint's scaled top and bottom. When autoscaled
    /// bars and the statistic grid are both on, the bottom is lowered by the grid's scaled height.
    /// For example, bottom 100 with grid top 5 and grid bottom 2 gives MinValue 97.
    /// </summary>
    public void CalculateMinMax()
    {
      double gridopposite = 0.0;

      if (((mzFootprint) this.Indicator).AutoscaleBars && ((mzFootprint) this.Indicator).StatisticGridShow)
        gridopposite = this.FootprintBars.StatisticGrid.TopOnScale - this.FootprintBars.StatisticGrid.BottomOnScale;

      ((mzFootprint) this.Indicator).MinValue = this.FootprintBars.BottomOnScale - gridopposite;
      ((mzFootprint) this.Indicator).MaxValue = this.FootprintBars.TopOnScale;
    }

    /// <summary>
    /// Creates the settings window lazily, and only once.
    /// </summary>
    public override void CreateSettingsForm()
    {
      if (this.SettingsForm == null)
        this.SettingsForm = new SettingsWindow(this.Indicator);
    }

    /// <summary>
    /// Converts the event object to a point through Helper, using the indicator as the chart host.
    /// </summary>
    public override System.Drawing.Point GetPosition(object e)
    {
      return Helper.GetPosition(e, (IChartHost) this.Indicator);
    }

    public System.Windows.Media.Brush BidBrush { get; set; }
    public System.Windows.Media.Brush AskBrush { get; set; }

    /// <summary>
    /// Turns x into the level's stop time, kept at least one bar space to the right of the level's
    /// start. For example, startX 300, x 302 and a bar space of 10 give 310. If that point lies
    /// past the canvas right edge minus the right margin, the result is DateTime.MaxValue.
    /// </summary>
    protected override DateTime CalcLevelStopTime(LevelBase level, int x)
    {
      int startX = Indicator.GetXByTime((level as ContinuousLevel).StartTime);
      int distance = Math.Max(x - startX, (int) this.Indicator.GetBarSpace());

      return startX + distance <= Indicator.GetCanvasRight() - Indicator.ChartRightMargin ? this.Indicator.GetTimeByX(startX + distance) : DateTime.MaxValue;
    }
  }
}
namespace TelreVan.NT8
{
  using System;

  /// <summary>
  /// A failed assertion is not thrown here; it is handed to the indicator's terminate handler, with
  /// "Assertion failed: " put in front of the message.
  /// </summary>
  public static class Debug
  {
    public static void Assert(bool assertion, string message, IIndicator indicator)
    {
      if (!assertion)
      {
        // Nothing happens when the assertion holds, so callers can call this on every pass.
        indicator.HandleThrowExceptionAndTerminate(new Exception("Assertion failed: " + message));
      }
    }
  }
}
namespace TelreVan.NT8
{
  using System.Collections;

  /// <summary>
  /// Offers ten divider choices, the powers of ten from 1 up to 1000000000, and all of them fit in
  /// an int.
  /// </summary>
  public class FootprintDividersCollectionConverter : __IntegerCollectionConverter
  {
    public FootprintDividersCollectionConverter()
    {      
      this.values = new ArrayList(new int[10]
      {
        1,
        10,
        100,
        1000,
        10000,
        100000,
        1000000,
        10000000,
        100000000,
        1000000000
      });
    }
  }
}
namespace TelreVan.NT8
{
  using System.Collections;

  /// <summary>
  /// Offers decimal place choices of 0, 1 or 2.
  /// </summary>
  public class FootprintDecimalPlacesCollectionConverter : __IntegerCollectionConverter
  {
		public FootprintDecimalPlacesCollectionConverter()
    {
      this.values = new ArrayList(new int[3]
      {
        0,
        1,
        2
      });
    }
  }
}
namespace TelreVan.NT8
{
  using System;
  using System.Collections;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;

  public partial class LevelSettingsWindow : Window
  {
    /// <summary>
    /// Show converts Location from Invoker's coordinates to screen coordinates, so both must be
    /// set, and Invoker must be non-null, before Show is called.
    /// </summary>
    public UIElement Invoker;
    public Point Location;

    /// <summary>
    /// Binds each control by property name to source, so source must expose the __-prefixed
    /// properties named below. The window stays on top of its owner.
    /// </summary>
    public LevelSettingsWindow(object source, Window owner)
    {
      this.InitializeComponent();
      this.Owner   = owner;
      this.Topmost = true;

      // The label follows changes to __Alarmed as soon as the property changes.
      Binding binding = new Binding("__Alarmed")
      {
        Source = source, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
      };

      labelAlarmed.SetBinding(ContentControl.ContentProperty, binding);
      binding = new Binding("__UseAlert") {Source = source};
      checkBoxUseAlert.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
      // The items are all values of AlertEvent, so the bound __Event value matches one of them.
      this.comboBoxEvent.ItemsSource = System.Linq.Enumerable.Cast<AlertEvent>(System.Enum.GetValues(typeof (AlertEvent)));
      
      binding = new Binding("__Event") {Source = source};
      comboBoxEvent.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, binding);
      comboBoxDirection.ItemsSource = System.Linq.Enumerable.Cast<LevelDirection>(System.Enum.GetValues(typeof (LevelDirection)));
      
      binding = new Binding("__Direction") { Source = source };
      comboBoxDirection.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, binding);
      binding = new Binding("__Rearm") {Source = source};
      checkBoxRearm.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);
      
      // Two-way binding that pushes on every keystroke; a conversion or setter exception, such as
      // one caused by typing letters, shows as a validation error instead of propagating.
      binding = new Binding("__RearmInterval")
      {
        Source = source,
        Mode = BindingMode.TwoWay,
        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
        ValidatesOnExceptions = true
      };

      this.textBoxRearmInterval.SetBinding(TextBox.TextProperty, binding);
      
      binding = new Binding("__SoundFile")
      {
        Source = source,
        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
      };
      
      this.textBoxSoundFile.SetBinding(TextBox.TextProperty, binding);
      // Pressing Escape anywhere in the window closes it.
      this.PreviewKeyDown += new KeyEventHandler(this.LevelSettingsWindow_PreviewKeyDown);
    }

    private void LevelSettingsWindow_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Escape)
        return;
      this.Close();
    }

    /// <summary>
    /// This method hides Window.Show, so the manual placement happens only when the window is
    /// called through this type.
    /// </summary>
    public void Show()
    {
      this.WindowStartupLocation = WindowStartupLocation.Manual;
      Point point           = this.Invoker.PointToScreen(this.Location);
      this.Left             = point.X;
      this.Top              = point.Y;
      base.Show();
    }
  }
}
namespace TelreVan.NT8
{
  using System;
  using System.Windows.Media;
  using System.Xml.Serialization;
  using NinjaTrader.Gui;
  using NinjaTrader.Gui.Tools;
  using System.ComponentModel.DataAnnotations;
  using System.ComponentModel;

  /// <summary>
  /// Stores the level settings shown under "Levels" in the property grid. Each setter raises a
  /// change notification only when the value actually changes. Enum and key properties are
  /// XmlIgnore and are saved through int companions, and the brush is saved through a string
  /// companion.
  /// </summary>
  [Serializable]
  [CategoryOrder("Levels", 100)]
  [Browsable(false)]
  public abstract class LevelsIndicator : TickIndicator, IIndicator, ILevelsIndicator
  {
    private bool levelsEnabled;
    private Stroke levelStroke;
    private Stroke resistanceLevelStroke;
    private LevelValuePosition levelValuePosition;
    private System.Windows.Media.Brush levelValueBrush;
    private SimpleFont levelValueFont;
    private bool useLevelAlert;
    private AlertEvent levelAlertEvent;
    private bool levelAlertRearm;
    private int levelAlertRearmInterval;
    private string levelAlertSound;
    private KeyBase addRemoveLevelKey;
    private KeyBase modifyLevelKey;

    /// <summary>
    /// Returns null when ChartScale is null or when creating the level throws.
    /// </summary>
    public LevelBase CreateLevel(IVisual owner, double value, bool zeroBased)
    {
      LevelBase level = null;

      try
      {
        if (this.ChartScale != null)
        {
          // When zeroBased, a positive value gives Up, and zero or a negative value gives Down.
          // Otherwise the value is compared with GetCurrentChartValue: with LastPrice 100, a value
          // of 100 or 101 gives Up and 99 gives Down.
          LevelDirection direction = zeroBased ? ((value > 0.0) ? LevelDirection.Up : LevelDirection.Down) : ((value >= GetCurrentChartValue(value)) ? LevelDirection.Up : LevelDirection.Down);
          // Up levels take ResistanceLevelStroke and Down levels take LevelStroke. The new level
          // also takes the current UseLevelAlert and LevelAlertEvent.
          level = new ContinuousLevel(this, owner, value, direction == LevelDirection.Up ? this.ResistanceLevelStroke : this.LevelStroke)
          {
            UseAlert  = UseLevelAlert,
            Event     = LevelAlertEvent,
            Direction = direction
          };
        }
      }
      catch
      {

      }

      return level;
    }

    /// <summary>
    /// Snaps the price under y to the instrument's tick size.
    /// </summary>
    public virtual double GetLevelValueByY(int y)
    {
      return this.__Instrument.MasterInstrument.RoundToTickSize(this.GetValueByY(y));
    }

    /// <summary>
    /// The default ignores levelValue and uses LastPrice; subclasses can compare levels against a
    /// different value.
    /// </summary>
    public virtual double GetCurrentChartValue(double levelValue)
    {
      return this.LastPrice;
    }

    [Display(Name = "Enable", GroupName = "Levels", Order = 0, Description = "")]
    public bool LevelsEnabled
    {
      get
      {
        return this.levelsEnabled;
      }
      set
      {
        if (this.levelsEnabled == value)
          return;
        this.SetLevelsEnabled(value);
        OnPropertyChanged("LevelsEnabled");
      }
    }

    private void SetLevelsEnabled(bool enabled)
    {
      this.levelsEnabled = enabled;
    }

    [Display(Name = "Support level", GroupName = "Levels", Order = 0, Description = "")]
    public Stroke LevelStroke
    {
      get
      {
        return this.levelStroke;
      }
      set
      {
        // object.Equals uses Stroke's own equality, so an equal stroke raises no change
        // notification.
        if (object.Equals(this.levelStroke, value))
          return;
        this.levelStroke = value;
        OnPropertyChanged("LevelStroke");
      }
    }

    [Display(Name = "Resistance level", GroupName = "Levels", Order = 1, Description = "")]
    public Stroke ResistanceLevelStroke
    {
      get
      {
        return this.resistanceLevelStroke;
      }
      set
      {
        if (object.Equals(this.resistanceLevelStroke, value))
          return;
        this.resistanceLevelStroke = value;
        OnPropertyChanged("ResistanceLevelStroke");
      }
    }

    [Display(Name = "Value position", GroupName = "Levels", Order = 2)]
    [XmlIgnore]
    public LevelValuePosition LevelValuePosition
    {
      get
      {
        return this.levelValuePosition;
      }
      set
      {
        if (this.levelValuePosition == value)
          return;
        this.levelValuePosition = value;
        OnPropertyChanged("LevelValuePosition");
      }
    }

    /// <summary>
    /// Saves the position as an int, because LevelValuePosition itself is XmlIgnore.
    /// </summary>
    [Browsable(false)]
    public int LevelValuePositionSerialize
    {
      get
      {
        return (int) this.LevelValuePosition;
      }
      set
      {
        this.LevelValuePosition = (LevelValuePosition) value;
      }
    }

    [Display(Name = "Value color", GroupName = "Levels", Order = 3, Description = "")]
    [XmlIgnore]
    public System.Windows.Media.Brush LevelValueBrush
    {
      get
      {
        return this.levelValueBrush;
      }
      set
      {
        if (object.Equals(this.levelValueBrush, value))
          return;
        this.levelValueBrush = value;
        OnPropertyChanged("LevelValueBrush");
      }
    }

    /// <summary>
    /// Saves the brush as a string through NinjaTrader's Serialize helpers, because LevelValueBrush
    /// itself is XmlIgnore.
    /// </summary>
    [Browsable(false)]
    public string LevelValueBrushSerializable
    {
      get
      {
        return NinjaTrader.Gui.Serialize.BrushToString(this.LevelValueBrush);
      }
      set
      {
        this.LevelValueBrush = NinjaTrader.Gui.Serialize.StringToBrush(value);
      }
    }

    [Display(Name = "Value font", GroupName = "Levels", Order = 4, Description = "")]
    public SimpleFont LevelValueFont
    {
      get
      {
        return this.levelValueFont;
      }
      set
      {
        if (object.Equals(this.levelValueFont, value))
          return;
        this.levelValueFont = value;
        OnPropertyChanged("LevelValueFont");
      }
    }

    [Display(Name = "Alert", GroupName = "Levels", Order = 10, Description = "")]
    public bool UseLevelAlert
    {
      get
      {
        return this.useLevelAlert;
      }
      set
      {
        if (this.useLevelAlert == value)
          return;
        this.useLevelAlert = value;
        OnPropertyChanged("UseLevelAlert");
      }
    }

    [Display(Name = "Alert on", GroupName = "Levels", Order = 11, Description = "")]
    [XmlIgnore]
    public AlertEvent LevelAlertEvent
    {
      get
      {
        return this.levelAlertEvent;
      }
      set
      {
        if (this.levelAlertEvent == value)
          return;
        this.levelAlertEvent = value;
        OnPropertyChanged("LevelAlertEvent");
      }
    }

    /// <summary>
    /// Saves the event as an int in place of the XmlIgnore LevelAlertEvent.
    /// </summary>
    [Browsable(false)]
    public int LevelAlertEventSerialize
    {
      get
      {
        return (int) this.LevelAlertEvent;
      }
      set
      {
        this.LevelAlertEvent = (AlertEvent) value;
      }
    }

    [Display(Name = "Rearm", GroupName = "Levels", Order = 12, Description = "")]
    public bool LevelAlertRearm
    {
      get
      {
        return this.levelAlertRearm;
      }
      set
      {
        if (this.levelAlertRearm == value)
          return;
        this.levelAlertRearm = value;
        OnPropertyChanged("LevelAlertRearm");
      }
    }

    /// <summary>
    /// Zero is within the allowed range.
    /// </summary>
    [Range(0, int.MaxValue)]
    [Display(Name = "Rearm interval, sec", GroupName = "Levels", Order = 13, Description = "")]
    public int LevelAlertRearmInterval
    {
      get
      {
        return this.levelAlertRearmInterval;
      }
      set
      {
        if (this.levelAlertRearmInterval == value)
          return;
        this.levelAlertRearmInterval = value;
        OnPropertyChanged("LevelAlertRearmInterval");
      }
    }

    [Display(Name = "Sound", GroupName = "Levels", Order = 14, Description = "")]
    public string LevelAlertSound
    {
      get
      {
        return this.levelAlertSound;
      }
      set
      {
        // The comparison is ordinal, so a change only in letter case still counts as a change.
        if (string.Equals(this.levelAlertSound, value, StringComparison.Ordinal))
          return;
        this.levelAlertSound = value;
        OnPropertyChanged("LevelAlertSound");
      }
    }

    [XmlIgnore]
    [Display(Name = "Add/remove: Left mouse + ", GroupName = "Levels", Order = 20)]
    public KeyBase AddRemoveLevelKey
    {
      get
      {
        return this.addRemoveLevelKey;
      }
      set
      {
        if (this.addRemoveLevelKey == value)
          return;
        this.addRemoveLevelKey = value;
        OnPropertyChanged("AddRemoveLevelKey");
      }
    }

    /// <summary>
    /// Saves the key as an int in place of the XmlIgnore AddRemoveLevelKey.
    /// </summary>
    [Browsable(false)]
    public int AddRemoveLevelKeySerialize
    {
      get
      {
        return (int) this.AddRemoveLevelKey;
      }
      set
      {
        this.AddRemoveLevelKey = (KeyBase) value;
      }
    }

    [Display(Name = "Modify: Left mouse + ", GroupName = "Levels", Order = 21)]
    [XmlIgnore]
    public KeyBase ModifyLevelKey
    {
      get
      {
        return this.modifyLevelKey;
      }
      set
      {
        if (this.modifyLevelKey == value)
          return;
        this.modifyLevelKey = value;
        OnPropertyChanged("ModifyLevelKey");
      }
    }

    /// <summary>
    /// Saves the key as an int in place of the XmlIgnore ModifyLevelKey.
    /// </summary>
    [Browsable(false)]
    public int ModifyLevelKeySerialize
    {
      get
      {
        return (int) this.ModifyLevelKey;
      }
      set
      {
        this.ModifyLevelKey = (KeyBase) value;
      }
    }

    /// <summary>
    /// Sets the defaults directly on the fields, so no change notifications are raised during
    /// construction.
    /// </summary>
    protected LevelsIndicator()
    {      
      // Support and resistance strokes share a width of 10 and an opacity of 25 and differ only in
      // color.
      this.levelStroke         = new Stroke((System.Windows.Media.Brush) Brushes.LightGreen, 10f){ Opacity = 25 };
      this.resistanceLevelStroke         = new Stroke((System.Windows.Media.Brush) Brushes.Red, 10f) { Opacity = 25 };
      this.levelValuePosition = LevelValuePosition.Right;
      this.levelValueBrush          = Brushes.LightGray;
      this.levelValueFont     = new SimpleFont("Arial", 10);
      this.useLevelAlert          = true;
      this.levelAlertEvent     = AlertEvent.LevelCross;
      this.levelAlertRearm          = true;
      this.levelAlertRearmInterval            = 5;
      this.levelAlertSound         = "crossed.wav";
      this.addRemoveLevelKey        = KeyBase.LeftShift;
      this.modifyLevelKey        = KeyBase.LeftAlt;
    }
  }
}
