using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreVan {
    /// <summary>
    /// Keeps one row list per side, indexed by the numeric value of TradeSide, with row 0 as the
    /// best price; rows arrive by position from depth events, not sorted here.
    /// </summary>
    public abstract class OrderBookBase : IRealtimeOrderBook
    {
        #region Members

        private int _marketDepth;
        /// <summary>
        /// Largest single-row volume across both sides together, since both sides update this one
        /// field.
        /// </summary>
        private long _maxVolume;
        private bool _multipleMarketMaker;
        private List<OrderBookPosition>[ ] _rows;
        private bool[] _firstEvent;
        public static readonly  bool         MULTIPLE_MARKETMAKER = true;
        private readonly   ITickIndicator _indicator;

        #endregion Members

        #region Properties

        /// <summary>
        /// Maximum rows shown in the order book
        /// </summary>
        public int MarketDepth
        {
            get { return _marketDepth; }
            set { _marketDepth = value; }
        }

        /// <summary>
        /// Maximum volume in the order book
        /// </summary>
        public Int64 MaxVolume
        {
            get { return _maxVolume; }
            private set { _maxVolume = value; }
        }

        /// <summary>
        /// When true, the volumes of rows at the same price are summed.
        /// </summary>
        public bool MultipleMarketMaker
        {
            get { return _multipleMarketMaker; }
            set { _multipleMarketMaker = value; }
        }

        public List<OrderBookPosition>[ ] Rows
        {
            get { return _rows; }
            private set { _rows = value; }
        }

        /// <summary>
        /// Best bid at any point in time
        /// </summary>
        public double BestBid
        {
            get
            {
                // Returns 0 when the side is empty, so callers cannot tell an empty book from a
                // real zero price.
                return Rows[(int) TradeSide.Bid].Count > 0 ? Rows[(int) TradeSide.Bid][0].Price : 0;
            }
        }

        /// <summary>
        /// Best offer at any point in time
        /// </summary>
        public double BestOffer
        {
            get
            {
                return Rows[(int) TradeSide.Ask].Count > 0 ? Rows[(int) TradeSide.Ask][0].Price : 0;
            }
        }

        /// <summary>
        /// True for a side until its first depth event arrived.
        /// That event may carry an initial snapshot of rows.
        /// </summary>
        public bool[ ] FirstEvent
        {
            get { return _firstEvent; }
            private set { _firstEvent = value; }
        }

        #endregion Properties

        /// <summary>
        /// Typed overload below does the actual work; this entry takes an untyped event for
        /// implementers to convert.
        /// </summary>
        public abstract MarketDepthResult OnMarketDepth(object e);

        public OrderBookBase(ITickIndicator Indicator, int marketDepth, bool multipleMarketMaker)
        {
            _indicator = Indicator;
            MarketDepth = marketDepth;
            MultipleMarketMaker = multipleMarketMaker;
            // Both sides start expecting their first event so an initial snapshot in e.Rows can
            // seed the list.
            FirstEvent = new bool[2];
            FirstEvent[(int) TradeSide.Bid] = true;
            FirstEvent[(int) TradeSide.Ask] = true;
            Rows = new List<OrderBookPosition>[2];
            Rows[(int) TradeSide.Ask] = new List<OrderBookPosition>();
            Rows[(int) TradeSide.Bid] = new List<OrderBookPosition>();
        }

        public MarketDepthResult OnMarketDepth(OrderBookEventArgs e)
        {
            MarketDepthResult result = new MarketDepthResult {Result = false, Price = e.Price};
            if (e.IsReset)
            {
                RemoveAll(e.Time, x => OnMarketDepth(x));
                result.Result = true;
                return result;
            }
            List<OrderBookPosition> rows = Rows[(int) e.Side];

            // The snapshot is loaded before the event itself is applied, so a first Update at
            // position 0 then overwrites row 0 of that snapshot.
            if (FirstEvent[(int) e.Side])
            {
                if (e.Operation == OrderBookOperation.Update
                    && e.Rows != null)
                {
                    for (int i = 0; i < e.Rows.Count; i++)
                        rows.Add(new OrderBookPosition(e.Rows[i].Price, e.Rows[i].Volume, e.Rows[i].MarketMaker));
                }

                if (rows.Count > 0)
                    MaxVolume = Math.Max(MaxVolume, rows.Max(x => x.Volume));

                FirstEvent[(int) e.Side] = false;
            }


            if (e.Operation == OrderBookOperation.Remove)
            {
                // A Remove past the end is ignored and returns Result false, so nothing is
                // redrawn.
                if (e.Position < rows.Count)
                {
                    result.Price = rows[e.Position].Price;
                    long og_volume = rows[e.Position].Volume;
                    rows.RemoveAt(e.Position);
                    RecalculateMaxVolume(og_volume); //only recalculate if we removed the MaxVolume
                }
                else
                    return result;
            }
            else if (e.Operation == OrderBookOperation.Update)
            {
                if (e.Position < rows.Count)
                {
                    rows[e.Position].MarketMaker = e.MarketMaker;
                    rows[e.Position].Price = e.Price;
                    long og_volume = rows[e.Position].Volume; //Store the original volume
                    rows[e.Position].Volume = e.Volume;

                    // Growing volume can only raise the maximum, so no scan is needed; shrinking
                    // it may have lowered the old maximum.
                    if (e.Volume >= MaxVolume)
                        //if new volume is bigger than MaxVolume, then new max
                        MaxVolume = e.Volume;
                    else
                        RecalculateMaxVolume(og_volume); //recalculate in case we updated MaxVolume.
                }
                else if (e.Position == rows.Count)
                {
                    rows.Add(new OrderBookPosition(e.Price, e.Volume, e.MarketMaker));
                    MaxVolume = Math.Max(MaxVolume, e.Volume);
                }
            }
            else if (e.Operation == OrderBookOperation.Insert)
            {
                // Inserts past the end append rather than throw, so a gap in positions collapses.
                if (e.Position >= rows.Count)
                    rows.Add(new OrderBookPosition(e.Price, e.Volume, e.MarketMaker));
                else
                    rows.Insert(e.Position, new OrderBookPosition(e.Price, e.Volume, e.MarketMaker));

                MaxVolume = Math.Max(MaxVolume, e.Volume);
            }

            // Result tells the caller a visible row changed: any position inside MarketDepth, or
            // any Remove, since a removal shifts visible rows up.
            result.Result = ((e.Position < MarketDepth
                                   || e.Operation == OrderBookOperation.Remove));

            return result;
        }
        /// <summary>
        /// Scans both sides only when the changed row held at least the current maximum; e.g. max
        /// 500, row of 300 removed, no scan.
        /// </summary>
        private void RecalculateMaxVolume(long Previously_removed_element_volume)
        {
            //It was possible that the MaxVolume element was removed or update with a lower volume
            //BUT it could also be that the removed/updated volume wasn't the MaxVolume, in which case we NEEDN'T/SHOULDN'T recalculate
            
            if(Previously_removed_element_volume >= MaxVolume)
                MaxVolume = Rows.SelectMany(x => x).Select(x => x.Volume).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Takes every row off both sides through the given handler, one platform Remove at
        /// position 0 at a time, so each removal follows the book's Remove rule.
        /// </summary>
        public void RemoveAll(DateTime time, Action<OrderBookEventArgs> remove)
        {
            foreach (TradeSide side in new[] { TradeSide.Ask, TradeSide.Bid })
                while (Rows[(int) side].Count > 0)
                    remove(new RemoveFirstRow(side, time));
        }

        /// <summary>
        /// Takes the best row off a side, as a platform Remove at position 0 would.
        /// </summary>
        private class RemoveFirstRow : OrderBookEventArgs
        {
            public RemoveFirstRow(TradeSide side, DateTime time)
            {
                Side = side;
                Operation = OrderBookOperation.Remove;
                Position = 0;
                Time = time;
            }
        }

        public long GetVolume(double price, TradeSide side)
        {
            // With several market makers per price the rows are summed; otherwise the first
            // matching row wins.
            if (MultipleMarketMaker)
                return Rows[(int) side].Where(x => x.Price == price).Sum(x => x.Volume);

            List<OrderBookPosition> list = Rows[(int) side].Where(x => x.Price == price).ToList();

            if (list.Count > 0)
                return list.First().Volume;
            else
                return 0;
        }

        /// <summary>
        /// Get BestBid/BestAsk volume
        /// </summary>
        /// <param name="side"></param>
        /// <returns></returns>
        public long GetVolume(TradeSide side)
        {
            // Sums only the first MarketDepth aggregated rows, i.e. the displayed depth, not the
            // whole side.
            return AggregateCloneRows(side).Sum(x => x.Volume);
        }

        public long GetTotalVolume(TradeSide side)
        {
            return Rows[(int) side].Sum(item => item.Volume);
        }

        /// <summary>
        /// Ask prices rise away from the spread and bid prices fall, so the range bounds swap
        /// meaning by side: for bids startPrice is the upper bound.
        /// </summary>
        public long GetVolume(double startPrice, double stopPrice, TradeSide side)
        {
            if (side == TradeSide.Ask)
                return Rows[(int) side].Where(item => item.Price >= startPrice && item.Price <= stopPrice).ToList().Sum(item => item.Volume);
            else
                return Rows[(int) side].Where(item => item.Price <= startPrice && item.Price >= stopPrice).ToList().Sum(item => item.Volume);
        }

        /// <summary>
        /// Get the sum of all volumes where price is less or equal to the given price
        /// </summary>
        /// <param name="price"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        public long GetVolumeTillPrice(double price, TradeSide side)
        {
            // Accumulates from the spread outwards: asks up to price, bids down to price.
            if (side == TradeSide.Ask)
                return Rows[(int) side].Where(item => item.Price <= price).ToList().Sum(item => item.Volume);
            else
                return Rows[(int) side].Where(item => item.Price >= price).ToList().Sum(item => item.Volume);
        }

        public long GetSpreadVolume(TradeSide side)
        {
            return Rows[(int) side].Count > 0 ? GetVolume(Rows[(int) side][0].Price, side) : 0;
        }

        public double GetSpread(TradeSide side)
        {
            return Rows[(int) side].Count > 0 ? Rows[(int) side][0].Price : 0;
        }

        public double GetHi(double bestOffer)
        {
            List<OrderBookPosition> positions = Rows[(int) TradeSide.Ask];
            // The last row is the deepest ask; with no asks the given best offer is returned
            // instead.
            return positions.Count > 0 ? positions[positions.Count - 1].Price : bestOffer;
        }

        public double GetLo(double bestBid)
        {
            List<OrderBookPosition> positions = Rows[(int) TradeSide.Bid];
            return positions.Count > 0 ? positions[positions.Count - 1].Price : bestBid;
        }

        /// <summary>
        /// Any price without bid volume is treated as ask, including prices with no volume on
        /// either side.
        /// </summary>
        public TradeSide GetSideByPrice(double price)
        {
            return GetVolume(price, TradeSide.Bid) > 0 ? TradeSide.Bid : TradeSide.Ask;
        }

        public void GetRange(out double hi, out double lo)
        {
            const double lo0 = 0,
                hi0 = 0;

            lo = lo0;
            hi = hi0;

            // Uses the deepest visible row, clamped to the row count; a MarketDepth of 0 would
            // index -1 and throw.
            if (Rows[(int) TradeSide.Ask].Count > 0)
                hi = Rows[(int) TradeSide.Ask][Math.Min(MarketDepth - 1, Rows[(int) TradeSide.Ask].Count - 1)].Price;

            if (Rows[(int) TradeSide.Bid].Count > 0)
                lo = Rows[(int) TradeSide.Bid][Math.Min(MarketDepth - 1, Rows[(int) TradeSide.Bid].Count - 1)].Price;
        }

        public List<OrderBookPosition> AggregateCloneRows(TradeSide side)
        {
            if (!MultipleMarketMaker)
                return Rows[(int) side].Take(Math.Min(Rows[(int) side].Count, MarketDepth)).ToList();

            // Grouping keeps first-seen price order, so aggregated rows stay in book order; Take
            // counts groups, not raw rows.
            return Rows[(int) side].GroupBy(x => (x.Price)).
                Select(y => new OrderBookPosition(y.Key, y.Sum(z => z.Volume), "")).Take(Math.Min(Rows[(int) side].Count, MarketDepth)).ToList();
        }
    }

}
