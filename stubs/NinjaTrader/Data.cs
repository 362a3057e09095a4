// Stand-in for the charting platform (NinjaTrader.Data), which can't be had here: market data events, bars and sessions.
using System;
using System.Collections.Generic;
using NinjaTrader.Cbi;

namespace NinjaTrader.Data
{
	/// <summary>The side or kind of a market data item.</summary>
	public enum MarketDataType
	{
		Ask,
		Bid,
		Last,
	}

	/// <summary>A level I market data item (a trade or a best bid/ask change).</summary>
	public class MarketDataEventArgs : EventArgs
	{
		public MarketDataEventArgs(double ask, double bid, double price, Instrument instrument, bool isReset,
			MarketDataType marketDataType, double last, DateTime time, long volume, long serial)
		{
			Ask = ask;
			Bid = bid;
			Price = price;
			MarketDataType = marketDataType;
			Time = time;
			Volume = volume;
		}

		/// <summary>The item the host plays in: type, price, volume, time and the best bid/ask at that moment.</summary>
		public MarketDataEventArgs(MarketDataType marketDataType, double price, long volume, DateTime time, double bid, double ask)
			: this(ask, bid, price, null, false, marketDataType, marketDataType == MarketDataType.Last ? price : 0, time, volume, 0)
		{
		}

		public double Ask { get; private set; }
		public double Bid { get; private set; }
		public double Price { get; private set; }
		public MarketDataType MarketDataType { get; private set; }
		public DateTime Time { get; private set; }
		public long Volume { get; private set; }

	}

	/// <summary>A level II (order book) change.</summary>
	public class MarketDepthEventArgs : EventArgs
	{
		public MarketDepthEventArgs(MarketDataType marketDataType, Operation operation, int position, double price,
			long volume, string marketMaker, DateTime time, bool isReset = false)
		{
			MarketDataType = marketDataType;
			Operation = operation;
			Position = position;
			Price = price;
			Volume = volume;
			MarketMaker = marketMaker;
			Time = time;
			IsReset = isReset;
		}

		/// <summary>Ask or Bid: the side of the book.</summary>
		public MarketDataType MarketDataType { get; private set; }
		public Operation Operation { get; private set; }
		/// <summary>Row in the book, 0 = best price.</summary>
		public int Position { get; private set; }
		public double Price { get; private set; }
		public long Volume { get; private set; }
		public string MarketMaker { get; private set; }
		public DateTime Time { get; private set; }
		/// <summary>True when the whole book is cleared.</summary>
		public bool IsReset { get; private set; }

	}

	/// <summary>How bars are built.</summary>
	public enum BarsPeriodType
	{
		Tick,
		Minute,
	}

	/// <summary>The bar type and size (for example Minute 5, Tick 1).</summary>
	public class BarsPeriod
	{
		public BarsPeriodType BarsPeriodType { get; set; } = BarsPeriodType.Minute;
		public int Value { get; set; } = 1;
	}

	/// <summary>The bars of a data series: one time, open, high, low, close and volume per bar, oldest first.</summary>
	public class Bars
	{
		internal readonly List<DateTime> times = new List<DateTime>();
		internal readonly List<double> highs = new List<double>();
		internal readonly List<double> lows = new List<double>();
		internal readonly List<double> closes = new List<double>();
		internal readonly List<double> volumes = new List<double>();

		public Bars()
		{
			BarsPeriod = new BarsPeriod();
			SessionLength = TimeSpan.FromDays(1);
		}

		public BarsPeriod BarsPeriod { get; set; }

		/// <summary>True when historical bars were built from replayed ticks (so OnMarketData sees history too).</summary>
		public bool IsTickReplay { get; set; }

		/// <summary>Time of day a trading session starts (default midnight).</summary>
		public TimeSpan SessionBegin { get; set; }

		/// <summary>Length of a trading session (default a whole day, that is always in session).</summary>
		public TimeSpan SessionLength { get; set; }

		public int Count { get { return times.Count; } }

		/// <summary>Index of the bar being processed (the owner's CurrentBar).</summary>
		public int CurrentBar { get; internal set; } = -1;

		/// <summary>True when the bar being processed is the first bar of its session.</summary>
		public bool IsFirstBarOfSession { get { return IsFirstBarOfSessionByIndex(CurrentBar); } }

		public bool IsFirstBarOfSessionByIndex(int index)
		{
			if (index < 0 || index >= Count)
				return false;
			if (index == 0)
				return true;
			return SessionIterator.SessionStart(this, times[index], true) != SessionIterator.SessionStart(this, times[index - 1], true);
		}

		public DateTime GetTime(int index) { return Get(times, index); }
		public double GetHigh(int index) { return Get(highs, index); }
		public double GetLow(int index) { return Get(lows, index); }

		/// <summary>Index of the first bar whose time is at or after the given time (Count - 1 when all are earlier, -1 when empty).</summary>
		public int GetBar(DateTime time)
		{
			if (Count == 0)
				return -1;
			int index = times.BinarySearch(time);
			if (index < 0)
				index = ~index;
			return Math.Min(index, Count - 1);
		}

		/// <summary>Appends a bar.</summary>
		public void Add(DateTime time, double open, double high, double low, double close, double volume)
		{
			times.Add(time);
			highs.Add(high);
			lows.Add(low);
			closes.Add(close);
			volumes.Add(volume);
		}

		/// <summary>Applies a trade to the last bar: close, high, low and volume.</summary>
		public void UpdateLast(double price, double volume)
		{
			int i = Count - 1;
			if (i < 0)
				return;
			closes[i] = price;
			highs[i] = Math.Max(highs[i], price);
			lows[i] = Math.Min(lows[i], price);
			volumes[i] += volume;
		}

		private static T Get<T>(List<T> list, int index)
		{
			return index >= 0 && index < list.Count ? list[index] : default(T);
		}
	}

	/// <summary>Walks the trading sessions of a bars series (sessions start at Bars.SessionBegin and last Bars.SessionLength).</summary>
	public class SessionIterator
	{
		private readonly Bars bars;

		public SessionIterator(Bars bars)
		{
			this.bars = bars;
		}

		/// <summary>True when the time lies inside a session. With includesEndTimeStamp a time equal to the session end is inside
		/// (bar times stamp the bar's close), and the session start is not.</summary>
		public bool IsInSession(DateTime time, bool includesEndTimeStamp, bool isIntraday)
		{
			if (!isIntraday)
				return true;
			DateTime start = SessionStart(bars, time, includesEndTimeStamp);
			DateTime end = start + Length(bars);
			return includesEndTimeStamp ? time > start && time <= end : time >= start && time < end;
		}

		private static TimeSpan Length(Bars bars)
		{
			return bars == null || bars.SessionLength <= TimeSpan.Zero ? TimeSpan.FromDays(1) : bars.SessionLength;
		}

		internal static DateTime SessionStart(Bars bars, DateTime time, bool includesEndTimeStamp)
		{
			TimeSpan begin = bars == null ? TimeSpan.Zero : bars.SessionBegin;
			DateTime probe = includesEndTimeStamp && time > DateTime.MinValue ? time.AddTicks(-1) : time;
			DateTime start = probe.Date + begin;
			if (start > probe)
				start = start.AddDays(-1);
			return start;
		}
	}
}
