using System;
using System.Collections.Generic;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using Xunit;

namespace TelreVan.NT8.Tests
{
	/// <summary>
	/// The order book (MD0) as the platform's depth events reach it, and the per-bar imbalance
	/// series (MD4). The MVC, the blocks, the migrations and the alert need WPF and are not run here.
	/// </summary>
	public class MarketDepthTests
	{
		static readonly DateTime T = new DateTime(2024, 1, 2, 10, 0, 0);

		static MarketDepthEventArgs Depth(MarketDataType side, Operation op, int position, double price, long volume, string marketMaker = "", bool isReset = false)
		{
			return new MarketDepthEventArgs(side, op, position, price, volume, marketMaker, T, isReset);
		}

		/// <summary>
		/// A depth event carrying a snapshot of rows, as the book takes on a side's first event.
		/// </summary>
		class SnapshotEventArgs : OrderBookEventArgs
		{
			public SnapshotEventArgs(TradeSide side, int position, double price, long volume, params OrderBookPosition[] rows)
			{
				Side = side;
				Operation = OrderBookOperation.Update;
				Position = position;
				Price = price;
				Volume = volume;
				Rows = new List<OrderBookPosition>(rows);
			}
		}

		class Line : BinaryLineBase
		{
			public Line() : base(null) { }
			public override void Render(BinaryLineBaseRenderArgs args) { }
		}

		[Fact]
		public void DepthEventsKeepRowsBestPricesAndMaxVolume()
		{
			var book = new OrderBook(null, 10, false);

			Assert.True(book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 0, 100.25, 30)).Result);
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 1, 100.50, 80));
			book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 0, 100.00, 25));
			book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 1, 99.75, 20));

			Assert.Equal(100.25, book.BestOffer);
			Assert.Equal(100.00, book.BestBid);
			Assert.Equal(30, book.GetSpreadVolume(TradeSide.Ask));
			Assert.Equal(80, book.MaxVolume);

			// An update of the largest row to less rescans the book for the new maximum.
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Update, 1, 100.50, 10));
			Assert.Equal(30, book.MaxVolume);

			// Removing row 0 moves the next row up to the best price.
			var removed = book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Remove, 0, 0, 0));
			Assert.True(removed.Result);
			Assert.Equal(100.00, removed.Price);
			Assert.Equal(99.75, book.BestBid);
			Assert.Equal(40, book.GetTotalVolume(TradeSide.Ask));
		}

		[Fact]
		public void OutOfRangePositionsAppendIgnoreOrHide()
		{
			var book = new OrderBook(null, 1, false);
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 0, 100.25, 30));

			// A Remove past the end changes nothing and asks for no redraw.
			Assert.False(book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Remove, 5, 0, 0)).Result);
			// An Update one past the end appends; further out it is dropped.
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Update, 1, 100.50, 40));
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Update, 7, 101.00, 90));
			// An Insert past the end appends, but outside MarketDepth it is not visible.
			Assert.False(book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 9, 100.75, 5)).Result);

			Assert.Equal(new[] { 100.25, 100.50, 100.75 }, book.Rows[(int) TradeSide.Ask].ConvertAll(r => r.Price));
			Assert.Equal(40, book.MaxVolume);
			// Only the displayed depth counts in the side volume.
			Assert.Equal(30, book.GetVolume(TradeSide.Ask));
			// Anything that is not a platform depth event is refused.
			Assert.False(book.OnMarketDepth("no depth event").Result);
		}

		[Fact]
		public void MarketMakersAreSummedPerPriceOnlyWhenMultiple()
		{
			var multiple = new OrderBook(null, 10, true);
			var single = new OrderBook(null, 10, false);
			foreach (var book in new[] { multiple, single })
			{
				book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 0, 100.00, 10, "A"));
				book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 1, 100.00, 15, "B"));
				book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 2, 99.75, 7, "A"));
			}

			Assert.Equal(25, multiple.GetVolume(100.00, TradeSide.Bid));
			Assert.Equal(10, single.GetVolume(100.00, TradeSide.Bid));
			Assert.Equal(25, multiple.GetSpreadVolume(TradeSide.Bid));

			var rows = multiple.AggregateCloneRows(TradeSide.Bid);
			Assert.Equal(new[] { 100.00, 99.75 }, rows.ConvertAll(r => r.Price));
			Assert.Equal(new long[] { 25, 7 }, rows.ConvertAll(r => r.Volume));
			Assert.Equal(3, single.AggregateCloneRows(TradeSide.Bid).Count);
		}

		[Fact]
		public void RangesAndVolumesRunFromTheSpreadOutwards()
		{
			var book = new OrderBook(null, 2, false);
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 0, 100.25, 30));
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 1, 100.50, 20));
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 2, 100.75, 10));
			book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 0, 100.00, 40));

			double hi, lo;
			book.GetRange(out hi, out lo);
			// The deepest displayed row on each side, clamped to the rows there are.
			Assert.Equal(100.50, hi);
			Assert.Equal(100.00, lo);

			Assert.Equal(50, book.GetVolumeTillPrice(hi, TradeSide.Ask));
			Assert.Equal(40, book.GetVolumeTillPrice(lo, TradeSide.Bid));
			Assert.Equal(30, book.GetVolume(100.50, 100.75, TradeSide.Ask));
			Assert.Equal(100.75, book.GetHi(0));
			Assert.Equal(99.00, new OrderBook(null, 2, false).GetLo(99.00));
			Assert.Equal(TradeSide.Bid, book.GetSideByPrice(100.00));
			Assert.Equal(TradeSide.Ask, book.GetSideByPrice(90.00));
		}

		[Fact]
		public void FirstEventLoadsTheSnapshotBeforeApplyingItself()
		{
			var book = new OrderBook(null, 10, false);
			Assert.True(book.FirstEvent[(int) TradeSide.Ask]);

			book.OnMarketDepth(new SnapshotEventArgs(TradeSide.Ask, 0, 100.25, 12,
				new OrderBookPosition(100.25, 60, ""), new OrderBookPosition(100.50, 45, "")));

			Assert.False(book.FirstEvent[(int) TradeSide.Ask]);
			Assert.True(book.FirstEvent[(int) TradeSide.Bid]);
			Assert.Equal(new long[] { 12, 45 }, book.Rows[(int) TradeSide.Ask].ConvertAll(r => r.Volume));
			Assert.Equal(45, book.MaxVolume);

			// Later events ignore any rows they carry.
			book.OnMarketDepth(new SnapshotEventArgs(TradeSide.Ask, 0, 100.25, 13, new OrderBookPosition(99, 999, "")));
			Assert.Equal(2, book.Rows[(int) TradeSide.Ask].Count);
		}

		[Fact]
		public void MaxVolumeIsTheLargestRowOfBothSides()
		{
			var book = new OrderBook(null, 10, false);
			book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 0, 100.00, 80));
			// A side's first event keeps the other side's larger maximum.
			book.OnMarketDepth(new SnapshotEventArgs(TradeSide.Ask, 0, 100.25, 60, new OrderBookPosition(100.25, 60, "")));
			Assert.Equal(80, book.MaxVolume);

			// Lowering the maximum rescans both sides, so the bid's 80 wins over the asks.
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 1, 100.50, 100));
			book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Update, 1, 100.50, 10));
			Assert.Equal(80, book.MaxVolume);
			// Removing the last row of the side with the maximum leaves the other side's.
			book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Remove, 0, 0, 0));
			Assert.Equal(60, book.MaxVolume);
		}

		[Fact]
		public void ResetEmptiesBothSides()
		{
			var book = new OrderBook(null, 10, false);
			// Sent as a platform event, and as MarketDepthMVC sends it, already converted.
			foreach (var send in new Func<MarketDepthEventArgs, MarketDepthResult>[] { e => book.OnMarketDepth(e), e => book.OnMarketDepth(new PlatformOrderBookEventArgs(e, book)) })
			{
				book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 0, 100.25, 30));
				book.OnMarketDepth(Depth(MarketDataType.Ask, Operation.Add, 1, 100.50, 5));
				book.OnMarketDepth(Depth(MarketDataType.Bid, Operation.Add, 0, 100.00, 80));

				Assert.True(send(Depth(MarketDataType.Ask, Operation.Update, 0, 100.75, 7, "", true)).Result);

				Assert.Empty(book.Rows[(int) TradeSide.Ask]);
				Assert.Empty(book.Rows[(int) TradeSide.Bid]);
				Assert.Equal(0, book.MaxVolume);
				Assert.Equal(0, book.BestBid);
			}
		}

		[Fact]
		public void ImbalanceLineKeepsOneStatePerBarAndReportsTheLast()
		{
			var line = new Line();
			Assert.Equal(BinaryLineBase.SerieItemState.Inactive, line.CurrentState);

			line.Set(5, 100.25, BinaryLineBase.SerieItemState.Active);
			line.Set(3, 100.50, BinaryLineBase.SerieItemState.Inactive);
			line.Set(5, 100.75, BinaryLineBase.SerieItemState.Active);

			BinaryLineBase.SerieItem item;
			Assert.True(line.TryGet(5, out item));
			Assert.Equal(100.75, item.Value);
			Assert.False(line.TryGet(4, out item));
			Assert.Equal(BinaryLineBase.SerieItemState.Active, line.CurrentState);
		}
	}
}
