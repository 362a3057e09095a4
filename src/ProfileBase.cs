/*
 * Accumulates trade events into a price profile. It keeps net volume per price, separate bid and
 * ask ladders, open/high/low/close, begin and end times, a trade count and a per-minute set of
 * visited prices. Events enter through OnDataEvent, which updates the time bounds, adds volume to
 * the ladders and records the time-at-price mark. RemoveVolumeFromLadders takes volume back out,
 * and Clone builds an equivalent profile by replaying the ladders into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using static System.Linq.Enumerable;
using static System.Math;
using System.Linq;
using NinjaTrader.Cbi;

namespace TelreVan
{
	#region Profile
	// =========================================================================
	public class ProfileBase : DataItem
	{
		private readonly SortedDictionary<double, long> _Ladder;
		/// <summary>
		/// Indexed by TradeSide cast to int, with one ladder for Bid and one for Ask. Volume with
		/// side NA appears only in the net Ladder.
		/// </summary>
		private readonly SortedDictionary<double, long>[] _LadderBidAsk;

		public DateTime End { get; protected set; }

		public double High { get; private set; }
		public double Low { get; private set; }
		public double Open { get; private set; }
		public double Close { get; private set; }

		public SortedDictionary<double, long> Ladder { get { return _Ladder; } }
		public SortedDictionary<double, long>[] LadderBidAsk { get { return _LadderBidAsk; } }
		public TPOEvents TPOEvents { get; protected set; }
		public long BuyVolume { get; protected set; }
		public long SellVolume { get; protected set; }
		/// <summary>
		/// Only sided volume counts here, so NA volume sits in Ladder but not in Volume.
		/// </summary>
		public override long Volume { get { return BuyVolume + SellVolume; } }
		public long TradesNumber { get; protected set; }
		public bool IsEmpty { get { return Ladder.Count == 0; } }

		public ProfileBase(IIndicator indicator, IDataItem prior) : base(indicator, prior)
		{
			// The MaxValue/MinValue starting values let the first event's time and price win the
			// Min/Max comparisons.
			BeginBarIdx = -1;
			Begin = DateTime.MaxValue;
			End = DateTime.MinValue;
			High = double.MinValue;
			Low = double.MaxValue;
			_Ladder = new SortedDictionary<double, long>();
			_LadderBidAsk = new SortedDictionary<double, long>[2];
			LadderBidAsk[(int)TradeSide.Bid] = new SortedDictionary<double, long>();
			LadderBidAsk[(int)TradeSide.Ask] = new SortedDictionary<double, long>();
			TPOEvents = new TPOEvents();
		}

		public override IDataItem Clone()
		{
			var clone = new ProfileBase(Indicator, Prior);
			clone.IsFirstBarOfSession = IsFirstBarOfSession;
			clone.BeginBarIdx = BeginBarIdx;
			clone.Begin = Begin;
			clone.End = End;

			//Aggregate bid/ask volumes to net ladder and add to clone
            if (LadderBidAsk[(int)TradeSide.Bid].Count <= 0  &&  LadderBidAsk[(int)TradeSide.Ask].Count <= 0)
			{
				foreach (var priceVolume in Ladder) clone.AddVolumeToLadders(priceVolume.Key, priceVolume.Value, TradeSide.NA);
			}
			else
			{
				foreach (var priceVolume in LadderBidAsk[(int)TradeSide.Bid]) clone.AddVolumeToLadders(priceVolume.Key, priceVolume.Value, TradeSide.Bid);
				foreach (var priceVolume in LadderBidAsk[(int)TradeSide.Ask]) clone.AddVolumeToLadders(priceVolume.Key, priceVolume.Value, TradeSide.Ask);
				foreach (var priceVolume in Ladder)
				{
					long bidVolume, askVolume;
					LadderBidAsk[(int)TradeSide.Bid].TryGetValue(priceVolume.Key, out bidVolume);
					LadderBidAsk[(int)TradeSide.Ask].TryGetValue(priceVolume.Key, out askVolume);
					// The NA remainder is what the net level holds beyond both sides. For example,
					// net 10 with bid 3 and ask 5 gives 2 NA at that price.
					long naVolume = priceVolume.Value - bidVolume - askVolume;
					if (naVolume != 0) clone.AddVolumeToLadders(priceVolume.Key, naVolume, TradeSide.NA);
				}
			}

			// Each minute's price set is copied for the clone.
			foreach (var timePriceSet in TPOEvents) clone.TPOEvents.Add(timePriceSet.Key, new Dictionary<double, int>(timePriceSet.Value));

			clone.Open = Open;
			clone.Close = Close;
			clone.TradesNumber = TradesNumber;
			return clone;
		}

		public override void Clear()
		{
			IsFirstBarOfSession = false;
			BeginBarIdx = -1;
			Begin = DateTime.MaxValue;
			End = DateTime.MinValue;
			Close = Open = 0;
			High = double.MinValue;
			Low = double.MaxValue;
			Ladder.Clear();
			Ladder.Clear(); // clear twice, no mistake
			LadderBidAsk[(int)TradeSide.Bid].Clear();
			LadderBidAsk[(int)TradeSide.Ask].Clear();
			TPOEvents.Clear();
			SellVolume = 0;
			BuyVolume = 0;
			TradesNumber = 0;
		}

		public override void OnDataEvent(IMarketDataEvent e) { ProcessDataEvent(e); }

		protected virtual void ProcessDataEvent(IMarketDataEvent e)
		{
			// An empty ladder marks the first event, which fixes the begin time and bar index.
			if (Ladder.Count == 0)
			{
				Begin = e.Time;
				BeginBarIdx = e.BarIdx;
			}
			End = e.Time;

			// The returned price (the level key) is written back onto the event so the
			// time-at-price mark below uses it; Profile2 gives the event its trade price back.
			e.Price = AddVolumeToLadders(e.Price, e.EffectiveVolume, e.Side);
			// Counts events, not volume.
			TradesNumber++;
			ProcessTPOEvent(e);
		}

		public virtual void ProcessTPOEvent(IMarketDataEvent e)
		{
			//truncate time to the minute
			var timeRounded = new DateTime(e.Time.Year, e.Time.Month, e.Time.Day, e.Time.Hour, e.Time.Minute, 0);
			Dictionary<double, int> timePrice;
			if (!TPOEvents.TryGetValue(timeRounded, out timePrice))
			{
				timePrice = new Dictionary<double, int>();
				timePrice[e.Price] = 1;
				TPOEvents[timeRounded] = timePrice;
				return;
			}
			else
			{
				// Each price is marked at most once per minute and its count stays 1. Two ticks at
				// 100 within 10:15 give one entry.
				if (!timePrice.ContainsKey(e.Price)) timePrice[e.Price] = 1;
				return;
			}
		}

        //Returns price.
		protected virtual double AddVolumeToLadders(double price, long volume, TradeSide side)
		{
			// Open is the first price added after construction or Clear.
			if (Ladder.Count == 0) Open = price;
			Close = price;
			High = Max(High, price);
			Low = Min(Low, price);

			if (Ladder.ContainsKey(price)) Ladder[price] += volume;
			else Ladder[price] = volume;

			if (side != TradeSide.NA)
			{
				if (LadderBidAsk[(int)side].ContainsKey(price)) LadderBidAsk[(int)side][price] += volume;
				else LadderBidAsk[(int)side][price] = volume;
			}

			// Bid-side trades add to SellVolume and Ask-side trades add to BuyVolume.
			if (side == TradeSide.Bid) SellVolume += volume;
			else if (side == TradeSide.Ask) BuyVolume += volume;
			return price;
		}

		protected virtual void RemoveVolumeFromLadders(double price, long volume, TradeSide side)
		{
			if (Ladder.ContainsKey(price))
			{
				Ladder[price] -= volume;
				// Only an exact zero drops a level. High and Low are recomputed only then, and if
				// the ladder becomes empty they keep their previous values.
				if (Ladder[price] == 0)
				{
					Ladder.Remove(price);
					if (Ladder.Count > 0)
					{
						// The extremes are taken from the remaining levels, so removing the top or
						// bottom level shrinks the range.
						High = Ladder.Keys.Max();
						Low = Ladder.Keys.Min();
					}
				}
			}

			if (side != TradeSide.NA && LadderBidAsk[(int)side].ContainsKey(price))
			{
				LadderBidAsk[(int)side][price] -= volume;
				if (LadderBidAsk[(int)side][price] == 0) { LadderBidAsk[(int)side].Remove(price); }
			}

			// Side totals are reduced even when the price was not in that side's ladder.
			if (side == TradeSide.Bid) SellVolume -= volume;
			else if (side == TradeSide.Ask) BuyVolume -= volume;
		}

		/// <summary>
		/// Sums the side's ladder on each call instead of using the running totals.
		/// </summary>
		public long GetVolume(TradeSide side) { return LadderBidAsk[(int)side].Sum(kv => kv.Value); }
	}
	#endregion Profile
}
