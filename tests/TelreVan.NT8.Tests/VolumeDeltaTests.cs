using System;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Xunit;

namespace TelreVan.NT8.Tests
{
    public class VolumeDeltaTests
    {
        // The platform's depth events go to the concrete OrderBook, as OrderFlowBaseMVC.OnMarketDepth hands them on.
        private static MarketDepthResult Depth(OrderBookBase book, MarketDataType side, Operation op, int position, double price, long volume, string mm = "")
        {
            return book.OnMarketDepth((object)new MarketDepthEventArgs(side, op, position, price, volume, mm, DateTime.Today));
        }

        [Fact]
        public void DepthEventsInsertUpdateAndRemoveBookRows()
        {
            var book = new OrderBook(null, int.MaxValue, OrderBookBase.MULTIPLE_MARKETMAKER);
            Assert.True(Depth(book, MarketDataType.Ask, Operation.Add, 0, 100.25, 5).Result);
            Depth(book, MarketDataType.Ask, Operation.Add, 1, 100.5, 12);
            Depth(book, MarketDataType.Bid, Operation.Add, 0, 100, 7);
            Assert.Equal(100.25, book.BestOffer);
            Assert.Equal(100, book.BestBid);
            Assert.Equal(12, book.MaxVolume);

            Depth(book, MarketDataType.Ask, Operation.Update, 0, 100.25, 9);
            Assert.Equal(9, book.GetVolume(100.25, TradeSide.Ask));

            // Removing the largest row rescans the book for the new maximum.
            MarketDepthResult removed = Depth(book, MarketDataType.Ask, Operation.Remove, 1, 0, 0);
            Assert.True(removed.Result);
            Assert.Equal(100.5, removed.Price);
            Assert.Equal(9, book.MaxVolume);
            Assert.Single(book.Rows[(int) TradeSide.Ask]);

            // A remove past the end changes nothing and asks for no redraw.
            Assert.False(Depth(book, MarketDataType.Bid, Operation.Remove, 5, 0, 0).Result);
            Assert.Equal(16, book.GetTotalVolume(TradeSide.Ask) + book.GetTotalVolume(TradeSide.Bid));
        }

        [Fact]
        public void SeveralMarketMakersAtOnePriceAreSummedOnlyWhenAsked()
        {
            var multi = new OrderBook(null, 10, true);
            var single = new OrderBook(null, 10, false);
            foreach (var book in new OrderBookBase[] { multi, single })
            {
                Depth(book, MarketDataType.Bid, Operation.Add, 0, 99.75, 4, "A");
                Depth(book, MarketDataType.Bid, Operation.Add, 1, 99.75, 6, "B");
            }
            Assert.Equal(10, multi.GetVolume(99.75, TradeSide.Bid));
            Assert.Equal(4, single.GetVolume(99.75, TradeSide.Bid));
            Assert.Single(multi.AggregateCloneRows(TradeSide.Bid));
        }

        [Fact]
        public void RowsBeyondTheShownDepthAskForNoRedraw()
        {
            var book = new OrderBook(null, 2, true);
            Assert.True(Depth(book, MarketDataType.Ask, Operation.Add, 1, 101, 1).Result);
            Assert.False(Depth(book, MarketDataType.Ask, Operation.Add, 2, 102, 1).Result);
            // Inserts past the end append, so the gap collapses.
            Assert.Equal(2, book.Rows[(int) TradeSide.Ask].Count);
        }
    }
}
