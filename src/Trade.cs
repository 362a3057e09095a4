/*
 * Builds a one-sided trade from executed ticks. It keeps the raw tick list and a per-price
 * profile, and computes summed volumes, price extremes and the point of control from that profile
 * on each read. AddTick grows a trade: it appends the tick, merges its volumes into the profile
 * entry for that price, fixes the start bar and start price on the first tick and moves the stop
 * values on every tick. The Add and Set quantity methods adjust a price level that already exists
 * and ignore any other price. Ids come from a static counter shared by all instances, so each
 * construction, copies included, gets a new id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreVan
{
    public class Trade : ITrade
    {
        /// <summary>
        /// Shared by every Trade instance and incremented before it is assigned, so the first trade
        /// created gets Id 1.
        /// </summary>
        protected static long priorId = 0;

        public List<Tick> Ticks { get; private set; }

        /// <summary>
        /// Keyed by exact double price. Updates replace an entry with a new TickVolume object
        /// instead of changing the old one.
        /// </summary>
        public Dictionary<double, TickVolume> TickProfile { get; private set; }

        public long Id { get; protected set; }

        public TradeSide Side { get; protected set; }

        public DateTime Time { get; protected set; }

        public int StartBarIdx { get; protected set; }

        public int StopBarIdx { get; protected set; }

        /// <summary>
        /// An Ask trade takes its high bar from the stop bar; every other side takes it from the
        /// start bar. For example, an Ask trade from bar 10 to bar 12 has HiBarIdx 12 and LoBarIdx
        /// 10.
        /// </summary>
        public int HiBarIdx => Side == TradeSide.Ask ? StopBarIdx : StartBarIdx;

        public int LoBarIdx => Side == TradeSide.Ask ? StartBarIdx : StopBarIdx;

        public double StartPrice { get; protected set; }

        public double StopPrice { get; protected set; }

        /// <summary>
        /// These sums run over the whole profile on each read and are not cached, so the cost grows
        /// with the number of price levels.
        /// </summary>
        public int Volume => TickProfile.Sum(kv => kv.Value.Volume);

        public int IcebergVolume => TickProfile.Sum(kv => kv.Value.IcebergVolume);

        public int DomPressureVolume => TickProfile.Sum(kv => kv.Value.DomPressureVolume);

        public int MarketLimitVolume => TickProfile.Sum(kv => kv.Value.MarketLimitVolume);

        /// <summary>
        /// An empty profile gives 0 instead of throwing, so Hi and Lo are both 0 for a trade with
        /// no ticks.
        /// </summary>
        public double Hi => TickProfile.Count > 0 ? TickProfile.Max(kv => kv.Key) : 0d;

        public double Lo => TickProfile.Count > 0 ? TickProfile.Min(kv => kv.Key) : 0d;

        /// <summary>
        /// Picks the first price whose volume reaches the maximum, so a tie goes to whichever key
        /// the dictionary enumerates first. First throws on an empty profile, so read this only
        /// after at least one tick.
        /// </summary>
        public double POC => TickProfile
            .Where(kv => kv.Value.Volume >= TickProfile.Max(kv2 => kv2.Value.Volume))
            .First().Key;

        /// <summary>
        /// Counts the distinct prices that traded, not the ticks between Lo and Hi.
        /// </summary>
        public int RangeTicks => TickProfile.Count;

        public bool Smart { get; set; }

        /// <summary>
        /// Only the constructors set this; Reset leaves it as it is.
        /// </summary>
        public bool Reconstructed { get; }

        /// <summary>
        /// Named values to pass as the constructor's reconstructed argument.
        /// </summary>
        public readonly static bool RECONSTRUCTED_TRADE = true;

        public readonly static bool SINGLE_TRADE = false;

        public Trade(TradeSide side, DateTime time, bool reconstructed)
        {
            priorId++;

            this.Id = priorId;
            this.Ticks = new List<Tick>();
            this.TickProfile = new Dictionary<double, TickVolume>();
            this.Side = side;
            this.Time = time;

            this.Reconstructed = reconstructed;
        }

        /// <summary>
        /// Makes a deep copy: ticks and profile entries are rebuilt as new objects, so later
        /// changes to the copy do not reach the source. The copy gets a fresh Id, so Equals between
        /// the copy and its source returns false.
        /// </summary>
        public Trade(Trade trade)
        {
            priorId++;

            this.Id = priorId;
            this.Ticks = new List<Tick>();
            foreach (var tick in trade.Ticks)
            {
                this.Ticks.Add(new Tick
                {
                    Price = tick.Price,
                    Volume = tick.Volume,
                    IcebergVolume = tick.IcebergVolume,
                    DomPressureVolume = tick.DomPressureVolume,
                    MarketLimitVolume = tick.MarketLimitVolume
                });
            }
            this.TickProfile = new Dictionary<double, TickVolume>();
            foreach (var kv in trade.TickProfile)
            {
                this.TickProfile[kv.Key] = new TickVolume
                {
                    Volume = kv.Value.Volume,
                    IcebergVolume = kv.Value.IcebergVolume,
                    DomPressureVolume = kv.Value.DomPressureVolume,
                    MarketLimitVolume = kv.Value.MarketLimitVolume
                };
            }
            this.Side = trade.Side;
            this.Time = trade.Time;
            this.StartBarIdx = trade.StartBarIdx;
            this.StopBarIdx = trade.StopBarIdx;
            this.StartPrice = trade.StartPrice;
            this.StopPrice = trade.StopPrice;
            this.Smart = trade.Smart;

            this.Reconstructed = trade.Reconstructed;
        }

        /// <summary>
        /// Empties ticks and profile and zeros the id, bar indexes and prices, so the same instance
        /// can be refilled through AddTick, which treats a zero start bar and start price as unset.
        /// Smart and Reconstructed keep their values.
        /// </summary>
        public void Reset()
        {
            this.Ticks.Clear();
            this.TickProfile.Clear();
            this.Id = 0;
            this.Side = TradeSide.NA;
            this.Time = DateTime.MinValue;
            this.StopBarIdx = 0;
            this.StartBarIdx = 0;
            this.StopPrice = this.StartPrice = 0;
        }

        /// <summary>
        /// Trades are equal by Id alone; prices and volumes are not compared.
        /// </summary>
        public bool Equals(ITrade Trade)
        {
            return Trade != null && Trade.Id == Id;
        }

        public override string ToString()
        {
            // Placeholders 10 and 11 are placed after 2 and 3, so the volume, iceberg, DOM
            // pressure and market-limit figures print together, separated by slashes.
            return String.Format("{0} {1} {2}/{3}/{10}/{11}-Lot @{4}-{5} {6}-{7} ticks {8}: {9}"
                , Side, Time, Volume, IcebergVolume, Hi, Lo, StartBarIdx, StopBarIdx, Ticks.Count
                , TicksToString(20, true), DomPressureVolume, MarketLimitVolume);
        }

        public virtual void RefreshView()
        {
        }

        public bool Intersects(Trade trade)
        {
            // Both trades must span the same start and stop bars, and their prices must overlap
            // strictly. For example, Hi 10 and Lo 8 against Hi 9 and Lo 7: 10 >= 9, so the test is
            // 9 > 8, which is true. Ranges that only touch at one price return false.
            return
                StartBarIdx == trade.StartBarIdx
                && StopBarIdx == trade.StopBarIdx
                && (Hi >= trade.Hi ? trade.Hi > Lo : Hi > trade.Lo);
        }

        public bool Intersects(double hi, double lo)
        {
            // The overlap test is inclusive. Hi 10 and Lo 8 against hi 8 and lo 5 gives 10 >= 5
            // and 8 <= 8, so the result is true.
            return Hi >= lo && Lo <= hi;
        }

        /// <summary>
        /// Each call appends one Tick and merges its volumes into the profile by price. Ticks at
        /// the same price add up: 5 and then 3 at price 100 leave a Volume of 8 at 100, while Ticks
        /// holds two entries.
        /// </summary>
        public virtual void AddTick(double price, int volume, int icebergVolime, int domPressureVolume, int marketLimitVolume, int BarIdx)
        {
            Ticks.Add(new Tick { Price = price, Volume = volume, IcebergVolume = icebergVolime, DomPressureVolume = domPressureVolume, MarketLimitVolume = marketLimitVolume });

            if (TickProfile.TryGetValue(price, out var tv))
            {
                TickProfile[price] = new TickVolume
                {
                    Volume = tv.Volume + volume,
                    IcebergVolume = tv.IcebergVolume + icebergVolime,
                    DomPressureVolume = tv.DomPressureVolume + domPressureVolume,
                    MarketLimitVolume = tv.MarketLimitVolume + marketLimitVolume
                };
            }
            else
            {
                TickProfile[price] = new TickVolume
                {
                    Volume = volume,
                    IcebergVolume = icebergVolime,
                    DomPressureVolume = tv.DomPressureVolume + domPressureVolume,
                    MarketLimitVolume = tv.MarketLimitVolume + marketLimitVolume
                };
            }

            // Zero marks the start bar and start price as unset, so the first nonzero value fixes
            // them and later ticks only move the stop values.
            if (StartBarIdx == 0)
                StartBarIdx = BarIdx;

            StopBarIdx = BarIdx;

            if (StartPrice == 0d)
                StartPrice = price;

            StopPrice = price;
        }

        public virtual void AddTick(Tick tick, int BarIdx)
        {
            this.AddTick(tick.Price, tick.Volume, tick.IcebergVolume, tick.DomPressureVolume, tick.MarketLimitVolume, BarIdx);
        }

        /// <summary>
        /// Changes only a price already in the profile. A price that never traded is ignored, and
        /// no tick is added.
        /// </summary>
        public void AddIcebergQty(double price, int icebergVolume)
        {
            if (TickProfile.TryGetValue(price, out var tv))
            {
                TickProfile[price] = new TickVolume
                {
                    Volume = tv.Volume,
                    IcebergVolume = tv.IcebergVolume + icebergVolume,
                    DomPressureVolume = tv.DomPressureVolume,
                    MarketLimitVolume = tv.MarketLimitVolume
                };
            }
        }

        public void AddDomPressureQty(double price, int domPressureVolume)
        {
            if (TickProfile.TryGetValue(price, out var tv))
            {
                TickProfile[price] = new TickVolume
                {
                    Volume = tv.Volume,
                    IcebergVolume = tv.IcebergVolume,
                    DomPressureVolume = tv.DomPressureVolume + domPressureVolume,
                    MarketLimitVolume = tv.MarketLimitVolume
                };
            }
        }

        /// <summary>
        /// Unlike AddDomPressureQty, this replaces the level's value instead of adding to it.
        /// </summary>
        public void SetDomPressureQty(double price, int domPressureVolume)
        {
            if (TickProfile.TryGetValue(price, out var tv))
            {
                TickProfile[price] = new TickVolume
                {
                    Volume = tv.Volume,
                    IcebergVolume = tv.IcebergVolume,
                    DomPressureVolume = domPressureVolume,
                    MarketLimitVolume = tv.MarketLimitVolume
                };
            }
        }

        public void AddMarketLimitQty(double price, int marketLimitVolume)
        {
            if (TickProfile.TryGetValue(price, out var tv))
            {
                TickProfile[price] = new TickVolume
                {
                    Volume = tv.Volume,
                    IcebergVolume = tv.IcebergVolume,
                    DomPressureVolume = tv.DomPressureVolume,
                    MarketLimitVolume = tv.MarketLimitVolume + marketLimitVolume
                };
            }
        }

        public void SetMarketLimitQty(double price, int marketLimitVolume)
        {
            if (TickProfile.TryGetValue(price, out var tv))
            {
                TickProfile[price] = new TickVolume
                {
                    Volume = tv.Volume,
                    IcebergVolume = tv.IcebergVolume,
                    DomPressureVolume = tv.DomPressureVolume,
                    MarketLimitVolume = marketLimitVolume
                };
            }
        }

        /// <summary>
        /// Returns 0 for a price the trade never traded.
        /// </summary>
        public long GetVolume(double price)
        {
            return TickProfile.TryGetValue(price, out var tv) ? tv.Volume : 0;
        }

        public long GetIcebergVolume(double price)
        {
            return TickProfile.TryGetValue(price, out var tv) ? tv.IcebergVolume : 0;
        }

        public long GetDOMPressureVolume(double price)
        {
            return TickProfile.TryGetValue(price, out var tv) ? tv.DomPressureVolume : 0;
        }

        /// <summary>
        /// Returns 0 for an empty trade, because Hi and Lo both fall back to 0.
        /// </summary>
        public double GetRange()
        {
            return Hi - Lo;
        }

        /// <summary>
        /// Joins up to limit tick volumes with "+", largest first when order is true. For example,
        /// volumes 5, 3 and 7 with limit 2 and order true give "7+5...". With no ticks the result
        /// stays null.
        /// </summary>
        public String TicksToString(int limit, bool order)
        {
            string result = null;

            int count = limit;

            // Works on a copy so that sorting never reorders Ticks itself.
            var ticks = Ticks.ToList();

            if (order)
            {
                ticks = ticks
                    .OrderByDescending(kv => kv.Volume)
                    .ToList();
            }

            foreach (var tick in ticks)
            {
                if (--count < 0)
                    break;

                if (!String.IsNullOrEmpty(result))
                    result += "+";

                result += tick.Volume;
            }

            // Appends "..." whenever the tick count exceeds limit, that is, when some ticks were
            // left out.
            if (limit < Ticks.Count())
                result += "...";

            return result;
        }
    }
}
