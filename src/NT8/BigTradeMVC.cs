/*
 * Binds the big-trade controller to the chart: it builds an order book, wraps each trade in a view
 * item, turns a mouse Y into a tick-rounded level and works out the time at which a dragged level
 * should stop. Level creation and stop-time calculation both read chart geometry through the
 * indicator, so their results follow the current scale, canvas and right margin.
 */
using System;
using SharpDX;

using s = System.Drawing;
using System.Windows.Media;
using System.Linq;


namespace TelreVan.NT8
{
    public class BigTradeMVC : BigTradeBaseMVC
    {
        private Brush buyShapeBrush;
        private Brush sellShapeBrush;

        public BigTradeMVC(mzBigTrade Indicator, Brush buyShapeBrush, Brush sellShapeBrush)
            : base(Indicator)
        {
            orderBook = new OrderBook(Indicator, int.MaxValue, OrderBookBase.MULTIPLE_MARKETMAKER);
            BuyShapeBrush = buyShapeBrush;
            SellShapeBrush = sellShapeBrush;
        }

        protected override BigTradeViewItemBase CreateAddView(Trade trade)
        {
            return new BigTradeViewItem(trade, TradesView);
        }

        public override LevelBase CreateLevel(IVisual owner, int y)
        {
            return ((LevelsIndicator)Indicator).CreateLevel(
                owner,
                Indicator.RoundToTickSize(
                    ((IChartHost)Indicator).__ChartScale.GetValueByY(y)
                ),
                false
            );
        }

        protected override System.DateTime CalcLevelStopTime(LevelBase level, int x)
        {
            int startX = Indicator.GetXByTime((level as ContinuousLevel).StartTime);
            // The duration is at least one bar space, so a drag left of the start or onto it still
            // gives a one-bar level; e.g. startX 300, x 280, bar space 12 gives a stop at X 312.
            int duration = Math.Max(x - startX, (int)Indicator.GetBarSpace());

            // Past the chart's right margin the stop becomes MaxValue, which
            // ContinuousLevel.AssignStop turns into an Infinite duration.
            if (startX + duration > Indicator.GetCanvasRight() - Indicator.ChartRightMargin)
                return System.DateTime.MaxValue;

            return Indicator.GetTimeByX(startX + duration);
        }

        public override void CreateSettingsForm()
        {
            if (SettingsForm == null)
                SettingsForm = new SettingsWindow(Indicator);
        }

        public override s.Point GetPosition(object e)
        {
            return Helper.GetPosition(e, (IChartHost)Indicator);
        }

        public Brush BuyShapeBrush { get => buyShapeBrush; set => buyShapeBrush = value; }
        public Brush SellShapeBrush { get => sellShapeBrush; set => sellShapeBrush = value; }
    }
}
