/*
 * Extends RenderArgs with one extra double, SquarePerContract, for renderers that receive these
 * arguments.
 */
using System.Windows.Forms;
using TelreVan;
using NinjaTrader.Cbi;

namespace TelreVan
{
    public class BigTradeBaseRenderArgs:RenderArgs
    { 
        public double SquarePerContract { get; set; }
    }
}
