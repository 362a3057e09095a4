/*
 * Groups several Trade objects into one aggregate that is itself a Trade, built from the first
 * trade through the base constructor. Every added trade is kept in Trades and its ticks are passed
 * to AddTick. Time comes from the first trade, while the highest and lowest trades are looked up
 * in the list.
 */
using System;

namespace TelreVan
{
    public class AggregatedTrade : Trade, IAggregatedTrade, ITrade
    {
        public TradeList Trades { get; private set; }
        public DateTime Time { get { return Trades[0].Time; } }
        public Trade HighestTrade { get { return Trades.GetHighest(); } }
        public Trade LowestTrade { get { return Trades.GetLowest(); } }

        /// <summary>
        /// Builds the base from the seed trade, then takes the next value of priorId as its own Id.
        /// The seed becomes Trades[0], which is what Time reads.
        /// </summary>
        public AggregatedTrade ( Trade trade )
            : base( trade )
        {
            priorId++;
            Id = priorId;
            Trades = new TradeList();
            Trades.Add( trade );
        }

        public virtual void Add ( Trade trade )
        {
            Trades.Add( trade );

            // Only the first tick of the added trade is placed at its StartBarIdx; every later
            // tick goes to StopBarIdx.
            bool first = true;
            foreach ( var tick in trade.Ticks )
            {
                AddTick( tick , first ? trade.StartBarIdx : trade.StopBarIdx );
                first = false;
            }
        }

        public Trade GetTradeById ( long id )
        {
            foreach ( var trade in Trades )
                if ( trade.Id == id )
                    return trade;
            return null;
        }

        public override string ToString ()
        {
            return string.Format( "{0} {1} {2}/{3}-Lot @{4}-{5} {6}-{7} Aggr={8}" , Side , Time , Volume , IcebergVolume , Hi , Lo , StartBarIdx , StopBarIdx , Trades.Count );
        }

        public virtual string TradesToString ( bool orderTicks )
        {
            // res starts null, so the first line gets no leading newline. Trades with side NA
            // print as "+" and all others as "-".
            string res = null;
            foreach ( var trade in Trades )
            {
                if ( !string.IsNullOrEmpty( res ) )
                    res += "\n";
                res += ( trade.Side == TradeSide.NA ? "+" : "-" ) + trade.Volume + ": " + trade.TicksToString( 20 , orderTicks );
            }
            return res;
        }
    }
}
