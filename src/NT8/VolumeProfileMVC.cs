/*
 * A volume-profile controller for NinjaTrader charts. It wires a chart profile view model and one
 * stacked profile view model per slot over the same data, and adds a "+" toolbar button for adding
 * profiles. Render refreshes the TPO brushes each frame before handing drawing to the base class.
 * Chart clicks become tick-rounded levels. The two ladder brushes are stored as WPF brushes and
 * also decide, through their frozen state, whether Render draws.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using TelreVan.NT8;
using NinjaTrader.Gui;
using NinjaTrader.NinjaScript;
using SharpDX.Direct2D1;
using SharpDX.DXGI;
using NinjaTrader.Gui.Chart;
using System.Windows.Threading;
using static TelreVan.NT8.Volume;
using RectangleF = SharpDX.RectangleF;
using Brush = System.Windows.Media.Brush;
using NinjaTrader.NinjaScript.DrawingTools;
using System.Windows.Interop;

namespace TelreVan.NT8
{
	public class VolumeProfileMVC : VolumeProfileBaseMVC
	{
		/// <summary>
		/// The stored WPF brush is set by the constructor; Render checks whether either ladder
		/// brush is frozen.
		/// </summary>
		private Brush _sellLadderBrush;

		public Brush SellLadderBrush
		{
			get
			{
				return this._sellLadderBrush;
			}
			set
			{
				this._sellLadderBrush = value;
			}
		}

		private Brush _buyLadderBrush;

		public Brush BuyLadderBrush
		{
			get
			{
				return this._buyLadderBrush;
			}
			set
			{
				this._buyLadderBrush = value;
			}
		}

		/// <summary>
		/// Each stacked view model gets its index and the chart view model's Model.Data, so all of
		/// them share one data source. The click hint exists only in Chart usage mode, with an
		/// Interval of 20000, and is null otherwise.
		/// </summary>
		public VolumeProfileMVC(IVolumeProfileIndicator Indicator, Brush sellLadderBrush, Brush buyLadderBrush) : base(Indicator)
        {
			ChartProfilesViewModel = new ChartProfilesViewModel(Indicator, this);
			for (int i = 0; i < StackedProfileViewModels.Length; i++)
			{
				StackedProfileViewModels[i] = new StackedProfileViewModel(Indicator, this, ChartProfilesViewModel.Model.Data, i);
			}
			chartHint = ((Indicator.UsageMode == IndicatorMode.Chart) ? new ChartHint(Indicator)
			{
				Interval = 20000,
				Text = $"Click Left mouse + {Indicator.AddProfileKey} to add Volume Profile"
			} : null);
			SellLadderBrush = sellLadderBrush;
			BuyLadderBrush = buyLadderBrush;
		}

	

		/// <summary>
		/// The views of the chart and stacked view models are disposed before base.Dispose runs.
		/// </summary>
		public override void Dispose()
		{
			this.ChartProfilesViewModel.View.Dispose();
			for (int i = 0; i < StackedProfileViewModels.Length; i++)
			{
				StackedProfileViewModels[i].View.Dispose();
			}
			base.Dispose();
		}

		public override void RefreshView()
        {
        }

        /// <summary>
        /// When toolbar buttons exist, a new three-slot array is built with the "+" button first
        /// and the existing buttons shifted up by one, so there can be at most two of them. When
        /// there are no existing buttons, nothing is added.
        /// </summary>
        public override void InitializeControls()
        {
            base.InitializeControls();
            if (Indicator.ToolbarButtons != null)
            {
                var list = Indicator.ToolbarButtons;
                Indicator.ToolbarButtons = new ToolbarButtonDescriptor[3];
                Indicator.ToolbarButtons[0] = new ToolbarButtonDescriptor
                {
                    Text = "+",
                    Handler = AddProfileUIClick
                };
                for (int i = 0; i < list.Count(); i++)
                {
                    Indicator.ToolbarButtons[i + 1] = list[i];
                }
            }
        }

        /// <summary>
        /// Each frame the previous Direct2D TPO brushes are disposed and rebuilt from TPOBrush for
        /// the current render target. With TPORotateColors off, only slot 0 is refreshed.
        /// </summary>
        public override void Render(RenderArgs e)
        {
            int brushCount = (((IVolumeProfileIndicator)Indicator).TPORotateColors ? ((VolumeProfileRenderArgs)e).TPOPeriodBrushes.Length : 1);
            for (int i = 0; i < brushCount; i++)
            {
                ((SharpDX.DisposeBase)((VolumeProfileRenderArgs)e).TPOPeriodBrushes[i])?.Dispose();
                ((VolumeProfileRenderArgs)e).TPOPeriodBrushes[i] = ((mzVolumeProfile)Indicator).TPOBrush[i].ToDxBrush(e.Presentation.RenderTarget);
            }
            // Drawing stops here, after the brushes are refreshed, when the license checker is
            // ready, CheckLicense(1) fails and either ladder brush is frozen.
            if (Indicator.IsLicenseCheckerReady && !Indicator.CheckLicense(1) && (SellLadderBrush.IsFrozen || BuyLadderBrush.IsFrozen))
            {
                return;
            }
            base.Render(e);
        }

        /// <summary>
        /// The settings window is created once and reused.
        /// </summary>
        override public void CreateSettingsForm()
        {
            if (this.SettingsForm == null)
            {
                this.SettingsForm = new SettingsWindow(Indicator);
            }
        }

          public override System.Drawing.Point GetPosition(object e)
        {
            return Helper.GetPosition(e, (IChartHost)Indicator);
        }

        /// <summary>
        /// Uses the same rule as volume-delta levels: the level is at least one bar space wide, and
        /// DateTime.MaxValue is returned once the end passes the canvas right edge less the right
        /// margin.
        /// </summary>
        protected override DateTime CalcLevelStopTime(LevelBase level, int x)
        {
            int startX = Indicator.GetXByTime((level as ContinuousLevel).StartTime);
            int width = Math.Max(x - startX, (int)Indicator.GetBarSpace());
            if (startX + width > Indicator.GetCanvasRight() - Indicator.ChartRightMargin)
            {
                return DateTime.MaxValue;
            }
            return Indicator.GetTimeByX(startX + width);
        }


        /// <summary>
        /// Profile levels snap to the tick size and are never zero-based, unlike volume-delta
        /// levels.
        /// </summary>
        public override LevelBase CreateLevel(IVisual owner, int y)
        {
            // The y is converted through the chart scale to a price before rounding to the tick
            // size.
            return ((LevelsIndicator)Indicator).CreateLevel(owner, Indicator.RoundToTickSize(((IChartHost)Indicator).__ChartScale.GetValueByY((float)y)), zeroBased: false);
        }

        /// <summary>
        /// The hint applies only when profiles are created in Custom mode.
        /// </summary>
        public override bool CheckHint()
        {
            return ((IVolumeProfileIndicator)Indicator).ProfileCreation == ProfileCreation.Custom;
        }

    }
}
