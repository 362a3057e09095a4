/*
 * Holds the settings for one footprint render pass: the footprint indicator, bars keyed by int,
 * render flags that start as All, width values, and paired boolean switches. The value switches
 * start false and the First switches start true. The 0 and 1 constants below give names to the two
 * slots of the paired switches.
 */
using System;
using System.Collections.Generic;

namespace TelreVan
{
public class BaseFootprintRenderArgs : RenderArgs
    {
        public IFootprintIndicator Indicator;
        public Dictionary<int, IFootprintBar> ChartBars;
        public FootprintRenderFlags Flags = FootprintRenderFlags.All;
        public int SidesCount;
        public float Width;
        public float SideWidth;
        public bool[] RenderValues = new bool[2] { false, false };
        public bool[] RenderBarStatisticValues = new bool[2] { false, false };
        public bool RenderGridStatisticValues;
        public bool[] First = new bool[2] { true, true };
        public bool BarStatisticFirst = true;
        public bool GridStatisticFirst = true;
        /// <summary>
        /// Only the indicator is stored; every other field keeps its initializer until a caller
        /// sets it.
        /// </summary>
        public BaseFootprintRenderArgs(IFootprintIndicator Indicator)
           
        {this.Indicator = Indicator;}

       public static readonly int ONE_COLUMN_STATISTICS = 0;
        public static readonly int TWO_COLUMNS_STATISTICS = 1;
       public static readonly int IMBALANCE_ZONE = 0;
       public static readonly int ABSORPTION_ZONE = 1;
     public float SRZoneMaximalEnd;
    
    public float float_0 ;
    
    
    
    }
}
