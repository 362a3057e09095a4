/*
 * Tracks one bar's open, high, low and close from a stream of prices, with flags showing whether
 * the latest price set a new high or a new low. The bar index is taken from the indicator's
 * current bar when the candle is created, and Render computes bounds only for bars in view or for
 * candles with a tail.
 */
using System;

namespace TelreVan
{
	public abstract class CandleBase : VisualBase
	{
		public int BarIdx
		{
			get { return _BarIdx; }
			protected set { _BarIdx = value; }
		}

		public double Open
		{
			get { return _Open; }
			protected set { _Open = value; }
		}

		public double Close
		{
			get { return _Close; }
			protected set { _Close = value; }
		}

		public double Hi
		{
			get { return _Hi; }
			protected set { _Hi = value; }
		}

		public double Lo
		{
			get { return _Lo; }
			protected set { _Lo = value; }
		}

		public bool IsNewHi
		{
			get { return _IsNewHi; }
			private set { _IsNewHi = value; }
		}

		public bool IsNewLo
		{
			get { return _IsNewLo; }
			private set { _IsNewLo = value; }
		}

		private int _BarIdx;
		private double _Open;
		private double _Close;
		private double _Hi;
		private double _Lo;
        private bool _IsNewHi;
		private bool _IsNewLo;
		private bool FirstValue = true;

		public CandleBase(IIndicator Indicator, IVisual Owner)
			: base(Indicator, Owner)
		{
			BarIdx = Indicator.__CurrentBar;
		}

		/// <summary>
		/// The first value sets all four prices and both flags. Later values move Hi or Lo only
		/// when strictly beyond them. For example, 10, 12, 11 gives Hi 12 and Close 11, with both
		/// flags false after the 11.
		/// </summary>
		public virtual void OnBarUpdate(double value)
		{
			if (FirstValue == true)
			{
				Open = Close = Hi = Lo = value;
				IsNewLo = IsNewHi = true;
				FirstValue = false;
			}
			else
			{
                IsNewHi = value > Hi;
                IsNewLo = value < Lo;

                if (IsNewHi == true)
                {
                    Hi = value;
                }
                if (IsNewLo == true)
                {
                    Lo = value;
                }

                Close = value;
			}
		}

        public virtual void OnBarUpdate(ExecutionEventArgs e)
        {
            this.OnBarUpdate(e.Price);
        }

        public virtual Boolean HasTail()
        {
            return false;
        }
		
		public override void Render(RenderArgs e)
		{
			// Bars left of the visible range are skipped unless a subclass reports a tail that may
			// reach into view.
			if (BarIdx >= e.FromIndex || HasTail())
                CalcBounds(e);
		}
	}
}
