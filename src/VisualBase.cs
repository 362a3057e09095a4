/*
 * Base for visuals drawn by an indicator, holding their owner and bounds. Render first sets the
 * adjusted index range on the render arguments and then has the subclass compute bounds, which
 * IsInside later uses for hit testing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreVan
{
    public abstract class VisualBase : IVisual
    {
        public IIndicator Indicator { get; protected set; }

        public IVisual Owner { get; }

        /// <summary>
        /// IsInside casts this value to RectangleF, so it must hold a RectangleF or be null.
        /// </summary>
        public object Bounds { get; set; }

        public VisualBase(IIndicator indicator, IVisual Owner)
        {
            this.Indicator = indicator;
            this.Owner = Owner;
        }

        public abstract object GetBoundsDx();

        public abstract void CalcBounds(RenderArgs e);

        public virtual bool IsInside(int x, int y)
        {
            if (Bounds == null)
                return false;

            return ((RectangleF)Bounds).Contains(x, y);
        }

        public virtual void Render(RenderArgs e)
        {
            // Runs before CalcBounds, so overrides of CalcBounds see the adjusted indexes already
            // set.
            PrepareRenderArgs(e);

            CalcBounds(e);
        }

        public virtual void PrepareRenderArgs(RenderArgs e)
        {
            // By default there is no adjustment: the adjusted indexes equal the requested ones.
            e.FromIndexAdjusted = e.FromIndex;
            e.ToIndexAdjusted = e.ToIndex;
        }

        protected virtual void CalcMaximalDisplayValues<T>(RenderArgs e, Dictionary<int, T> bars) { }

        public virtual void Clear() { }

        public abstract string ToPopupString();

        public virtual long GetMaximalVisibleValue() { return 0; }
    }
}
