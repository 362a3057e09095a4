/*
 * Controls a footprint chart on top of the level-editing controller, feeding trade executions into
 * a bars collection that derived classes supply through the protected setter. Each execution first
 * runs the inherited level alerts, then tries to add or extend a bar, adds the trade's volume to
 * the newest bar, and for large enough trades builds refresh flags and refreshes the current bar.
 * Property changes on attributed model properties rebuild the whole model instead. Rendering and
 * hit-testing run the inherited level handling first, then the bars. Quote, depth and min/max
 * callbacks do nothing here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace TelreVan
{
public abstract class FootprintBaseMVC : LevelsBaseMVC
    {
        /// <summary>
        /// Left and right footprint sides are indices 0 and 1.
        /// </summary>
        public static readonly int LEFT_FOOTPRINT = 0;
        public static readonly int RIGHT_FOOTPRINT = 1;
        /// <summary>
        /// Alpha bounds for volume shading, from 30 to 240 out of 255.
        /// </summary>
        public static readonly byte MinVolumeAlpha = 30;
        public static readonly byte MaxVolumeAlpha = 240;

        // Statistic grid rows count
        public static readonly int STATGRID_ROWS_COUNT = 13;

        // Statistic grid rows indices
        public static readonly int STATGRID_TRADES = 0;
        public static readonly int STATGRID_VOLUME = 1;
        public static readonly int STATGRID_BUYVOLUME = 2;
        public static readonly int STATGRID_SELLVOLUME = 3;
        public static readonly int STATGRID_DELTA = 4;
        public static readonly int STATGRID_DELTAPERCENT = 5;
        public static readonly int STATGRID_ABSOLUTEDELTAAVERAGE = 6;
        public static readonly int STATGRID_DELTACUMULATIVE = 7;
        public static readonly int STATGRID_MINDELTA = 8;
        public static readonly int STATGRID_MAXDELTA = 9;
        public static readonly int STATGRID_DELTACHANGE = 10;
        public static readonly int STATGRID_COTHIGH = 11;
        public static readonly int STATGRID_COTLOW = 12;

        // Custom statistic grid indices
        public static readonly int CUSTOM_LESS_FILTER = 0;
        public static readonly int CUSTOM_FILTER1 = 1;
        public static readonly int CUSTOM_FILTER2 = 2;
        public static readonly int CUSTOM_FILTER3 = 3;
        public static readonly int CUSTOM_LESS_COLOR = 0;
        public static readonly int CUSTOM_COLOR1 = 1;
        public static readonly int CUSTOM_COLOR2 = 2;
        public static readonly int CUSTOM_COLOR3 = 3;

        /// <summary>
        /// Placed after the 13 grid rows, so they are 13 and 14 and never clash with a row index
        /// from 0 to 12.
        /// </summary>
        public static readonly int LEFTCLUSTER_NOTIFICATION = STATGRID_ROWS_COUNT;
        public static readonly int RIGHTCLUSTER_NOTIFICATION = STATGRID_ROWS_COUNT + 1;

        public ModelState ModelState;

        private FootprintBarsBase footprintBars;
        public FootprintBarsBase FootprintBars
        {
            get
            {
                return footprintBars;
            }
            protected set
            {
                footprintBars = value;
            }
        }
      
       public FootprintBaseMVC(IIndicator Indicator)
          
            : base(Indicator)
        {
        }
        /// <summary>
        /// Only a property that carries a model attribute on the sender's runtime type triggers a
        /// full BuildModel; all other property changes are ignored.
        /// </summary>
        public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            if (Model.HasModelAttribute(sender.GetType(), e.PropertyName))
                RefreshModel(new RefreshModelArgs { Action = RefreshModelAction.BuildModel });
        }
        public override void RefreshModel(RefreshModelArgs args)
        {
            // FootprintBars is read without a null check, so a derived class must assign it before
            // any event reaches this controller.
            FootprintBars.RefreshModel(args);
        }
        public override void OnExecution(ExecutionEventArgs e)
        {
            // When license check 2 fails, the whole execution is dropped, including the inherited
            // level alerts.
            if (Indicator.CheckLicense(2))
            {
                // Level alerts run before the bar update, so an alarm fires even if this execution
                // starts no refresh.
                base.OnExecution(e);
                // The volume goes to the newest bar only when TryAddBar accepts the execution.
                if (FootprintBars.TryAddBar(e))
                {
                    (FootprintBars.Last as FootprintBarBase).AddVolume(e);
                    // A trade below TradeVolumeFilter is still counted in the bar's volume but
                    // starts no refresh.
                    if (e.TickVolume >= ((IFootprintIndicator)Indicator).TradeVolumeFilter)
                    {
                        // Example: with historical bid/ask data in real time the flags become
                        // UpdateStatistics, UpdateZones and Notify; otherwise zones are left out.
                        RefreshModelArgs args = new RefreshModelArgs
                        {
                            Action = Indicator.IsHistoricalBidAsk ? (RefreshModelAction.UpdateStatistics | RefreshModelAction.UpdateZones) : RefreshModelAction.UpdateStatistics
                        };

                        if (Indicator.IsRealtime)
                            args.Action |= RefreshModelAction.Notify;
                        // The indicator decides whether this tick may refresh incrementally; if
                        // not, the volume stays added but nothing is refreshed now.
                        if (Indicator.CheckModelIncrementalRefresh(e.FirstTickOfBar))
                            RefreshCurrentBar(args, e.FirstTickOfBar, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// On bar close, the bar before the last one is refreshed instead of the last one; a
        /// missing bar is skipped.
        /// </summary>
        private void RefreshCurrentBar(RefreshModelArgs args, bool firstTickOfBar, bool force)
        {
            if (!Indicator.IsOnBarClose)
            {
                if (FootprintBars.Last != null)
                    FootprintBars.Last.RefreshModel(args);
            }
            else
            {
                if (FootprintBars.BeforeLast != null)
                    FootprintBars.BeforeLast.RefreshModel(args);
            }
        }
        public override void OnQuote(QuoteEventArgs e)
        {
        }
        public override void OnMarketDepth(object e)
        {
        }
        /// <summary>
        /// Bars render after the inherited levels.
        /// </summary>
        public override void Render(RenderArgs e)
        {
            base.Render(e);
            FootprintBars.Render(e);
            
        }
      
        #region Overrides unused
        public override void OnCalculateMinMax(int fromIndex, int toIndex)
        {
        }

        public override void VisualsAtPosition(Point pos, List<ISimpleVisual> visuals)
        {
        }

        /// <summary>
        /// The hit list gets levels first and then bars, and FindLevelAtPosition treats the last
        /// entry as the owner for a new level.
        /// </summary>
        public override void VisualsAtPosition(Point pos, List<IVisual> visuals)
        {
            base.VisualsAtPosition(pos, visuals);
            FootprintBars.VisualsAtPosition(pos, visuals);
        }
        #endregion
    }
}
