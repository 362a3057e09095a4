using System;
using NinjaTrader.Data;

namespace TelreVan.NT8
{
	/// <summary>
	/// A trade from the platform, classified by TickIndicator, as the MVCs take it.
	/// </summary>
	public class PlatformExecutionEventArgs : ExecutionEventArgs
	{
	}

	/// <summary>
	/// A best bid or ask quote from the platform for the bar it arrived in.
	/// </summary>
	public class PlatformQuoteEventArgs : QuoteEventArgs
	{
		public PlatformQuoteEventArgs(MarketDataEventArgs e, int barIdx)
			: base(barIdx, e.Price, e.Volume, e.Time, e.MarketDataType == MarketDataType.Ask ? TradeSide.Ask : TradeSide.Bid)
		{
		}
	}

	/// <summary>
	/// A platform depth change as the order book takes it. The platform sends no snapshot rows.
	/// </summary>
	public class PlatformOrderBookEventArgs : OrderBookEventArgs
	{
		public PlatformOrderBookEventArgs(MarketDepthEventArgs e, OrderBookBase book)
		{
			IsReset = e.IsReset;
			Side = e.MarketDataType == MarketDataType.Ask ? TradeSide.Ask : TradeSide.Bid;
			MarketMaker = e.MarketMaker;
			Position = e.Position;
			Operation = e.Operation == NinjaTrader.Cbi.Operation.Add ? OrderBookOperation.Insert : e.Operation == NinjaTrader.Cbi.Operation.Update ? OrderBookOperation.Update : OrderBookOperation.Remove;
			Price = e.Price;
			Time = e.Time;
			Volume = e.Volume;
		}
	}

	/// <summary>
	/// The order book kept from the platform's depth events.
	/// </summary>
	public class OrderBook : OrderBookBase
	{
		public OrderBook(ITickIndicator indicator, int marketDepth, bool multipleMarketMaker)
			: base(indicator, marketDepth, multipleMarketMaker)
		{
		}

		public override MarketDepthResult OnMarketDepth(object e)
		{
			MarketDepthEventArgs args = e as MarketDepthEventArgs;
			if (args == null)
				return new MarketDepthResult();
			return OnMarketDepth(new PlatformOrderBookEventArgs(args, this));
		}
	}
}
