// Stand-in for the charting platform (NinjaTrader.Cbi), which can't be had here: instruments and the depth operation.
using System;

namespace NinjaTrader.Cbi
{
	/// <summary>The kind of change a market-depth event makes to the book.</summary>
	public enum Operation
	{
		Add,
		Update,
		Remove,
	}

	/// <summary>Instrument-wide settings shared by all contracts of a product.</summary>
	public class MasterInstrument
	{
		public MasterInstrument(double tickSize)
		{
			TickSize = tickSize;
		}

		public double TickSize { get; set; }

		/// <summary>The price rounded to the nearest multiple of TickSize (unchanged when TickSize is not positive).</summary>
		public double RoundToTickSize(double price)
		{
			if (TickSize <= 0)
				return price;
			return Math.Round(Math.Round(price / TickSize, MidpointRounding.AwayFromZero) * TickSize, 10);
		}
	}

	/// <summary>A tradable instrument.</summary>
	public class Instrument
	{
		public Instrument(string fullName, double tickSize)
		{
			MasterInstrument = new MasterInstrument(tickSize);
		}

		public MasterInstrument MasterInstrument { get; private set; }
	}
}
