/*
 * A horizontal price level running from a start time to a stop time or to the chart's right edge,
 * with an alert and a settings window attached. The constructor takes its start from the owner's
 * right edge, copies the stroke and binds it to the render target; AssignValue picks the stroke
 * again from the level's direction. CalcBounds turns price and times into a rectangle, which
 * Render draws as a line with a value tag and IsInside hit-tests. CheckAlert reports only while
 * the level is live, and the double-underscore properties expose the alert settings to the
 * settings window.
 */
using System;
using SharpDX;
using SharpDX.Direct2D1;
using NT = NinjaTrader.Gui.Chart;
using Color = System.Windows.Media.Color;
using System.ComponentModel.DataAnnotations;
using SharpDX.DirectWrite;
using System.Windows;
using System.Windows.Media;
using Canvas = System.Windows.Controls.Canvas;
using NinjaTrader.Gui;
using NinjaTrader.Core;
using s = System.Drawing;

namespace TelreVan.NT8
{
    public class ContinuousLevel : LevelBase, ILevelUI
    {
        /// <summary>
        /// MinValue means no start time; CalcBounds then starts the line at the chart's left edge.
        /// </summary>
        public System.DateTime StartTime { get; protected set; } = System.DateTime.MinValue;
        /// <summary>
        /// MaxValue means open-ended; AssignStop maps it to an Infinite duration.
        /// </summary>
        public System.DateTime StopTime { get; protected set; } = System.DateTime.MaxValue;
        public Stroke Stroke { get; private set; }
        public LevelSettingsWindow SettingsWindow { get; private set; }


        #region UI
        public AlertEvent __Event { get => base.Event; set => base.Event = value; }
        public LevelDirection __Direction { get => base.Direction; set => base.Direction = value; }

        public string __Alarmed
        {
            // Shows "Never" until the alert has fired once, and the last alarm time after that.
            get => (Alert.Alarmed == System.DateTime.MinValue) ? "Never" : Alert.Alarmed.ToString();
            set { }
        }

        public bool __UseAlert { 
            get => UseAlert;
            set
            {
                // Only a switch from off to on rearms the alert; setting true while it is already
                // on leaves the alert's state alone.
                if (value && !UseAlert)
                {
                    Alert.RearmNow();
                    __Alarmed = "";
                }
                UseAlert = value;
            }
        }

        public bool __Rearm { 
            get => Alert.Rearm;
            set => Alert.Rearm = value;
        }

        /// <summary>
        /// The setter throws on negatives too, so assignments from code are checked as well as
        /// those from the UI.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int __RearmInterval {
            get => Alert.RearmInterval;
            set {
                if (value < 0)
                    throw new System.Exception("Must be >= 0");
                Alert.RearmInterval = value;
            }
        }

        public string __SoundFile { 
            get => Alert.SoundFile;
            set => Alert.SoundFile = value;
        }
        #endregion

        public ContinuousLevel(ILevelsIndicator Indicator, IVisual Owner, double value, Stroke stroke)
            : base(Indicator, Owner, value)
        {
            if (Owner != null)
            {
                // Footprint-bar owners keep SharpDX RectangleF bounds and other owners
                // System.Drawing RectangleF; the unboxing cast must match the type or it throws
                // InvalidCastException.
                if (Owner is IFootprintBar)
                    StartTime = Indicator.GetTimeByX((int)((RectangleF)Owner.Bounds).Right);
                else
                    StartTime = Indicator.GetTimeByX((int)((System.Drawing.RectangleF)Owner.Bounds).Right);
                         
            }

            Alert = new Alert(Indicator, this) { Rearm = Indicator.LevelAlertRearm, RearmInterval = Indicator.LevelAlertRearmInterval, SoundFile = Indicator.LevelAlertSound };

            // Builds a new Stroke from the given brush, width and opacity and freezes its WPF
            // brush; RenderTargetChanged then binds it to the indicator's render target if one
            // exists.
            Stroke = new Stroke(stroke.Brush, 0, stroke.Width, stroke.Opacity);
            Stroke.Brush.Freeze();

            RenderTargetChanged();
        }

        public override void AssignValue(double value)
        {
            base.AssignValue(value);
                
            // Up levels take the resistance stroke and every other direction the plain level
            // stroke, using the Direction that base.AssignValue has just left.
            Stroke stroke = Direction == LevelDirection.Up ? ((LevelsIndicator)Indicator).ResistanceLevelStroke : ((LevelsIndicator)Indicator).LevelStroke;
            Stroke = new Stroke(stroke.Brush, 0, stroke.Width, stroke.Opacity);
            Stroke.Brush.Freeze();
            // The new Stroke has to be bound to the render target again, just as the constructor
            // bound the first one.
            RenderTargetChanged();
        }

        public override bool IsInside(int x, int y)
        {
            // A level without bounds is never hit.
            if (Bounds == null)
                return false;

            return ((System.Drawing.RectangleF)Bounds).Contains(x, y);
        }

        public override void Alarm(System.DateTime time)
        {
            (this.Alert as Alert).Alarm(time, Value);
            __Alarmed = "";
        }

        public override void AssignStop(ChartTimePoint stop)
        {
            StopTime = stop.Time;
            // A MaxValue stop makes the duration Infinite, so CalcBounds runs the line to the
            // right edge; any other time is Custom and ends the line at that time's X.
            Duration = (stop.Time == System.DateTime.MaxValue) ? LevelDuration.Infinite : LevelDuration.Custom;
        }

        public override object GetBoundsDx()
        {
            return Bounds;
        }

        public override string ToPopupString()
        {
            return "";
        }

        public override void CalcBounds(RenderArgs e)
        {
            float y = Indicator.GetYByPrice(Value);

            float left, right, height;

            if (StartTime == System.DateTime.MinValue)
                left = Indicator.GetChartLeft();
            else
                left = Indicator.GetXByTime(StartTime);

            // Example for open-ended levels: canvas right 1000 and margin 50 end the line at 950,
            // or at 1000 when DrawOnRightCanvas is set; the Max keeps a margin wider than the
            // canvas from going below 0.
            if (Duration == LevelDuration.Custom)
                right = Indicator.GetXByTime(StopTime);
            else
                right = DrawOnRightCanvas ? Indicator.GetCanvasRight() : Math.Max(0, Indicator.GetCanvasRight() - Indicator.ChartRightMargin);

            // The band is at least MIN_SPOT_THIKNESS tall, so a 1-px stroke still gives a
            // grabbable area, and it is centred on the price's Y.
            height = Math.Max(Stroke.Width, MIN_SPOT_THIKNESS);
            // The width is clamped to 0 when the stop lies left of the start, and Render then
            // draws nothing.
            Bounds = new System.Drawing.RectangleF(
                left,
                y - height / 2,
                Math.Max(0, right - left),
                height
            );
        }

        public override bool CheckAlert(double value, System.DateTime time)
        {
            // No alert while alerts are off or once a finite level has stopped before the checked
            // time; Infinite levels ignore StopTime.
            if (!UseAlert || (Duration != LevelDuration.Infinite && StopTime < time))
                return false;
            bool alert = base.CheckAlert(value, time);
            if (alert)
                canFire = false;
            return alert;
        }

        public override void HideUI()
        {
            if (SettingsWindow != null && SettingsWindow.IsVisible)
                SettingsWindow.Hide();
        }

        public override void OnTermination()
        {
            if (SettingsWindow != null)
            {
                // Close it in the main thread
                Indicator.__Dispatcher.InvokeAsync(() =>
                {
                    SettingsWindow.Close();
                });
            }
        }

        public override void OpenUI(s.Point location)
        {
            if ((Indicator as IChartHost).__ChartControl != null)
            {
                // The chart window hosting the control is looked up so the settings window can be
                // shown over it.
                NT.Chart chart = System.Windows.Window.GetWindow(((Indicator as IChartHost).__ChartControl).Parent) as NT.Chart;

                if (SettingsWindow != null)
                    SettingsWindow.Hide();

                SettingsWindow = new LevelSettingsWindow(this, chart);
                SettingsWindow.Invoker = (Indicator as IChartHost).__ChartControl;
                SettingsWindow.Location = new System.Windows.Point(location.X, location.Y);
                SettingsWindow.Show();
            }
        }

        /// <summary>
        /// Renders this object
        /// </summary>
        /// <param name="e">RenderArgs</param>
        public override void Render(RenderArgs e)
        {
            base.Render(e);

            RectangleF rcf = Helper.FromSystemDrawingRetcangleF((System.Drawing.RectangleF)Bounds);

            // A zero-width level draws nothing and keeps its previous dragBounds.
            if (rcf.Width > 0)
            {
                e.Presentation.RenderTarget.DrawLine(
                    new Vector2(rcf.Left, rcf.Top + rcf.Height / 2),
                    new Vector2(rcf.Right, rcf.Top + rcf.Height / 2),
                    Stroke.BrushDX, Stroke.Width, Stroke.StrokeStyle
                );


                using (var textFormat = ((LevelsIndicator)Indicator).LevelValueFont.ToDirectWriteTextFormat())
                {
                    textFormat.TextAlignment = ((LevelsIndicator)Indicator).LevelValuePosition == LevelValuePosition.Right ? SharpDX.DirectWrite.TextAlignment.Trailing : SharpDX.DirectWrite.TextAlignment.Leading;
                    textFormat.ParagraphAlignment = ParagraphAlignment.Center;

                    // The text is laid out in a 200 by 200 box; the tag uses its measured width,
                    // and the text position below uses the box size.
                    using (TextLayout textLayout = new TextLayout(Globals.DirectWriteFactory, Value.ToString(), textFormat, 200, 200))
                    {
                        // With None the drag spot still sits on the right end.
                        LevelValuePosition position = ((LevelsIndicator)Indicator).LevelValuePosition == LevelValuePosition.None ? LevelValuePosition.Right : ((LevelsIndicator)Indicator).LevelValuePosition;

                        // With None the tag is a fixed DRAG_SPOT_WIDTH; otherwise it is the text
                        // width plus VALUE_MARGIN on each side, e.g. 40 px text and a margin of 4
                        // give 48 px, starting at rcf.Right - 48 for Right.
                        float width = ((LevelsIndicator)Indicator).LevelValuePosition == LevelValuePosition.None ? DRAG_SPOT_WIDTH : textLayout.Metrics.Width + VALUE_MARGIN * 2;
                        float left = position == LevelValuePosition.Right ? rcf.Right - width : rcf.Left;

                        // dragBounds is recomputed on each render so it follows the line, and it
                        // spans the band's full height.
                        dragBounds = new System.Drawing.RectangleF(left, rcf.Top, width, rcf.Height);
                        
                        // The tag is filled with the stroke brush, and the text is drawn over it.
                        e.Presentation.RenderTarget.FillRectangle(Helper.FromSystemDrawingRetcangleF(dragBounds), Stroke.BrushDX);

                        if (((LevelsIndicator)Indicator).LevelValuePosition != LevelValuePosition.None)
                        {

                            // For Right the 200-px layout box is shifted so that, with Trailing
                            // alignment, the text ends at rcf.Right - VALUE_MARGIN; for Left it
                            // starts at rcf.Left + VALUE_MARGIN.
                            left = ((LevelsIndicator)Indicator).LevelValuePosition == LevelValuePosition.Right ? (rcf.Right - textLayout.Metrics.LayoutWidth - VALUE_MARGIN) : (rcf.Left + VALUE_MARGIN);

                            // A text brush is made on every render and disposed right after
                            // drawing.
                            SharpDX.Direct2D1.Brush textBrush = (((LevelsIndicator)Indicator).LevelValueBrush).ToDxBrush(e.Presentation.RenderTarget);
                            // The 200-px-high box is centred on the line and the paragraph is
                            // centred within it, so the text sits on the line's middle; Clip trims
                            // anything outside the box.
                            e.Presentation.RenderTarget.DrawTextLayout(new Vector2(left, rcf.Top + rcf.Height / 2 - textLayout.Metrics.LayoutHeight / 2), textLayout, textBrush, DrawTextOptions.Clip);
                            textBrush.Dispose();
                        }
                        
                    }
                }
            }
        }

        public override void RenderTargetChanged()
        {
            // Without a render target the stroke stays unbound until a later call brings one.
            if (((CoreIndicator)Indicator).__RenderTarget != null)
                Stroke.RenderTarget = ((CoreIndicator)Indicator).__RenderTarget;
        }
    }
}
