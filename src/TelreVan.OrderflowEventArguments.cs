using System;

namespace TelreVan
{
    /// <summary>
    /// Value type holding one trade event. Volume is a long, while per-tick volumes elsewhere are
    /// ints.
    /// </summary>
    public struct OrderflowEventArguments
    {
        public double Price;
        public long Volume;
        public TradeSide Side;
        public DateTime Time;
    }

    /// <summary>
    /// Raised by a footprint bar for a detected imbalance or absorption.
    /// </summary>
    public delegate void OrderflowEventHandler(object sender, OrderflowEventArguments e);
}
