/*
 * Holds the per-bar footprint drawings: it creates one FootprintBar per bar index and session,
 * owns a StatisticGrid and fills the shared FootprintRenderArgs for each render. PrepareRenderArgs
 * counts the active sides, derives the total and per-side widths from bar space, bar width and
 * margins, and drops render flags when space runs short. The cluster helpers map a presentation's
 * data source and footprint style to a number for scaling, coloring or gradient, and to a
 * background brush or trade side. The container's own bounds stay empty, since CalcBounds does
 * nothing and GetBoundsDx returns null.
 */
using System;
using System.Linq;
using NT = NinjaTrader.Gui.Chart;
using SharpDX.Direct2D1;
using NinjaTrader.Gui.Tools;
using SharpDX;
using System.Windows.Media;

namespace TelreVan.NT8
{
    public class FootprintBars : FootprintBarsBase
    {
        public FootprintBars(IFootprintIndicator Indicator, IVisual Owner, BaseMVC mvc)
            : base(Indicator, Owner, mvc)
        {
            Bounds = new RectangleF();

            this.StatisticGrid = new StatisticGrid(Indicator, this);
        }

        #region rendering

        public virtual void Dispose()
        {
        }

        public override object GetBoundsDx()
        {
            return null;
        }

        public override void CalcBounds(RenderArgs e)
        {
        }
        #endregion

        public override bool IsInside(int x, int y)
        {
            return ((RectangleF)Bounds).Contains(x, y);
        }

        public override string ToPopupString()
        {
            return "";
        }

        #region
        public override FootprintBarBase CreateFootprintBar(int barIdx, ISession session)
        {
            return new FootprintBar(Indicator as IFootprintIndicator, this, barIdx, session);
        }
        #endregion

        #region Cluster scale/colors calculation

        /// <summary>
        /// Volume follows the footprint style (Bid gives bid, Ask gives ask, any other gives the
        /// sum), Delta gives the absolute difference and TradesNumber gives the count; any other
        /// source gives 0. Example: bid 120, ask 80 gives 200 for Volume with both sides and 40 for
        /// Delta.
        /// </summary>
        public Int64 GetClusterScaleValue(
            FootprintPresentation presentation,
            Int64 bidVolume, Int64 askVolume, Int64 number)
        {
            if (presentation.ClusterScaleSource == ClusterDataSource.Volume)
            {
                if (presentation.FootprintStyle == FootprintStyle.Bid)
                    return bidVolume;
                else if (presentation.FootprintStyle == FootprintStyle.Ask)
                    return askVolume;
                else
                    return bidVolume + askVolume;
            }
            else if (presentation.ClusterScaleSource == ClusterDataSource.Delta)
                return Math.Abs(askVolume - bidVolume);
            else if (presentation.ClusterScaleSource == ClusterDataSource.TradesNumber)
                return number;

            return 0;
        }

        /// <summary>
        /// Outside Custom mode the brush depends only on the color source, and Delta picks by sign,
        /// e.g. ask 80 and bid 120 give delta -40 and NegativeDeltaBrush. Custom mode compares
        /// against FILTER3, then FILTER2, then FILTER1 and takes the first one met, so the
        /// thresholds must rise from 1 to 3 or a higher one shadows the lower ones.
        /// </summary>
        public System.Windows.Media.Brush GetClusterBackBrush(
            int footprint,
            Int64 bidVolume, Int64 askVolume, Int64 number)
        {
            if (((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ColorMode != ColorMode.Custom)
            {

                if (((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterColorSource == ClusterDataSource.Volume)
                    return ((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterBrush;
                else if (((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterColorSource == ClusterDataSource.Delta)
                {
                    Int64 delta = askVolume - bidVolume;
                    if (delta > 0)
                        return ((IFootprintIndicator)Indicator).FootprintPresentation[footprint].PositiveDeltaBrush;
                    else if (delta < 0)
                        return ((IFootprintIndicator)Indicator).FootprintPresentation[footprint].NegativeDeltaBrush;
                    else
                        return ((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterBrush;
                }
                else if (((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterColorSource == ClusterDataSource.TradesNumber)
                    return ((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterBrush;
            }
            else
            {
                FootprintPresentation presentation = ((IFootprintIndicator)Indicator).FootprintPresentation[footprint];

                Int64 value = GetClusterColorValue(
                    presentation,
                    bidVolume, askVolume, number);

                // Example: filters 100, 500 and 1000 with LESS at 80: 600 picks COLOR2, 50 picks
                // LESS_COLOR, and 90 matches nothing and falls through to null.
                if (value >= presentation.CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER3])
                    return presentation.CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR3];
                else if (value >= presentation.CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER2])
                    return presentation.CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR2];
                else if (value >= presentation.CustomValueFilter[FootprintBaseMVC.CUSTOM_FILTER1])
                    return presentation.CustomValueBrush[FootprintBaseMVC.CUSTOM_COLOR1];
                else if (value < presentation.CustomValueFilter[FootprintBaseMVC.CUSTOM_LESS_FILTER])
                    return presentation.CustomValueBrush[FootprintBaseMVC.CUSTOM_LESS_COLOR];
            }

            return null;
        }

        /// <summary>
        /// The same mapping as the scale value but driven by ClusterColorSource; Delta is absolute,
        /// so the Custom thresholds see its size and not its sign.
        /// </summary>
        private Int64 GetClusterColorValue(
            FootprintPresentation presentation,
            Int64 bidVolume, Int64 askVolume, Int64 number)
        {
            if (presentation.ClusterColorSource == ClusterDataSource.Volume)
            {
                if (presentation.FootprintStyle == FootprintStyle.Bid)
                    return bidVolume;
                else if (presentation.FootprintStyle == FootprintStyle.Ask)
                    return askVolume;
                else
                    return bidVolume + askVolume;
            }
            else if (presentation.ClusterColorSource == ClusterDataSource.Delta)
                return Math.Abs(askVolume - bidVolume);
            else if (presentation.ClusterColorSource == ClusterDataSource.TradesNumber)
                return number;

            return 0;
        }

        /// <summary>
        /// The same mapping again, driven by ClusterGradientSource.
        /// </summary>
        public Int64 GetClusterGradientValue(
            FootprintPresentation presentation,
            Int64 bidVolume, Int64 askVolume, Int64 number)
        {
            if (presentation.ClusterGradientSource == ClusterDataSource.Volume)
            {
                if (presentation.FootprintStyle == FootprintStyle.Bid)
                    return bidVolume;
                else if (presentation.FootprintStyle == FootprintStyle.Ask)
                    return askVolume;
                else
                    return bidVolume + askVolume;
            }
            else if (presentation.ClusterGradientSource == ClusterDataSource.Delta)
                return Math.Abs(askVolume - bidVolume);
            else if (presentation.ClusterGradientSource == ClusterDataSource.TradesNumber)
                return number;
            return 0;
        }

        /// <summary>
        /// Custom mode gives NA, Volume with a Bid or Ask style gives that side, and Solid mode
        /// with a Delta source gives the side by sign, e.g. -40 gives Bid; every other combination,
        /// such as Volume with both sides, gives NA.
        /// </summary>
        public TradeSide GetClusterTradeSide(
            FootprintPresentation presentation,
            Int64 delta)
        {
            if (presentation.ColorMode == ColorMode.Custom)
                return TradeSide.NA;

            if (presentation.ClusterColorSource == ClusterDataSource.Volume)
            {
                if (presentation.FootprintStyle == FootprintStyle.Bid)
                    return TradeSide.Bid;
                else if (presentation.FootprintStyle == FootprintStyle.Ask)
                    return TradeSide.Ask;
            }

            if (presentation.ColorMode == ColorMode.Solid && presentation.ClusterColorSource == ClusterDataSource.Delta)
            {
                return delta < 0 ? TradeSide.Bid : delta > 0 ? TradeSide.Ask : TradeSide.NA;
            }
            return TradeSide.NA;
        }
        #endregion

        public override void PrepareRenderArgs(RenderArgs e)
        {
            base.PrepareRenderArgs(e);

            // The caller must pass FootprintRenderArgs, or the cast throws InvalidCastException.
            FootprintRenderArgs fpRenderArgs = (FootprintRenderArgs)e;

            fpRenderArgs.BarWidth = Indicator.GetBarWidth();
            fpRenderArgs.BarSpace = Indicator.GetBarSpace();

            // Reset so the loop below counts from zero; the count is the number of presentations
            // whose style is not None.
            fpRenderArgs.SidesCount = 0;

            for (int i = 0; i < ((IFootprintIndicator)Indicator).FootprintPresentation.Length; i++)
                if (((IFootprintIndicator)Indicator).FootprintPresentation[i].FootprintStyle !=
                    FootprintStyle.None)
                    fpRenderArgs.SidesCount++;

            fpRenderArgs.Flags = FootprintRenderFlags.All;

            // One side gets the space left after the bar body, the inner margin and one outer
            // margin, e.g. BarSpace 100, BarWidth 10, INNER_MARGIN 2 and OuterMargin 3 give 85,
            // unless that is below FOOTRPRINT_SIDE_MIN_WIDTH.
            if (fpRenderArgs.SidesCount == 1)
                fpRenderArgs.Width = fpRenderArgs.SideWidth = Math.Max(FOOTRPRINT_SIDE_MIN_WIDTH,
                    fpRenderArgs.BarSpace - fpRenderArgs.BarWidth - INNER_MARGIN - (Indicator as mzFootprint).OuterMargin
                );
            else
            {
                // Zero or several sides land here. With the same numbers the total is 100 - 6 = 94
                // and each side 50 - 5 - 2 - 3 = 40, each floored at twice the side minimum.
                fpRenderArgs.Width = Math.Max(FOOTRPRINT_SIDE_MIN_WIDTH * 2,
                    fpRenderArgs.BarSpace - (Indicator as mzFootprint).OuterMargin * 2
                );

                fpRenderArgs.SideWidth = Math.Max(FOOTRPRINT_SIDE_MIN_WIDTH * 2,
                    fpRenderArgs.BarSpace / 2 - fpRenderArgs.BarWidth / 2 - INNER_MARGIN - (Indicator as mzFootprint).OuterMargin
                );
            }

            // Too narrow in total leaves only S/R zones, while a narrow side keeps everything but
            // text.
            if (fpRenderArgs.Width < RENDER_POC_MIN_WIDTH)
                fpRenderArgs.Flags = FootprintRenderFlags.SRZones;
            else if (fpRenderArgs.SideWidth < RENDER_LADDERS_SIDE_MIN_WIDTH)
                fpRenderArgs.Flags &= ~FootprintRenderFlags.Text;

            // The bar marker adds Ladder even when the flags were cut down to SRZones.
            if ((Indicator as mzFootprint).ShowBarMarker)
                fpRenderArgs.Flags |= FootprintRenderFlags.Ladder;
        }
    }
}
