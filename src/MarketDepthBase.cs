namespace TelreVan
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	#region MarketDepthBlockDescriptor

	/// <summary>
	/// Represents contiguous price level that has permanent size exceed certain threshold.
	/// </summary>
	public class MarketDepthBlockDescriptor
	{
		/// <summary>
		/// Side: Bid or Offer
		/// </summary>
		public TradeSide Side;
		public int StartBarIdx;
		public int StopBarIdx;
		public double Price;
		public long Volume;

		public DateTime StartTime;
		public DateTime StopTime;

		#region CONSTRUCTOR

		public MarketDepthBlockDescriptor(TradeSide Side, int StartBarIdx, double Price, long Volume, DateTime StartTime)
		{
			this.Side = Side;
			this.StartBarIdx = StartBarIdx;
			this.StopBarIdx = StartBarIdx;
			this.Price = Price;
			this.Volume = Volume;

			// Start and stop times begin equal, so a new block spans a single moment. StopBarIdx
			// likewise starts at StartBarIdx.
			this.StartTime = StopTime = StartTime;
		}

		#endregion

		#region METHODS

		public override string ToString()
		{
			return String.Format("Side:{0} BarIdxs:{1}-{2} @{3} {4}-Lot {5}-{6}", Side, StartBarIdx, StopBarIdx, Price, Volume, StartTime, StopTime);
		}

		#endregion
	}

	#endregion

	#region MarketDepthBlocks

	/// <summary>
	/// Blocks are keyed by price, so only one block exists per price level.
	/// </summary>
	public class MarketDepthBlocks : Dictionary<double, IMarketDepthBlock>
	{
		#region METHODS

		public void RefreshModel(RefreshModelArgs args)
		{
			foreach (KeyValuePair<double, IMarketDepthBlock> kv in this)
				kv.Value.RefreshModel(args);
		}

		#endregion
	}

	#endregion

	#region MarketDepthMigrationBase

	/// <summary>
	/// Represents a visual element of market depth view in a market depth chart.
	/// </summary>
	public abstract class MarketDepthMigrationBase : CandleBase
	{
		#region PROPERTIES (BACKING FIELDS)

		private long bid;
		/// <summary>
		/// Bid (Ask Sell) side market depth absolute size.
		/// </summary>
		public long Bid
		{
			get { return bid; }
			private set { bid = value; }
		}

		private long offer;
		/// <summary>
		/// Offer (Bid Buy) side market depth absolute size.
		/// </summary>
		public long Offer
		{
			get { return offer; }
			private set { offer = value; }
		}

		private long openBid;
		/// <summary>
		/// Bid (Ask Sell) side market depth absolute size at the bar opening.
		/// </summary>
		public long OpenBid
		{
			get { return openBid; }
			private set { openBid = value; }
		}

		private long openOffer;
		/// <summary>
		/// Offer (Bid Buy) side market depth absolute size at the bar opening.
		/// </summary>
		public long OpenOffer
		{
			get { return openOffer; }
			private set { openOffer = value; }
		}

		#endregion

		#region PROPERTIES (BACKING FIELDS'S DERIVATIVES)

		/// <summary>
		/// Effective Bid (Ask Sell) side market depth pixels height.
		/// </summary>
		public long EffectiveBid
		{
			get
			{
				// In cumulate mode, the level at bar opening is added to the per-bar size.
				// Otherwise the raw size is used.
				if (!((IMarketDepthIndicator)Indicator).OverallLiquidityMigrationCumulate)
					return Bid;

				return Bid + OpenBid;
			}
		}

		/// <summary>
		/// Effective Offer (Bid Buy) side market depth pixels height.
		/// </summary>
		public long EffectiveOffer
		{
			get
			{
				if (!((IMarketDepthIndicator)Indicator).OverallLiquidityMigrationCumulate)
					return Offer;

				return Offer + OpenOffer;
			}
		}

		/// <summary>
		/// Effective consolidated market depth pixels height at bar opening.
		/// </summary>
		public double EffectiveOpen
		{
			get
			{
				if (!((IMarketDepthIndicator)Indicator).OverallLiquidityMigrationCumulate)
					return Open;

				// In cumulate mode every price is shifted by the opening net depth. For example,
				// Open 10 with OpenOffer 300 and OpenBid 200 gives 110.
				return Open + (OpenOffer - OpenBid);
			}
		}

		/// <summary>
		/// Effective consolidated market depth pixels height at bar closing.
		/// </summary>
		public double EffectiveClose
		{
			get
			{
				if (!((IMarketDepthIndicator)Indicator).OverallLiquidityMigrationCumulate)
					return Close;

				return Close + (OpenOffer - OpenBid);
			}
		}

		/// <summary>
		/// Effective consolidated market depth pixels height at bar highest point during the period.
		/// </summary>
		public double EffectiveHi
		{
			get
			{
				if (!((IMarketDepthIndicator)Indicator).OverallLiquidityMigrationCumulate)
					return Hi;

				return Hi + (OpenOffer - OpenBid);
			}
		}

		/// <summary>
		/// Effective consolidated market depth pixels height at bar lowest point during the period.
		/// </summary>
		public double EffectiveLo
		{
			get
			{
				if (!((IMarketDepthIndicator)Indicator).OverallLiquidityMigrationCumulate)
					return Lo;

				return Lo + (OpenOffer - OpenBid);
			}
		}

		#endregion

		#region CONSTRUCTOR

		public MarketDepthMigrationBase(IMarketDepthIndicator Indicator, MarketDepthMigrationsBase owner, int barIdx, long bid, long offer)
			: base(Indicator, owner)
		{
			BarIdx = barIdx;
			OpenBid = bid;
			OpenOffer = offer;
		}

		#endregion

		#region METHODS

		public void SetBidOffer(long bid, long offer)
		{
			Bid = bid;
			Offer = offer;

			// The candle value is net depth, offer minus bid. For example, bid 500 and offer 700
			// feeds 200.
			OnBarUpdate(offer - bid);
		}

		public void Reset()
		{
			OpenBid = 0;
			OpenOffer = 0;
		}

		public abstract void RenderCandle(RenderArgs e);

		public override void Render(RenderArgs e)
		{
			// Bounds must be computed before the subclass draws the candle.
			CalcBounds(e);

			RenderCandle(e);
		}

		public override string ToPopupString()
		{
			return null;
		}

		#endregion
	}

	#endregion

	#region MarketDepthMigrationsBase

	/// <summary>
	/// Represents a list of visual elements of market depth view in a market depth chart.
	/// </summary>
	/// <seealso cref="MarketDepthMigrationBase" />
	public abstract class MarketDepthMigrationsBase : VisualBase
	{
		#region CONSTANTS
		public static readonly int BACKGROUND_RIGHT_MARGIN = 8;
		public static readonly int SCALE_ANCHOR_STEP_PX = 20;
		public static readonly int SCALE_ANCHOR_PX = 4;
		#endregion
		#region PROPERTIES (BACKING FIELDS)

		private OverallLiquidityMigrationType type;
		public OverallLiquidityMigrationType Type
		{
			get { return type; }
			set { type = value; }
		}

		private LiquidityMigrationPlot plot;
		public LiquidityMigrationPlot Plot
		{
			get { return plot; }
			set { plot = value; }
		}

		private SortedDictionary<int, MarketDepthMigrationBase> items;
		/// <summary>
		/// Set of visual elements of market depth view.
		/// </summary>
		public SortedDictionary<int, MarketDepthMigrationBase> Items
		{
			get { return items; }
			private set { items = value; }
		}


		private long high;
		/// <summary>
		/// Maximum visible side market depth absolute size
		/// </summary>
		public long High
		{
			get { return high; }
			protected set { high = value; }
		}

		private long low;
		/// <summary>
		/// Minimum visible side market depth absolute size
		/// </summary>
		public long Low
		{
			get { return low; }
			protected set { low = value; }
		}

		private float zeroX;
		/// <summary>
		/// Horizontal coordinate of zero level.
		/// </summary>
		public float ZeroX
		{
			get { return zeroX; }
			protected set { zeroX = value; }
		}

		private float pixelsPerValue;
		/// <summary>
		/// Height in pixels allocated to visualize a single contract volume (size) of market depth.
		/// </summary>
		public float PixelsPerValue
		{
			get { return pixelsPerValue; }
			protected set { pixelsPerValue = value; }
		}

		#endregion

		/// <summary>
		/// Visible candles only
		/// </summary>
		protected Dictionary<int, MarketDepthMigrationBase> renderRange;

		#region CONSTRUCTOR

		public MarketDepthMigrationsBase(IIndicator Indicator)
			: base(Indicator, null)
		{
			this.Indicator = Indicator;
			Items = new SortedDictionary<int, MarketDepthMigrationBase>();
		}

		#endregion

		#region METHODS

		public override void Render(RenderArgs args)
		{
			// The snapshot is built under the Items lock. Rendering then iterates the copy while
			// other threads may keep modifying Items.
			lock (Items)
				renderRange = Items
					.Where(x => x.Key >= args.FromIndex && x.Key <= args.ToIndex)
					.ToDictionary(x => x.Key, x => x.Value);

			base.Render(args);
		}

		#endregion
	}

	#endregion

	#region OrderBookPosition

	public class OrderBookPosition
	{
		public string MarketMaker;
		public Double Price;
		public Int64 Volume;

		#region CONSTRUCOR

		public OrderBookPosition(Double price, Int64 volume, String marketMaker)
		{
			MarketMaker = marketMaker;
			Price = price;
			Volume = volume;
		}

		#endregion
	}

	#endregion

	public abstract class StatisticGridBase : VisualBase, IScaledVisual
	{
		#region PROPERTIES (BACKED FIELDS)

		private Double topOnScale;
		public Double TopOnScale
		{
			get { return topOnScale; }
			protected set { topOnScale = value; }
		}

		private Double bottomOnScale;
		public Double BottomOnScale
		{
			get { return bottomOnScale; }
			protected set { bottomOnScale = value; }
		}

		#endregion

		#region CONSTRUCTOR

		public StatisticGridBase(IIndicator Indicator, IVisual Owner)
			: base(Indicator, Owner)
		{
		}

		#endregion

		#region METHODS

		protected String __valueToString(Int64 value)
		{
			// A divider above 1 scales values down with half-away-from-zero rounding. For example,
			// 2500 with divider 1000 gives "3", and -1500 gives "-2".
			if (((IFootprintIndicator)Indicator).StatisticGridValuesDivider > 1)
				return Decimal.Round((Decimal)value / (Decimal)((IFootprintIndicator)Indicator).StatisticGridValuesDivider, 0, MidpointRounding.AwayFromZero).ToString();
			return value.ToString();
		}

		/// <summary>
		/// Returns the longest formatted text among the visible grid rows. It is used to size the
		/// grid and returns "" when no row is shown.
		/// </summary>
		protected string __getLongestVisibleText()
		{
			String result = "";
			List<int> showItems = new List<int>();

			// always show delta % always the the end of the grid
			if (((IFootprintIndicator)Indicator).StatisticGridShowArr[FootprintBaseMVC.STATGRID_DELTAPERCENT])
				showItems.Add(FootprintBaseMVC.STATGRID_DELTAPERCENT);

			if (((IFootprintIndicator)Indicator).StatisticGridShowArr[FootprintBaseMVC.STATGRID_VOLUME])
				showItems.Add(FootprintBaseMVC.STATGRID_VOLUME);

			// Every other enabled row is added after delta % and volume in index order. Those two
			// are skipped here so they are not added twice.
			for (int i = 0; i < ((IFootprintIndicator)Indicator).StatisticGridShowArr.Length; i++)
				if (i != FootprintBaseMVC.STATGRID_DELTAPERCENT && i != FootprintBaseMVC.STATGRID_VOLUME)
					if (((IFootprintIndicator)Indicator).StatisticGridShowArr[i])
						showItems.Add(i);

			for (int i = 0; i < showItems.Count; i++)
			{
				if (showItems[i] == FootprintBaseMVC.STATGRID_VOLUME)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxBarVolume);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_DELTACUMULATIVE)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsDeltaCumulative);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_TRADES)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxTradesNumber);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_BUYVOLUME)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxSideVolume[(int)TradeSide.Ask]);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_SELLVOLUME)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxSideVolume[(int)TradeSide.Bid]);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_DELTA)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsDelta);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsDeltaAverage);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_MINDELTA)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsMinDelta);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_MAXDELTA)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsMaxDelta);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_DELTACHANGE)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsDeltaChange);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_COTLOW)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsCOTLow);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_COTHIGH)
				{
					String txt = __valueToString(((FootprintBarsBase)Owner).StatMaxAbsCOTHigh);
					if (txt.Length > result.Length)
						result = txt;
				}
				else if (showItems[i] == FootprintBaseMVC.STATGRID_DELTAPERCENT)
				{
					// Delta percent is sized by a fixed worst-case text rather than by data.
					String txt = "100.0";
					if (txt.Length > result.Length)
						result = txt;
				}
			}

			return result;
		}

		public abstract void CalculateScaledBounds(Dictionary<int, IFootprintBar> bars);

		#endregion
	}


	public class TPOEvents : SortedDictionary<DateTime, Dictionary<double, int>>
	{
	}

	public class TPOPeriod
	{
		#region CONSTANTS
		public static readonly char[] LETTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();
		#endregion
		private int index;
		public int Index
		{
			get { return index; }
			private set { index = value; }
		}

		public char Letter
		{
			get { return LETTERS[Index]; }
		}

		private DateTime open;
		public DateTime Open
		{
			get { return open; }
			private set { open = value; }
		}

		/// <summary>
		/// Key: price, Value: time of occurrence
		/// </summary>
		private Dictionary<double, DateTime> blocks;
		public Dictionary<double, DateTime> Blocks
		{
			get { return blocks; }
			private set { blocks = value; }
		}


		public TPOPeriod(int letterIdx, DateTime open)
		{
			Index = letterIdx;
			Open = open;
			Blocks = new Dictionary<double, DateTime>();
		}

		/// <summary>
		/// Is opening (first) TPO object of current period
		/// </summary>
		/// <param name="price">TPO block plot</param>
		/// <returns></returns>
		public bool IsOpen(double price)
		{
			// The first inserted key is taken as the opening block. This relies on dictionary
			// enumeration order with no removals, and First throws when Blocks is empty.
			return Blocks.First().Key == price;
		}
	}

	/// <summary>
	/// Called when a trade adds a TPO letter to a period.
	/// </summary>
	public delegate void OnTPOLetter(IMarketDataEvent e, TPOPeriod period);

	public class TPOPeriods : IEnumerable<TPOPeriod>
	{
		private readonly IIndicator indicator;
		public IIndicator Indicator
		{
			get { return indicator; }
		}

		private List<TPOPeriod> list;

		private int lastTPOLetterIdx;

		public TPOPeriods(IIndicator indicator)
		{
			this.indicator = indicator;
			this.list = new List<TPOPeriod>();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.
				GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<TPOPeriod> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public void Clear()
		{
			list.Clear(); lastTPOLetterIdx = 0;
		}

		public bool IsNewTPOPeriod(DateTime current)
		{
			// A new period starts when the collection is empty or when TPOLetterPeriod minutes
			// have passed since the last period opened. For example, with a 30 period, an open at
			// 9:30 and an event at 10:00 start a new letter.
			return this.Count() == 0 || (current - this.Last().Open).TotalMinutes >= ((IVolumeProfileIndicator)Indicator).TPOLetterPeriod;
		}

		/// <summary>
		/// New TPO letter allocation
		/// </summary>
		public void OnDataEvent(IMarketDataEvent e, OnTPOLetter onTPOLetterCallback)
		{
			// Ticks that do not change price are ignored, unless a new period starts: it opens on
			// time, as when periods are rebuilt from the events.
			if (e.PriorPrice != e.Price || IsNewTPOPeriod(e.Time))
			{
				if (IsNewTPOPeriod(e.Time))
					Add(e.Time);

				TPOPeriod tpoPeriod = this.Last();
				// Each price gets one block per period, holding the first time it was hit. The
				// callback fires only for that first hit.
				if (!tpoPeriod.Blocks.ContainsKey(e.Price))
				{
					tpoPeriod.Blocks[e.Price] = e.Time;
					onTPOLetterCallback(e, tpoPeriod);
				}
			}
		}

		public void Add(TPOEvents events)
		{
			// Events arrive in time order from the sorted dictionary, so periods are created in
			// sequence. Each price within an event time is assigned to the current last period.
			foreach (var blocks in events)
			{
				if (IsNewTPOPeriod(blocks.Key))
					Add(blocks.Key);

				foreach (var block in blocks.Value)
					if (!this.Last().Blocks.ContainsKey(block.Key))
						this.Last().Blocks[block.Key] = blocks.Key;
			}
		}

		public void Add(DateTime Time)
		{
			list.Add(new TPOPeriod(lastTPOLetterIdx, Time));
			// The letter index wraps to 0 after the last of the 52 letters, so periods 1 and 53
			// share letter 'A'. Index therefore always stays a valid position in LETTERS.
			lastTPOLetterIdx = lastTPOLetterIdx < TPOPeriod.LETTERS.Length-1 ? lastTPOLetterIdx + 1 : 0;
		}
	}

	public class SynchronizedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		private IIndicator indicator;

		public SynchronizedDictionary(IIndicator Indicator)
			: base()
		{
			this.indicator = Indicator;
		}

		/// <summary>
		/// This has no body, so calling it provides no mutual exclusion.
		/// </summary>
		public void Lock()
		{
		}

		public void Unlock()
		{
		}
	}

	public class SynchronizedList<T> : List<T>
	{
		private IIndicator indicator;

		public SynchronizedList(IIndicator Indicator)
			: base()
		{
			this.indicator = Indicator;
		}

		/// <summary>
		/// This has no body, so calling it provides no mutual exclusion.
		/// </summary>
		public void Lock()
		{
		}

		public void Unlock()
		{
		}
	}
	#region TradesViewBase

	public class TradesViewBase : SortedDictionary<int, List<ITrade>>, IDisposable
	{
		#region CONSTANTS

		static readonly int TOP_DELTA = 1;
		#endregion

		#region FIELDS

		private int maxViewsCount;
		/// <summary>
		/// Maximum number of non-overlapping visual elements.
		/// Once exceeded, occurred new view displaces the oldest/groups its visual element with the existing one.
		/// </summary>
		public int MaxViewsCount
		{
			get { return maxViewsCount; }
			set { maxViewsCount = value; }
		}

		private int viewsCount;
		/// <summary>
		/// Number of visual elements within the collection.
		/// </summary>
		public int ViewsCount
		{
			get { return viewsCount; }
			protected set { viewsCount = value; }
		}

		protected long lastId;

		private long maxVolume;
		public long MaxVolume
		{
			get { return maxVolume; }
			protected set { maxVolume = value; }
		}
		#endregion

		#region CONSTRUCTOR

		public TradesViewBase(IIndicator Indicator, int maxCount)
		{
			MaxViewsCount = maxCount;
		}

		#endregion

		#region METHODS

		public virtual void Dispose()
		{
			Clear();
		}

		public void RefreshView()
		{
			foreach (KeyValuePair<int, List<ITrade>> kv in this)
				foreach (ITrade trade in kv.Value)
					trade.RefreshView();
		}

		/// <summary>
		/// Handle Add event in a collection.
		/// </summary>
		/// <param name="trade"></param>
		public void Add(Trade trade)
		{
			// When the cap is reached, TOP_DELTA (1) trade is removed from the lowest bar index
			// before the new one is added. With MaxViewsCount 0, every Add first tries to remove.
			if (ViewsCount >= MaxViewsCount)
			{
				/// local var
				int barIdx;
				int totalCountToRemove = TOP_DELTA;
				int maxRemovedVolume = 0;

				while (totalCountToRemove > 0)
				{
					if (Count <= 0)
						break;

					// Find and extract the smallest key
					barIdx = this.Min(x => x.Key);

					// Only part of the oldest bar's list is removed here. Trades are inserted at
					// index 0, so the oldest trades of that bar are at the end.
					if (this[barIdx].Count > totalCountToRemove)
					{
						int first = this[barIdx].Count - totalCountToRemove;
						maxRemovedVolume = Math.Max(this[barIdx].GetRange(first, totalCountToRemove).ToList().Max(t => t.Volume), maxRemovedVolume);
						this[barIdx].RemoveRange(first, totalCountToRemove);
						totalCountToRemove = 0;
					}
					else
					{
						// Here the whole oldest bar is dropped and the remainder is carried to the
						// next smallest key. Max throws on an empty list, so every stored list
						// must stay non-empty.
						maxRemovedVolume = Math.Max(this[barIdx].Max(t => t.Volume), maxRemovedVolume);
						totalCountToRemove -= this[barIdx].Count;
						this.Remove(barIdx);
					}
				}

				// Net change is -1 when one trade was removed; if the collection ran empty first,
				// the leftover count is added back so ViewsCount only drops by what was actually
				// removed.
				ViewsCount += -TOP_DELTA + totalCountToRemove;

				// The cached maximum is rescanned only when a removed trade carried it. Remaining
				// trades can never exceed it, so an unchanged maximum needs no work.
				if (maxRemovedVolume == MaxVolume)
				{
					MaxVolume = 0;
					foreach (KeyValuePair<int, List<ITrade>> kv in this)
						MaxVolume = Math.Max(MaxVolume, kv.Value.Max(t => t.Volume));
				}
			}

			{
				/// local vars
				List<ITrade> buffer;

				if (!TryGetValue(trade.StartBarIdx, out buffer))
				{
					buffer = new List<ITrade>();
					// The newest trade goes first within its bar. Eviction relies on this order
					// when it removes from the end.
					buffer.Insert(0, trade);
					Add(trade.StartBarIdx, buffer);
				}
				else
					buffer.Insert(0, trade);

				ViewsCount++;

				MaxVolume = Math.Max(MaxVolume, trade.Volume);
			}
		}

		public new void Clear()
		{
			// Resets the counters together with the contents so that ViewsCount and MaxVolume
			// match the now-empty collection.
			lastId = 0;

			MaxVolume = 0;
			ViewsCount = 0;
			base.Clear();
		}

		public virtual void OnItemChanged(AggregatedTrade item)
		{
			// The maximum only grows here. A trade whose volume shrinks leaves MaxVolume unchanged
			// until an eviction rescans it.
			MaxVolume = Math.Max(MaxVolume, item.Volume);
			item.RefreshView();
		}

		#endregion
	}
	#endregion

	#region AlertBase

	/// <summary>
	/// Anything with audible/visual alert settings.
	/// </summary>
	public abstract class AlertBase
	{
		/// <summary>
		/// Link to parent Indicator
		/// </summary>
		protected IIndicator Indicator;
		protected LevelBase level;

		private DateTime alarmed;
		/// <summary>
		/// Time (Plot time) when alert triggered.
		/// </summary>
		public DateTime Alarmed
		{
			get { return alarmed; }
			private set { alarmed = value; }
		}

		/// <summary>
		/// Rearm (repeat) in certain time.
		/// </summary>
		public bool Rearm;

		/// <summary>
		/// Once alert fired reset the timer.
		/// E.g. - alert will be posted again in 5 minutes.
		/// </summary>
		public int RearmInterval;

		/// <summary>
		/// Play sound
		/// </summary>
		public string SoundFile;

		#region CONSTRUCTOR

		public AlertBase(IIndicator Indicator, LevelBase level)
		{
			// set defaults
			this.alarmed = DateTime.MinValue;
			this.Rearm = true;
			this.RearmInterval = 5;

			// map
			this.Indicator = Indicator;
			this.level = level;
		}

		#endregion

		#region METHODS

		public virtual void Alarm(DateTime time)
		{
			Alarmed = time;
		}

		/// <summary>
		/// Ready to be fired. 
		/// Also resets user request to rearm.
		/// </summary>
		public void RearmNow()
		{
			// MinValue marks the alert as never fired, which makes it ready to fire again.
			Alarmed = DateTime.MinValue;
		}
		#endregion
	}

	#endregion
}
