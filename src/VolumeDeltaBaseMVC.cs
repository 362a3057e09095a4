using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace TelreVan
{
  /// <summary>
  /// The controller class of all volume delta indicator MVCs.
  /// </summary>
  public abstract class VolumeDeltaBaseMVC : OrderFlowBaseMVC
  {
    /// <summary>
    /// The min volume alpha is 80.
    /// </summary>
    public static readonly byte MinVolumeAlpha = 80;

    /// <summary>
    /// The max volume alpha is 255.
    /// </summary>
    public static readonly byte MaxVolumeAlpha = byte.MaxValue;

    /// <summary>
    /// Trades are not stored: the bars keep their own sums and are never rebuilt from a trade list.
    /// </summary>
    /// <param name="Indicator">The volume delta indicator.</param>
    public VolumeDeltaBaseMVC(IIndicator Indicator)
      : base(Indicator, false)
    { }

    /// <summary>
    /// The volume delta model.
    /// </summary>
    public VolumeDeltaBarsBase VolumeDeltaBars { get; protected set; }

    /// <summary>
    /// Renders the zero line.
    /// </summary>
    /// <param name="e">An instance of <see cref="RenderArgs"/> containing event data.</param>
    public abstract void RenderZeroLine(RenderArgs e);

    #region MVC
    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A <see cref="PropertyChangedEventArgs"/> that contains the event data.</param>
    public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
    {
      // Only properties marked as model properties force a full rebuild; other property changes
      // leave the bars as they are.
      if (Model.HasModelAttribute(sender.GetType(), e.PropertyName))
        RefreshModel(new RefreshModelArgs() { Action = RefreshModelAction.BuildModel });
    }
    #endregion

    #region Data
    /// <summary>
    /// Occurs when Level 2 quote data is received for a security.
    /// </summary>
    /// <param name="e">An instance of <see cref="QuoteEventArgs"/> containing event data.</param>
    public override void OnQuote(QuoteEventArgs e)
    {
      // Quotes are dropped unless the market-data feature licence check passes.
      if (!Indicator.CheckLicense(16))
        return;

      base.OnQuote(e);
    }

    /// <summary>
    /// Occurs when a trade or an execution related to an order has been received.
    /// </summary>
    /// <param name="e">An instance of <see cref="ExecutionEventArgs"/> containing event data.</param>
    public override void OnExecution(ExecutionEventArgs e)
    {
      // Executions are dropped unless the licence check passes, so no trades reach the bars and no
      // alerts fire.
      if (!Indicator.CheckLicense(16))
        return;

      base.OnExecution(e);
    }

    /// <summary>
    /// Occurs when IBarsType.KeepCollectingOnMarketData is true and Level 2 market depth data has been received for a
    /// security.
    /// </summary>
    /// <param name="e">Contains level 2 market depth data.</param>
    public override void OnMarketDepth(object e)
    {
      // Market depth is dropped unless the licence check passes.
      if (!Indicator.CheckLicense(16))
        return;

      base.OnMarketDepth(e);
    }
    #endregion

    #region Model
    /// <summary>
    /// Refreshes the models.
    /// </summary>
    /// <param name="args">An instance of <see cref="RefreshModelArgs"/> containing event data.</param>
    public override void RefreshModel(RefreshModelArgs args)
    {
      // The base refresh runs first, before the volume delta bars are refreshed.
      base.RefreshModel(args);

      // The bar model is rebuilt on a full build request, or otherwise only when the indicator
      // allows an incremental refresh.
      if (args.Action.HasFlag(RefreshModelAction.BuildModel) || Indicator.CheckModelIncrementalRefresh(true))
      {
        VolumeDeltaBars.RefreshModel(args);
      }
    }
    #endregion

    #region View
    /// <summary>
    /// Refreshes the view.
    /// </summary>
    public override void RefreshView() { }
    #endregion

    #region Rendering
    /// <summary>
    /// Renders the indicator.
    /// </summary>
    /// <param name="e">An instance of <see cref="RenderArgs"/> containing event data.</param>
    public override void Render(RenderArgs e)
    {
      // The zero line is drawn before the base render so the content drawn after it stays on top.
      if (((IVolumeDeltaIndicator)Indicator).ZeroLine)
        RenderZeroLine(e);

      base.Render(e);
    }

    /// <summary>
    /// Renders the indicator optimized.
    /// </summary>
    /// <param name="e">An instance of <see cref="RenderArgs"/> containing event data.</param>
    public override void OptimizedRender(RenderArgs e)
    {
      base.OptimizedRender(e);

      // The bars are drawn after the base optimized render.
      VolumeDeltaBars.Render(e);
    }

    /// <summary>
    /// Gets the total number of rendered items.
    /// </summary>
    /// <returns>The total number of rendered items.</returns>
    public override int GetViewItemsCount()
    {
      // The rendered item count is the number of volume delta bars.
      return VolumeDeltaBars.Bars.Count;
    }
    #endregion

    #region Events
    /// <summary>
    /// Validates the filters.
    /// </summary>
    /// <param name="trade">The trade.</param>
    /// <param name="endOfReconstructedTrade">if set to <c>true</c> it's the end of the reconstructed trade.</param>
    /// <returns>If the filters are validated.</returns>
    protected override bool ValidateFilters(Trade trade, bool endOfReconstructedTrade)
    {
      // On a 1-tick chart with tape reconstruction enabled, only reconstructed trades pass; in
      // every other case only raw trades pass, so each print is counted once and never as both raw
      // and reconstructed.
      return ((IVolumeDeltaIndicator)Indicator).ReconstructTape && Indicator.Is1TickChart ?
        trade.Reconstructed :
        !trade.Reconstructed;
    }

    /// <summary>
    /// Called when the filters are validated.
    /// </summary>
    /// <param name="trade">The trade.</param>
    /// <param name="endOfReconstructedTrade">if set to <c>true</c> it's the end of the reconstructed trade.</param>
    protected override void OnFiltersValidated(Trade trade, bool endOfReconstructedTrade)
    {
      // The trade is always added to the bars, but notifications are only sent for real-time
      // trades, not historical ones.
      VolumeDeltaBars.AddTrade(trade, endOfReconstructedTrade);

      if (Indicator.IsRealtime)
        Indicator.Notify(trade);
    }

    /// <summary>
    /// Called when the min max is being calculated.
    /// </summary>
    /// <param name="fromIndex">Index to start from.</param>
    /// <param name="toIndex">Index to end at.</param>
    public override void OnCalculateMinMax(int fromIndex, int toIndex)
    {
      // Min and max calculation over the visible range is left to the bar model.
      VolumeDeltaBars.OnCalculateMinMax(fromIndex, toIndex);
    }

    /// <summary>
    /// Visuals at position.
    /// </summary>
    /// <param name="pos">The position to check.</param>
    /// <param name="visuals">The list of visuals to add to.</param>
    public override void VisualsAtPosition(Point pos, List<ISimpleVisual> visuals)
    { }
    #endregion

    #region Alerts
    /// <summary>
    /// Checks the level's alert.
    /// </summary>
    /// <param name="level">The level.</param>
    /// <param name="e">The <see cref="ExecutionEventArgs"/> instance containing the event data.</param>
    /// <returns>If an alert triggered.</returns>
    protected override bool CheckAlert(LevelBase level, ExecutionEventArgs e)
    {
      switch (((IVolumeDeltaIndicator)Indicator).VolumeDeltaMode)
      {
        case VolumeDeltaMode.Volume:
          {
            switch (((IVolumeDeltaIndicator)Indicator).VolumeAlign)
            {
              case VolumeAlign.Total:
              case VolumeAlign.Stacked:
                // Total and stacked bars show bid and ask together, so the alert compares against
                // the total volume.
                return level.CheckAlert(VolumeDeltaBars.TotalVolume, e.Time);

              case VolumeAlign.Opposite:
                // In opposite alignment bid volume is drawn below zero, so a negative level is
                // compared with the negated bid volume and a zero or positive level with the ask
                // volume.
                return level.Value < 0 ?
                  level.CheckAlert(-VolumeDeltaBars.Volume(TradeSide.Bid), e.Time) :
                  level.CheckAlert(VolumeDeltaBars.Volume(TradeSide.Ask), e.Time);
            }
          }
          // An unhandled volume alignment falls through to here and raises no alert.
          break;

        case VolumeDeltaMode.Delta:
          // Delta mode compares the level against the chart delta, which can be negative.
          return level.CheckAlert(VolumeDeltaBars.ChartDelta, e.Time);
      }

      // Reached for an unhandled mode or alignment; no alert is triggered.
      return false;
    }
    #endregion
  }
}
