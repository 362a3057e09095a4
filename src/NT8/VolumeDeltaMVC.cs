/*
 * A volume-delta controller for NinjaTrader charts. It owns an order book and the VolumeDeltaBars
 * collection, draws the zero line, and turns chart clicks into levels whose end time depends on
 * the click's x.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using NinjaTrader.Gui.Chart;
using SharpDX.Direct2D1;
using static TelreVan.NT8.Volume;
using Vector2 = SharpDX.Vector2;


namespace TelreVan.NT8
{	
    public sealed class VolumeDeltaMVC : VolumeDeltaBaseMVC
    {
        public VolumeDeltaMVC(IVolumeDeltaIndicator Indicator) : base(Indicator)
        {
			orderBook = new OrderBook( Indicator, int.MaxValue, OrderBookBase.MULTIPLE_MARKETMAKER);
            this.VolumeDeltaBars = new VolumeDeltaBars(Indicator);
        }

        /// <summary>
        /// The line runs at the y of 0.0, from the left of the render bounds to the chart canvas's
        /// right edge, in the axis pen's brush.
        /// </summary>
        public override void RenderZeroLine(RenderArgs e) { 
			Presentation presentation = ((VolumeDeltaRenderArgs)e).Presentation;
			float y = Indicator.GetYByPrice(0.0);
			presentation.RenderTarget.DrawLine(new Vector2(e.Bounds.Left, y), new Vector2((float)presentation.ChartControl.CanvasRight, y), presentation.ChartControl.Properties.AxisPen.BrushDX);
		}

        public override LevelBase CreateLevel(IVisual owner, int y)
        {
            // Levels are continuous only in Volume mode. The level value under y is rounded to a
            // whole number, so 123.6 becomes 124.
            var continuous = ((IVolumeDeltaIndicator)Indicator).VolumeDeltaMode == VolumeDeltaMode.Volume;
            return ((ILevelsIndicator)Indicator).CreateLevel(owner, Math.Round(((ILevelsIndicator)Indicator).GetLevelValueByY(y)), continuous);
        }


        /// <summary>
        /// A level spans at least one bar space from its start, and DateTime.MaxValue is returned
        /// if its end would pass the canvas right edge less the chart's right margin. Example:
        /// start x 100, click x 102 and bar space 8 give an end at x 108.
        /// </summary>
        protected override DateTime CalcLevelStopTime(LevelBase level, int x)
        {
            int startX = Indicator.GetXByTime((level as ContinuousLevel).StartTime);
            int distance = Math.Max(x - startX, (int)Indicator.GetBarSpace());
            if (startX + distance > Indicator.GetCanvasRight() - Indicator.ChartRightMargin)
            {
                return DateTime.MaxValue;
            }
            return Indicator.GetTimeByX(startX + distance);
        }

        public override System.Drawing.Point GetPosition(object e)
        {
            return Helper.GetPosition(e, (IChartHost)Indicator);
        }
        /// <summary>
        /// The settings window is created on the first call and kept for later calls.
        /// </summary>
        override public void CreateSettingsForm()
        {
            if (this.SettingsForm == null)
            {
                this.SettingsForm = new SettingsWindow(Indicator);
            }
        }
    }
}
