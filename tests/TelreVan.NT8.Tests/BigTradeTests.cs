using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace TelreVan.NT8.Tests
{
    /// <summary>
    /// The tape (trades built from ticks) and the big-trade filters. The MVCs and marker views need WPF.
    /// </summary>
    public class BigTradeTests
    {
        private static readonly DateTime T0 = new DateTime(2024, 1, 2, 9, 30, 0);

        private static Trade MakeTrade(TradeSide side, DateTime time, int barIdx, params double[] priceVolume)
        {
            var trade = new Trade(side, time, Trade.RECONSTRUCTED_TRADE);
            for (int i = 0; i < priceVolume.Length; i += 2)
                trade.AddTick(priceVolume[i], (int)priceVolume[i + 1], 0, 0, 0, barIdx + i / 2);
            return trade;
        }

        [Fact]
        public void TradeSumsTicksPerPriceWithHighLowPocAndRange()
        {
            var trade = MakeTrade(TradeSide.Ask, T0, 5, 100.0, 3, 100.25, 10, 100.5, 4, 100.25, 2);

            Assert.Equal(19, trade.Volume);
            Assert.Equal(4, trade.Ticks.Count);
            Assert.Equal(12, trade.GetVolume(100.25));
            Assert.Equal(100.5, trade.Hi);
            Assert.Equal(100.0, trade.Lo);
            Assert.Equal(100.25, trade.POC);
            Assert.Equal(3, trade.RangeTicks);
            Assert.Equal(0.5, trade.GetRange(), 6);
            Assert.Equal(100.0, trade.StartPrice);
            Assert.Equal(100.25, trade.StopPrice);
            Assert.Equal(5, trade.StartBarIdx);
            Assert.Equal(8, trade.StopBarIdx);
            // A buy runs upwards: its high is on the last bar; a sell's high is on the first.
            Assert.Equal(8, trade.HiBarIdx);
            Assert.Equal(5, MakeTrade(TradeSide.Bid, T0, 5, 100.0, 1, 99.75, 1).HiBarIdx);
            Assert.Equal("10+4+3...", trade.TicksToString(3, true));
            Assert.Equal("3+10+4+2", trade.TicksToString(20, false));
        }

        [Fact]
        public void IcebergPressureAndMarketLimitQuantitiesGoToExistingLevelsOnly()
        {
            var trade = MakeTrade(TradeSide.Bid, T0, 1, 100.0, 5, 99.75, 5);

            trade.AddIcebergQty(100.0, 3);
            trade.AddIcebergQty(100.0, 2);
            trade.SetDomPressureQty(99.75, 7);
            trade.SetDomPressureQty(99.75, 4);       // replaces
            trade.AddMarketLimitQty(99.75, 6);
            trade.AddIcebergQty(99.5, 50);           // no such level: ignored
            trade.SetDomPressureQty(99.5, 50);

            Assert.Equal(5, trade.IcebergVolume);
            Assert.Equal(5, trade.GetIcebergVolume(100.0));
            Assert.Equal(4, trade.DomPressureVolume);
            Assert.Equal(4, trade.GetDOMPressureVolume(99.75));
            Assert.Equal(6, trade.MarketLimitVolume);
            Assert.Equal(10, trade.Volume);
            Assert.Equal(2, trade.RangeTicks);

            // The marker view takes a copy: the copy has its own id and its own levels.
            var copy = new Trade(trade);
            copy.AddIcebergQty(100.0, 1);
            Assert.NotEqual(trade.Id, copy.Id);
            Assert.Equal(6, copy.IcebergVolume);
            Assert.Equal(5, trade.IcebergVolume);
            Assert.Equal(trade.DomPressureVolume, copy.DomPressureVolume);
        }

        [Fact]
        public void TradeListKeepsTheLastTradesAndTellsTheTimeWindow()
        {
            var list = new TradeList();
            Assert.Null(list.GetHighest());
            Assert.True(list.OutOfTime(T0, 10));

            var a = MakeTrade(TradeSide.Ask, T0, 1, 100.0, 1, 101.0, 1);
            var b = MakeTrade(TradeSide.Bid, T0.AddSeconds(5), 2, 102.0, 1);
            var c = MakeTrade(TradeSide.Bid, T0.AddSeconds(8), 3, 99.0, 1);
            list.Add(a, 2);
            list.Add(b, 2);
            Assert.Same(b, list.GetHighest());
            Assert.Same(a, list.GetLowest());
            Assert.False(list.OutOfTime(T0.AddSeconds(10), 10));
            Assert.True(list.OutOfTime(T0.AddSeconds(11), 10));

            list.Add(c, 2);                           // full: the oldest goes
            Assert.Equal(2, list.Count);
            Assert.DoesNotContain(a, list);
            Assert.Same(c, list.GetLowest());

            Assert.Same(b, ((IEnumerable<ITrade>)list).First());   // an enumeration left early
            Assert.Equal(new ITrade[] { b, c }, ((IEnumerable<ITrade>)list).ToArray());   // does not cut the next one short
        }

        [Fact]
        public void CumulatedTradeNetsOpposingSidesAndRunsInTheNetDirection()
        {
            var cumulated = new CumulatedTrade(MakeTrade(TradeSide.Ask, T0, 1, 100.0, 7));
            cumulated.Add(MakeTrade(TradeSide.Ask, T0, 1, 100.25, 3));
            Assert.Equal(TradeSide.Ask, cumulated.CumulatedSide);
            Assert.Equal(10, cumulated.CumulatedVolume);
            Assert.Equal(100.0, cumulated.StartPrice);
            Assert.Equal(100.25, cumulated.StopPrice);

            cumulated.Add(MakeTrade(TradeSide.Bid, T0.AddSeconds(1), 2, 100.0, 12));
            Assert.Equal(TradeSide.Bid, cumulated.CumulatedSide);
            Assert.Equal(2, cumulated.CumulatedVolume);
            Assert.Equal(100.25, cumulated.StartPrice);
            Assert.Equal(100.0, cumulated.StopPrice);
            Assert.Equal(22, cumulated.Volume);
            Assert.Equal(3, cumulated.Trades.Count);
            Assert.Equal(T0, cumulated.Time);
        }

        [Fact]
        public void FilterRangeIsInclusiveAndMinusOneLeavesTheMaximumOpen()
        {
            Assert.True(TelreVan.Helper.CheckFilter(50, 50, 100));
            Assert.True(TelreVan.Helper.CheckFilter(100, 50, 100));
            Assert.False(TelreVan.Helper.CheckFilter(101, 50, 100));
            Assert.False(TelreVan.Helper.CheckFilter(49, 50, -1));
            Assert.True(TelreVan.Helper.CheckFilter(1000000, 50, -1));
        }

        [Fact]
        public void TradesViewHoldsAtMostMaxViewsAndDropsTheOldestBar()
        {
            var view = new TradesViewBase(null, 3);
            var big = MakeTrade(TradeSide.Ask, T0, 1, 100.0, 90);
            view.Add(big);
            view.Add(MakeTrade(TradeSide.Bid, T0, 2, 100.0, 40));
            var newest = MakeTrade(TradeSide.Ask, T0, 2, 100.0, 30);
            view.Add(newest);
            Assert.Equal(3, view.ViewsCount);
            Assert.Equal(90, view.MaxVolume);
            Assert.Same(newest, view[2][0]);          // newest first within a bar

            view.Add(MakeTrade(TradeSide.Bid, T0, 3, 100.0, 10));
            Assert.Equal(3, view.ViewsCount);
            Assert.False(view.ContainsKey(1));
            Assert.Equal(40, view.MaxVolume);         // the evicted trade held the maximum

            view.MaxViewsCount = 1;
            view.Add(MakeTrade(TradeSide.Bid, T0, 4, 100.0, 5));
            Assert.Equal(3, view.ViewsCount);         // one out, one in per add
            Assert.Same(newest, Assert.Single(view[2])); // the oldest bar gives up its oldest trade
            Assert.Equal(30, view.MaxVolume);

            view.Clear();
            Assert.Equal(0, view.ViewsCount);
            Assert.Equal(0, view.MaxVolume);

            // A rebuild adds the chosen trades oldest first, as they came live, so a new trade evicts bar 10's oldest.
            view.MaxViewsCount = 3;
            var b = MakeTrade(TradeSide.Ask, T0, 10, 100.0, 2);
            view.Add(MakeTrade(TradeSide.Ask, T0, 10, 100.0, 1));
            view.Add(b);
            view.Add(MakeTrade(TradeSide.Bid, T0, 11, 100.0, 3));
            view.Add(MakeTrade(TradeSide.Bid, T0, 12, 100.0, 4));
            Assert.Same(b, Assert.Single(view[10]));
        }
    }
}
