/*
 * Base for views that keep one view item per model item marked HasView: Build clears and recreates
 * the items from the ViewModel's model, Reset either rebuilds or resets each item, and subclasses
 * handle single-item and bulk updates, drawing and graphics resources. ViewAttribute marks
 * properties that affect only the view, and HasViewAttribute checks for it by property name.
 * FootprintView collects a view per footprint bar of the render range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using SharpDX;
using SharpDX.Direct2D1;

namespace TelreVan
{
    /// <summary>
    /// The view of a model: one view item per model item that has a view. It draws them and
    /// follows the model's updates.
    /// </summary>
    public abstract class View : IEnumerable<IViewItem>, IDisposable
    {
        public IIndicator Indicator { get; private set; }
        public ViewModel ViewModel { get; private set; }
        public IController Controller { get; private set; }
        public System.Drawing.RectangleF Bounds { get; set; }

        protected View(IIndicator indicator, ViewModel viewModel, IController controller)
        {
            Indicator = indicator;
            ViewModel = viewModel;
            Controller = controller;
        }

        public abstract IEnumerator<IViewItem> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public abstract void Clear();
        public abstract IViewItem CreateAddViewItem(IModelItem2 modelItem);
        public abstract void RemoveItem(IViewItem item);
        public abstract void OnModelItemUpdate(IModelItem2 modelItem);
        public abstract void OnModelItemsUpdate();
        public abstract void Render(RenderArgs args);

        /// <summary>
        /// Makes a view item for every model item that has a view.
        /// </summary>
        public virtual void Build()
        {
            Clear();
            // Runs over a copy of the model, so the loop is unaffected if the model changes while
            // items are made; OnModelItemsUpdate then runs once for the whole set.
            foreach (IModelItem2 modelItem in ViewModel.Model.ToList())
                if (modelItem.HasView)
                    CreateAddViewItem(modelItem);
            OnModelItemsUpdate();
        }

        /// <summary>
        /// Resets every item; with resetItems the items are made anew from the model.
        /// </summary>
        public virtual void Reset(bool resetItems)
        {
            // Without resetItems each existing item is reset in place, iterating over a copy of
            // this view's items.
            if (resetItems)
                Build();
            else
                foreach (IViewItem item in this.ToList())
                    item.Reset();
        }

        public virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        public IViewItem GetViewItem(IModelItem2 modelItem)
        {
            // Matches by reference and returns null when the model item has no view item; the
            // search is linear.
            return this.FirstOrDefault(x => x.ModelItem == modelItem);
        }

        /// <summary>
        /// Releases only graphics, through DisposeGraphics, which does nothing unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void Dispose()
        {
            DisposeGraphics();
        }

        protected virtual void CreateGraphics() { }

        protected virtual void DisposeGraphics() { }

        public static bool HasViewAttribute(Type t, string propertyName)
        {
            // Only public instance properties are searched, by exact, case-sensitive name; an
            // unknown name gives false.
            PropertyInfo property = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == propertyName);
            return property != null && property.GetCustomAttribute(typeof(ViewAttribute)) != null;
        }
    }

    /// <summary>
    /// Marks a property whose change rebuilds the view only, as [Model] does for the model.
    /// </summary>
    public class ViewAttribute : Attribute
    {
    }

    public abstract class ViewBase
    {
        public abstract void Prepare(RenderArgs args);
        public abstract void Render(RenderArgs args);
    }

    public class FootprintView : ViewBase
    {
        protected FootprintBaseMVC mvc;
        /// <summary>
        /// Filled anew by each Prepare call.
        /// </summary>
        protected List<FootprintBarView> items;

        public FootprintView(FootprintBaseMVC mvc)
        {
            this.mvc = mvc;
        }

        /// <summary>
        /// Builds a fresh list on each call, newest bar first, from ToIndex down to FromIndex;
        /// indexes with no footprint bar are skipped.
        /// </summary>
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
