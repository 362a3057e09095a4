/*
 * Drives the volume delta display. Incoming quotes, executions and depth updates pass only when a
 * license check succeeds. Trades reach OnFiltersValidated only after ValidateFilters accepts them;
 * they are then added to the VolumeDeltaBars model and, in real time, passed to the indicator.
 * Model refreshes, rendering and view item counts also go to that model. Subclasses assign
 * VolumeDeltaBars and draw the zero line, and these methods use the model without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TelreVan
{
    public abstract class VolumeDeltaBase : OrderFlowBaseMVC
	{
        public VolumeDeltaBarsBase VolumeDeltaBars { get; protected set; }

		public VolumeDeltaBase(IIndicator Indicator)
			: base(Indicator, false)
		{
		}

		/// <summary>
		/// Only a change to a property the model marks with its attribute triggers a full rebuild;
		/// other property changes are ignored here.
		/// </summary>
		public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			if (Model.HasModelAttribute(sender.GetType(), e.PropertyName))
			{
				RefreshModel(new RefreshModelArgs
				{
					Action = RefreshModelAction.BuildModel
				});
			}
		}

		public override void OnQuote(QuoteEventArgs e)
		{
			// Each market data handler forwards to the base only when license check 16 passes;
			// otherwise the event is dropped.
			if (Indicator.CheckLicense(16))
			{
				base.OnQuote(e);
			}
		}

		public override void OnExecution(ExecutionEventArgs e)
		{
			if (Indicator.CheckLicense(16))
			{
				base.OnExecution(e);
			}
		}

		public override void OnMarketDepth(object e)
		{
			if (Indicator.CheckLicense(16))
			{
				base.OnMarketDepth(e);
			}
		}

		public override void RefreshModel(RefreshModelArgs args)
		{
			// The base refresh runs first. The bars then refresh on a full build, or when the
			// indicator allows an incremental refresh.
			base.RefreshModel(args);

			if (args.Action.HasFlag(RefreshModelAction.BuildModel) || Indicator.CheckModelIncrementalRefresh(true))
            {
				VolumeDeltaBars.RefreshModel(args);
			}
		}

		public override void RefreshView()
		{
		}

		public static readonly byte MinVolumeAlpha = 80;

		public static readonly byte MaxVolumeAlpha = 255;

		public override void Render(RenderArgs e)
		{
            // When enabled, the zero line is rendered before the base rendering.
            if (((IVolumeDeltaIndicator)Indicator).ZeroLine)
                RenderZeroLine(e);

            base.Render(e);
		}

        public abstract void RenderZeroLine(RenderArgs e);

        public override void OptimizedRender(RenderArgs e)
        {
            base.OptimizedRender(e);

            VolumeDeltaBars.Render(e);
        }

        public override int GetViewItemsCount()
        {
            return VolumeDeltaBars.Bars.Count;
        }

        /// <summary>
        /// With tape reconstruction on a 1-tick chart, only reconstructed trades pass. In every
        /// other case, only trades that are not reconstructed pass.
        /// </summary>
        protected override bool ValidateFilters(Trade trade, bool endOfReconstructedTrade)
		{
			return ((IVolumeDeltaIndicator)Indicator).ReconstructTape && Indicator.Is1TickChart ? trade.Reconstructed : !trade.Reconstructed;
		}

        protected override void OnFiltersValidated(Trade trade, bool endOfReconstructedTrade)
        {
            // The bars are updated before the indicator is notified of the trade.
            VolumeDeltaBars.AddTrade(trade, endOfReconstructedTrade);

            if (Indicator.IsRealtime)
                Indicator.Notify(trade);
        }

		public override void OnCalculateMinMax(int fromIndex, int toIndex)
		{
			VolumeDeltaBars.OnCalculateMinMax(fromIndex, toIndex);
		}

		public override void VisualsAtPosition(System.Drawing.Point pos, List<ISimpleVisual> visuals)
		{
		}

		protected override bool CheckAlert(LevelBase level, ExecutionEventArgs e)
		{
			// Delta compares the chart delta. Stacked or Total Volume compares total volume.
			// Opposite compares negative levels against negated bid volume and other levels
			// against ask volume. Any other alignment gives false.
			switch (((IVolumeDeltaIndicator)Indicator).VolumeDeltaMode)
			{
				case VolumeDeltaMode.Delta:
					return level.CheckAlert(VolumeDeltaBars.ChartDelta, e.Time);
				case VolumeDeltaMode.Volume:
					if (((IVolumeDeltaIndicator)Indicator).VolumeAlign != VolumeAlign.Stacked && ((IVolumeDeltaIndicator)Indicator).VolumeAlign != VolumeAlign.Total)
					{
						if (((IVolumeDeltaIndicator)Indicator).VolumeAlign == VolumeAlign.Opposite)
						{
							if (level.Value < 0.0)
							{
								return level.CheckAlert(-VolumeDeltaBars.Volume(TradeSide.Bid), e.Time);
							}

							return level.CheckAlert(VolumeDeltaBars.Volume(TradeSide.Ask), e.Time);
						}
					}
					else
					{
						return level.CheckAlert(VolumeDeltaBars.TotalVolume, e.Time);
					}
					break;
			}
			return false;
		}
	}
}
