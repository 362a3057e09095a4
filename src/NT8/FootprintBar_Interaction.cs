/*
 * Hit-tests a point against the bar's Bounds rectangle and supplies the bar's popup text, which
 * here is an empty string.
 */
using System;
using System.Linq;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Core;

namespace TelreVan.NT8
{
    public partial class FootprintBar
    {
        public override bool IsInside(int x, int y)
        {
            return ((SharpDX.RectangleF)Bounds).Contains(x, y);
        }

        public override string ToPopupString()
        {
            return "";
        }
    }
}
