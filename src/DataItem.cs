/*
 * Holds one bar-level data record that is fed market events and linked to the record created
 * before it through Prior, forming a backward chain. Subclasses supply event handling, reset and
 * copying, while the completion and first-of-session flags live here.
 */
using System;
using static System.Math;

namespace TelreVan
{
	public abstract class DataItem : IDataItem
	{
		private readonly IIndicator _indicator;
		private bool _isCompleted;
		private bool _isFirstBarOfSession;
		private IDataItem _prior;
		private long _volume;

		public abstract void Clear();
		public abstract void OnDataEvent(IMarketDataEvent e);
		public abstract IDataItem Clone();

		public IIndicator Indicator { get { return _indicator; } }
		public bool IsCompleted { get { return _isCompleted; } protected set { _isCompleted = value; } }
		public bool IsFirstBarOfSession { get { return _isFirstBarOfSession; } protected set { _isFirstBarOfSession = value; } }
		public IDataItem Prior { get { return _prior; } protected set { _prior = value; } }
		public virtual long Volume { get { return _volume; } protected set { _volume = value; } }
		public int BeginBarIdx { get; protected set; }
		public DateTime Begin { get; protected set; }

		public DataItem(IIndicator indicator, IDataItem prior)
		{
			_indicator = indicator;
			Prior = prior;
			// The flag is read from the indicator when the item is constructed, so it reflects the
			// indicator's state at that moment.
			IsFirstBarOfSession = indicator.__IsFirstBarOfSession;
		}

		public void OnComplete() { IsCompleted = true; }
	}
}
