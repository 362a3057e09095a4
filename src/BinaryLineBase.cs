/*
 * Keeps a per-bar series of values, each with an Active or Inactive state, in a sorted dictionary
 * keyed by bar index. Set, TryGet and CurrentState all lock the dictionary, so writes from data
 * handling and reads from rendering are serialised. Subclasses supply the drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreVan
{
	public abstract class BinaryLineBase
	{
		public enum SerieItemState
		{
			Inactive,
			Active
		}

		public class SerieItem
		{
			public double Value;
			public SerieItemState State;
			public SerieItem(double value, SerieItemState state)
			{
				Value = value;
				State = state;
			}
		}
		protected IIndicator Indicator;

		protected SortedDictionary<int, SerieItem> series;

        /// <summary>
        /// State of the highest bar index stored, or Inactive when the series is empty.
        /// </summary>
        public SerieItemState CurrentState
        {
            get
            {
                lock (series)
                {
                    return series.Count > 0 ? series[series.Keys.Max()].State : SerieItemState.Inactive;
                }
            }
        }
	
		public BinaryLineBase(IIndicator Indicator)
		{
			this.Indicator = Indicator;
			series = new SortedDictionary<int, SerieItem>();
		}

		/// <summary>
		/// Writing a bar index again replaces its earlier item.
		/// </summary>
		public void Set(int barIdx, double value, SerieItemState state)
		{
			lock (series)
			{
				series[barIdx] = new SerieItem(value, state);
			}
		}

		public Boolean TryGet(int barIdx, out SerieItem item)
		{
			// Like Set and CurrentState, this read locks the series.
			lock (series)
			{
				return series.TryGetValue(barIdx, out item);
			}
		}

		public abstract void Render(BinaryLineBaseRenderArgs args);
	}

	public class BinaryLineBaseRenderArgs
	{
		public RenderArgs _RenderAgrs;
		public TelreVan.NT8.PerBarBinaryLine.BinaryLineRenderDetails RenderDetails;
	}
}
