/*
 * Plain carriers for quote, execution and order-book events. A BarIdx or BarVolume of -1,
 * DateTime.MinValue and TradeSide.NA are the defaults for fields that were not set.
 */
using System;
using System.Collections.Generic;

namespace TelreVan
{
	public class QuoteEventArgs
	{
		public int BarIdx = -1;
		public TradeSide Side = TradeSide.NA;
		public double Price;
		public DateTime Time = DateTime.MinValue;
		public Int64 Volume;

		public QuoteEventArgs()
		{
		}

		public QuoteEventArgs(int barIdx, double price, long volume, DateTime time, TradeSide side)
		{
			this.BarIdx = barIdx;
			this.Side = side;
			this.Price = price;
			this.Time = time;
			this.Volume = volume;
		}
	}

	public class ExecutionEventArgs : IMarketDataEvent
	{
		public int BarIdx { get; set; } = -1;
		public double Price { get; set; }
		public double PriorPrice { get; set; }
		public DateTime Time { get; set; } = DateTime.MinValue;
		public TradeSide Side { get; set; } = TradeSide.NA;
		public Int64 TickVolume { get; set; }
		/// <summary>
		/// Starts at -1, unlike TickVolume and EffectiveVolume, which start at 0.
		/// </summary>
		public Int64 BarVolume { get; set; } = -1;
		public Int64 EffectiveVolume { get; set; }

		public bool FirstTickOfBar { get; set; }
		public bool MainDataSeriesLastTickOfBar { get; set; }
		public bool FirstBarOfSession { get; set; }
		public bool FirstOneMinuteBar { get; set; }
		public bool OneMinuteBarOnClose { get; set; }
		/// <summary>
		/// Set while the indicator is not working (outside its working time).
		/// </summary>
		public bool Idle { get; set; }
	}

	public abstract class OrderBookEventArgs
	{
		public bool IsReset;
		public TradeSide Side;
		public string MarketMaker;

		public int Position;
		public OrderBookOperation Operation;
		public double Price;
		public DateTime Time;
		public Int64 Volume;

		public List<OrderBookPosition> Rows;

		public override string ToString()
		{
			return string.Format("{0} MM:'{1}' Position:{2} {3} @{4} {5}-Lot {6}", Side, MarketMaker, Position, Operation, Price, Volume, Time);
		}

	}

	/// <summary>
	/// Result reports success, and Price holds the price it refers to.
	/// </summary>
	public class MarketDepthResult
	{
		public Boolean Result;
		public double Price;
	}
}
