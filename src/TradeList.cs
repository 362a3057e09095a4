/*
 * Holds trades in the order they were added and acts as its own ITrade enumerator. A single
 * position cursor is shared by all enumeration through the ITradeList and IEnumerable<ITrade>
 * views. MoveNext at the end and Dispose both return the cursor to -1, so the next pass starts
 * over. Add with a cap drops the oldest entry to keep a rolling window, and OutOfTime tests that
 * window against a span in seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelreVan
{
    public class TradeList : List<Trade>, IDisposable, IEnumerator<ITrade>, ITradeList
    {
        /// <summary>
        /// A value of -1 means before the first item; Current is valid only after MoveNext has
        /// returned true.
        /// </summary>
        private int position = -1;

        public void Dispose()
        {
            Reset();
        }

        /// <summary>
        /// Returns null for an empty list. The comparison is strict, so on equal Hi the earliest
        /// trade is kept; GetLowest does the same for Lo.
        /// </summary>
        public Trade GetHighest()
        {
            Trade highest = null;

            foreach (var trade in this)
            {
                if (highest == null || trade.Hi > highest.Hi)
                {
                    highest = trade;
                }
            }

            return highest;
        }

        public Trade GetLowest()
        {
            Trade lowest = null;

            foreach (var trade in this)
            {
                if (lowest == null || trade.Lo < lowest.Lo)
                {
                    lowest = trade;
                }
            }

            return lowest;
        }

        ITrade ITradeList.this[int i] => this[i];

        public ITrade Current => this[position];

        object IEnumerator.Current => this[position];

        /// <summary>
        /// At the last index it resets and returns false, so after a complete pass the next
        /// MoveNext starts again from index 0.
        /// </summary>
        public bool MoveNext()
        {
            if (position == (Count - 1))
            {
                Reset();
                return false;
            }
            position++;
            return true;
        }

        public void Reset()
        {
            position = -1;
        }

        /// <summary>
        /// Returns this list itself, so every enumeration through this interface shares one
        /// position. A foreach over the TradeList type uses the enumerator of List&lt;Trade&gt;
        /// instead.
        /// </summary>
        IEnumerator<ITrade> IEnumerable<ITrade>.GetEnumerator()
        {
            return this;
        }

        /// <summary>
        /// When the list is full, index 0 is dropped before the new trade is added. With maxCount 3
        /// and three trades, the oldest one goes and the count stays 3.
        /// </summary>
        public void Add(Trade trade, int maxCount)
        {
            if (Count >= maxCount)
                RemoveAt(0);

            base.Add(trade);
        }

        public bool ContainsRange(TradeList trades)
        {
            foreach (var trade in trades)
                if (!this.Contains(trade))
                    return false;

            return true;
        }

        /// <summary>
        /// True when any trade is more than period seconds older than time, or when the list is
        /// empty. For example, a trade at second 0 and a time at second 5 with period 3 give 5 &gt;
        /// 3, so the result is true.
        /// </summary>
        public bool OutOfTime(DateTime time, int period) // the new trade is out of existing trades time
        {
            foreach (var trade in this)
            {
                if (time.Subtract(trade.Time).TotalSeconds > period)
                    return true;
            }

            return Count == 0;
        }
    }
}
