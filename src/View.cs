using System.Collections.Generic;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using SharpDX;
using SharpDX.Direct2D1;

namespace TelreVan
{
    /// <summary>
    /// Builds a per-frame list of bar views from the newest visible index down to the oldest,
    /// skipping indexes with no footprint bar.
    /// </summary>
    public class FootprintView : ViewBase
    {
        protected FootprintBaseMVC mvc;
        protected List<FootprintBarView> items;

        public FootprintView(FootprintBaseMVC mvc)
        {
            this.mvc = mvc;
        }

        public override void Prepare(RenderArgs args)
        {
            items = new List<FootprintBarView>();

            for (int i = args.ToIndex; i >= args.FromIndex; i--)
            {
                IFootprintBar fpb;
                if (mvc.FootprintBars.Bars.TryGetValue(i, out fpb))
                {
                    FootprintBarView item = new FootprintBarView((FootprintBarBase)fpb);

                    items.Add(item);
                }
            }
        }

        public override void Render(RenderArgs args)
        {
        }

    }

    public class FootprintBarView
    {
        private FootprintBarBase bar;

        public FootprintBarView(FootprintBarBase bar)
        {
            this.bar = bar;
        }
    }
}
