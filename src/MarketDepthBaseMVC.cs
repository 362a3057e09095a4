using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TelreVan
{
	public abstract class MarketDepthBaseMVC : OptimizedRenderBaseMVC
	{
		// Max total volume of a historical order book.
		private long histMaxVolume;
		// Same as previous but exclude extreme volume.
		private long histMaxUnderExtremeVolume;
		// Total volume that will be displyayed on chart.
		private long displayVolume;
		// The value at which a certain color will be used.
		private long extremeVolume;

		private OrderBookBase orderBook;

		private Dictionary<int, MarketDepthBlocks> blocks;
		private MarketDepthMigrationsBase migrations;

		// Note that SortedDictionary will sort KVP.Keys by Key.
		protected SortedDictionary<double, double> chartGrid;
		protected Dictionary<double, System.Drawing.Point> rowsCoords;

		protected BinaryLineBase[] imbalance;

		// Removing of historical blocks from memory.
		protected const int REMOVE_BLOCKS_GRANULARITY = 5;

		public static readonly int REALTIME_DOM = 0;
		public static readonly int HISTORICAL_DOM = 1;

		public abstract void DrawImbalance(RenderArgs args);

		/// <summary>
		///  Total number of blocks in memory.
		/// </summary>
		private int blocksCount;

		private long iterationsCount;

		public MarketDepthBaseMVC(IIndicator Indicator)
			: base(Indicator)
		{
			this.Blocks = new Dictionary<int, MarketDepthBlocks>();
			this.chartGrid = new SortedDictionary<double, double>();
			this.rowsCoords = new Dictionary<double, System.Drawing.Point>();
		}

		// Body must be implemented in the child class.
		protected abstract void RenderCumulative(RenderArgs args, TradeSide side, List<OrderBookPosition> __rows, long maxTotalVol);

		// Body must be implemented in the child class.
		protected abstract void RenderHistorgram(RenderArgs args, TradeSide side, List<OrderBookPosition> __rows);

		// Body must be implemented in the child class.
		protected abstract MarketDepthMigrationBase CreateMigration(long bid, long offer);

		/// <summary>
		///  Convert addTicks to price by value of the best bid price.
		/// </summary>
		/// <param name="addTicks">
		///  Return price = BestBidPrice - addTicks * ticksize.
		/// </param>
		public abstract double GetPriceFromBestBid(int addTicks);

		/// <summary>
		///  Convert addTicks to price by value of the best ask price.
		/// </summary>
		/// <param name="addTicks">
		///  Return price = BestAskPrice + addTicks * ticksize.
		/// </param>
		public abstract double GetPriceFromBestAsk(int addTicks);

		/// <summary>
		///  Create and initialize a block.
		/// </summary>
		/// <param name="e">
		///  Quote information.
		/// </param>
		/// <param name="leftBlock">
		///  Left block if it is exist.
		/// </param>
		/// <returns>
		///  A new inheritor MarketDepthBlockBase object.
		/// </returns>
		public abstract MarketDepthBlockBase CreateAddBlock(QuoteEventArgs e, IMarketDepthBlock leftBlock);

		/// <summary>
		///  For internal use only. Returns width in pixels of the current indicator instance.
		/// </summary>
		public float Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ((IMarketDepthIndicator)this.Indicator).LevelIIWidth + ((IMarketDepthIndicator)this.Indicator).LevelIILeftMargin + ((IMarketDepthIndicator)this.Indicator).LevelIIRightMargin;
			}
		}

		/// <summary>
		///  For internal use only. The maximal volume of a historical DOM instance.
		///  If we got no blocks in memory it must equal to 0.
		/// </summary>
		public long MaxVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return histMaxVolume;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				histMaxVolume = value;
			}
		}

		/// <summary>
		///  For internal use only. Max volume in a book what is below the current ExtremeVolume.
		/// </summary>
		public long MaxUnderExtremeVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return histMaxUnderExtremeVolume;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				histMaxUnderExtremeVolume = value;
			}
		}

		/// <summary>
		///  For internal use only. Minimal volume which is displayed.
		/// </summary>
		public long DisplayVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return displayVolume;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				displayVolume = value;
			}
		}

		/// <summary>
		///  For internal use only.
		/// </summary>
		public long ExtremeVolume
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return extremeVolume;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				extremeVolume = value;
			}
		}

		/// <summary>
		///  For internal use only.
		///  Implements DOM like a queue and can remember inactive (historical) quotes
		///  displayed as series of blocks.
		/// </summary>
		public OrderBookBase OrderBook
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return orderBook;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set
			{
				orderBook = value;
			}
		}

		/// <summary>
		///  For internal use only.
		///  Blocks of historical (inactive) quotes in DOM what
		///  will be displayed as series of rectangles
		/// </summary>
		public Dictionary<int, MarketDepthBlocks> Blocks
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return blocks;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				blocks = value;
			}
		}

		/// <summary>
		///  For internal use only.
		///  Illustrate liquidity migration.
		/// </summary>
		public MarketDepthMigrationsBase Migrations
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return migrations;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set
			{
				migrations = value;
			}
		}

		/// <summary>
		///  Overloads an MVC architecture.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			base.PropertyChangedEventHandler(sender, e);

			if (Model.HasModelAttribute(sender.GetType(), e.PropertyName))
			{
				RefreshModel(null);
			}
		}

		/// <summary>
		///  Overloads an MVC architecture.
		///  Here we reflect changes of model.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RefreshModel(RefreshModelArgs args)
		{
			this.OrderBook.MarketDepth = ((IMarketDepthIndicator)this.Indicator).MaxMarketDepth;

			lock (this.Indicator.Sync)
			{
				foreach (KeyValuePair<int, MarketDepthBlocks> _kvp in this.Blocks)
				{
					_kvp.Value.RefreshModel(args);
				}
			}

			RefreshBlocks();
			UpdateIndicatorProperties();
			RefreshModelIndicators();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RefreshView()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private long CalculateDisplayVolume()
		{
			IMarketDepthIndicator _indicator = (IMarketDepthIndicator)this.Indicator;

			switch (_indicator.MarketDepthFilteringMode)
			{
				case MarketDepthFilteringMode.Percentage:
					{
						if (_indicator.DisplayVolumePercentage > 0)
						{
							// Percentage mode: the display threshold is the top
							// DisplayVolumePercentage of the range from 0 to MaxVolume. With
							// MaxVolume 2000 and 30 percent, blocks need at least 1400.
							return (long)Math.Round(this.MaxVolume * (100 - _indicator.DisplayVolumePercentage) / 100.0);
						}

						// Zero or a negative percentage hides everything, because no volume
						// reaches long.MaxValue.
						return long.MaxValue;
					}
				case MarketDepthFilteringMode.Absolute:
					{
						// Returns as is.
						return _indicator.DisplayVolume;
					}
			}

			// Any filtering mode not handled by the switch leaves the threshold at 0.
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private long CalculateExtremeVolume()
		{
			IMarketDepthIndicator _indicator = (IMarketDepthIndicator)this.Indicator;

			switch (_indicator.MarketDepthFilteringMode)
			{
				case MarketDepthFilteringMode.Percentage:
					{
						if (_indicator.ExtremeVolumePercentage <= 0)
						{
							return long.MaxValue;
						}

						// The extreme threshold sits inside the range from DisplayVolume to
						// MaxVolume. With display 1400, max 2000 and 25 percent, it is 1400 + 600
						// * 75 / 100 = 1850. DisplayVolume must be computed first, which
						// RefreshModelIndicators does.
						return (long)Math.Round(this.DisplayVolume + (this.MaxVolume - this.DisplayVolume) * (100 - _indicator.ExtremeVolumePercentage) / 100.0);
					}
				case MarketDepthFilteringMode.Absolute:
					{
						// An absolute extreme threshold is never below the display threshold.
						return Math.Max(_indicator.ExtremeVolume, _indicator.DisplayVolume);
					}
			}

			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CalculateChartGrig(RenderArgs args)
		{
			float _y, _space, _ignored;
			float _top = 0, _bottom = 0;
			double _lastKey = 0;
			object _sync = this.Indicator.Sync;

			lock (_sync)
			{
				foreach (KeyValuePair<double, double> _kvp in this.chartGrid)
				{
					_space = this.Indicator.GetYsByPricePerTick(_kvp.Key, out _y, out _ignored);

					// Rows of neighbouring ticks share a border.
					if (_top == 0 || _lastKey == 0 || (int)Math.Round((_kvp.Key - _lastKey) / this.Indicator.__TickSize) > 1)
					{
						_bottom = _y + _space / 2;
					}
					else
					{
						_bottom = _top;
					}

					_top = _y - _space / 2;

					this.rowsCoords[_kvp.Key] = new System.Drawing.Point((int)_top, (int)_bottom);
					_lastKey = _kvp.Key;
				}
			}

			((MarketDepthBaseRenderArgs)args).RowCoords = this.rowsCoords;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Render(RenderArgs args)
		{
			IMarketDepthIndicator _indicator = (IMarketDepthIndicator)this.Indicator;

			// This counter marks the render pass so a block drawn under several bars is painted
			// once per pass. It wraps to 0 instead of overflowing.
			this.iterationsCount = this.iterationsCount < long.MaxValue ?
				this.iterationsCount + 1 : 0;
			((MarketDepthBaseRenderArgs)args).Iteration = this.iterationsCount;

			if (_indicator.ShowLevelIIHistogram || _indicator.ShowCumulativeLevelII || _indicator.ShowHistoricalDOM || _indicator.ShowLevelIIVolumes)
			{
				this.CalculateChartGrig(args);
			}

			// Extreme volume caps the colour scale of both live and historical DOM. MaxVolume caps
			// the extreme colour range.
			args.MaxValue[REALTIME_DOM] = args.MaxValue[HISTORICAL_DOM] =
				args.MaxColorValue[REALTIME_DOM] = args.MaxColorValue[HISTORICAL_DOM] = this.ExtremeVolume;
			args.MaxExtremeColorValue = this.MaxVolume;

			// The live book shows every level. Historical blocks are filtered by DisplayVolume.
			args.DisplayValueMin[REALTIME_DOM] = 0;
			args.DisplayValueMin[HISTORICAL_DOM] = this.DisplayVolume;

			args.ExtremeValue[REALTIME_DOM] = args.ExtremeValue[HISTORICAL_DOM] = this.ExtremeVolume;
			args.CodeExtremal[REALTIME_DOM] = _indicator.CodeExtremeVolume;
			args.CodeExtremal[HISTORICAL_DOM] = _indicator.HistoricalDOMCodeExtremeVolume;

			base.Render(args);

			if ((_indicator.ShowLevelIIHistogram || _indicator.ShowLevelIIVolumes || _indicator.ShowCumulativeLevelII) && this.Indicator.IsWorking)
			{
				List<OrderBookPosition> _bidRows, _askRows;
				object _sync = this.Indicator.Sync;

				// Take snapshots of both sides under the indicator lock so drawing works on copies
				// while order-book events keep changing the book.
				lock (_sync)
				{
					_bidRows = this.OrderBook.AggregateCloneRows(TradeSide.Bid);
					_askRows = this.OrderBook.AggregateCloneRows(TradeSide.Ask);
				}

				if (_indicator.ShowLevelIIHistogram || _indicator.ShowLevelIIVolumes)
				{
					RenderHistorgram(args, _bidRows, _askRows);
				}

				if (_indicator.ShowCumulativeLevelII)
				{
					RenderCumulative(args, _bidRows, _askRows);
				}
			}

			if (_indicator.ShowOverallLiquidityMigration)
			{
				Migrations.Render(args);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OptimizedRender(RenderArgs args)
		{
			int _fromOrderBookIndex;

			base.OptimizedRender(args);

			// Process only historical DOM.
			if (!((IMarketDepthIndicator)this.Indicator).ShowHistoricalDOM)
			{
				return;
			}

			// Render additional 20 pixels on the left side.
			args.FromIndexAdjusted = args.FromIndex -
				(args.BarSpace > 0 ? (int)Math.Round(20 / args.BarSpace) : 0);

			// Walks from the newest visible bar to the left and stops once the base class's view
			// budget is used up.
			_fromOrderBookIndex = args.ToIndex;

			while (_fromOrderBookIndex >= args.FromIndexAdjusted && args.RenderedViewsCount < args.RenderViewsCount)
			{
				MarketDepthBlocks _blocks;
				bool _found;

				lock (this.Indicator.Sync)
				{
					_found = this.Blocks.TryGetValue(_fromOrderBookIndex, out _blocks);
				}

				if (_found)
				{
					// Only the newest bar is still changed by quote events, so only its segment is
					// drawn under the lock.
					if (_fromOrderBookIndex < args.ToIndex)
					{
						RenderChartSegment(args, _blocks);
					}
					else
					{
						// Process last blocks with syncronization of updating.
						object _sync = this.Indicator.Sync;
						// Monitor.Enter with lockTaken means Exit is called only if the lock was
						// really acquired.
						bool _lockTaken = false;

						try
						{
							System.Threading.Monitor.Enter(_sync, ref _lockTaken);
							RenderChartSegment(args, _blocks);
						}
						finally
						{
							if (_lockTaken)
							{
								System.Threading.Monitor.Exit(_sync);
							}
						}
					}
				}

				--_fromOrderBookIndex;
			}

			// Draw imbalance histogram.
			if (((IMarketDepthIndicator)this.Indicator).ShowImbalance)
			{
				this.DrawImbalance(args);
			}
		}

		/// <summary>
		///  Returns total amount of bars with blocks.
		/// </summary>
		/// <returns>
		///  @see description.
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetViewItemsCount()
		{
			return Blocks.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RenderChartSegment(RenderArgs args, MarketDepthBlocks blocks)
		{
			// Each bar counts against the view budget even if all its blocks are skipped.
			args.RenderedViewsCount++;

			MarketDepthBlockBase _block;

			foreach (KeyValuePair<double, IMarketDepthBlock> _kvp in blocks)
			{
				_block = (MarketDepthBlockBase)_kvp.Value;

				// The same block object is stored under every bar it spans, so it is drawn once
				// and skipped at later bars in the same pass.
				if (_block.RenderIteration == ((MarketDepthBaseRenderArgs)args).Iteration)
				{
					// Skip just rendered block.
					continue;
				}

				_block.Render((MarketDepthBaseRenderArgs)args);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void RenderHistorgram(RenderArgs args, List<OrderBookPosition> bidRows, List<OrderBookPosition> askRows)
		{
			RenderHistorgram(args, TradeSide.Bid, bidRows);
			RenderHistorgram(args, TradeSide.Ask, askRows);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void RenderCumulative(RenderArgs args, List<OrderBookPosition> bidRows, List<OrderBookPosition> askRows)
		{
			long _askTotal = askRows.Sum(x => x.Volume);
			long _bidTotal = bidRows.Sum(x => x.Volume);

			// Both sides are scaled against the larger total so their cumulative curves are
			// comparable.
			long _total = Math.Max(_askTotal, _bidTotal);

			RenderCumulative(args, TradeSide.Bid, bidRows, _total);
			RenderCumulative(args, TradeSide.Ask, askRows, _total);
		}

		/// <summary>
		///  Correction a quotes history in accourding of HistoryDepth parameter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshBlocks()
		{
			// Nothing happens until the count reaches HistoryDepthBars. Trimming then removes
			// several bars at once instead of one per new bar.
			if (this.Blocks.Count < ((IMarketDepthIndicator)this.Indicator).HistoryDepthBars)
			{
				return;
			}

			object _sync = this.Indicator.Sync;

			lock (_sync)
			{
				int _toRemove = REMOVE_BLOCKS_GRANULARITY;

				// Remove at least a granularity of the oldest bars, then all bars over the history depth.
				while ((_toRemove > 0 && this.Blocks.Count > 0) ||
					this.Blocks.Count >= ((IMarketDepthIndicator)this.Indicator).HistoryDepthBars)
				{
					// Dictionary keys are unordered, so the oldest bar is found with Min().
					int _srtBarIdx = this.Blocks.Keys.Min();

					MarketDepthBlocks _blocks = this.Blocks[_srtBarIdx];

					// RemoveBlock takes the price out of every bar the block spans, so this inner
					// collection shrinks on each pass. RemoveBlock may already drop the bar from
					// Blocks, and the Remove that follows then does nothing.
					while (_blocks.Count > 0)
					{
						this.RemoveBlock(_blocks[_blocks.Keys.Min()]);
					}

					this.Blocks.Remove(_srtBarIdx);
					--_toRemove;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private new void RefreshModelIndicators()
		{
			this.DisplayVolume = CalculateDisplayVolume();
			this.ExtremeVolume = CalculateExtremeVolume();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnCalculateMinMax(int fromIndex, int toIndex)
		{
			// With no imbalance items in range, min and max stay at double.MaxValue and
			// double.MinValue.
			double _max = double.MinValue, _min = double.MaxValue;
			BinaryLineBase.SerieItem _item;

			for (int _i = fromIndex; _i <= toIndex; ++_i)
			{
				// Series 0 holds the ask-side price and series 1 the bid-side price, so their
				// maximum and minimum set the vertical range.
				if (this.imbalance[0].TryGet(_i, out _item))
				{
					_max = Math.Max(_max, _item.Value);
				}

				if (this.imbalance[1].TryGet(_i, out _item))
				{
					_min = Math.Min(_min, _item.Value);
				}
			}

			this.Indicator.__MinValue = _min;
			this.Indicator.__MaxValue = _max;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnQuote(QuoteEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnExecution(ExecutionEventArgs e)
		{
			if (!this.Indicator.IsWorking)
			{
				return;
			}

			// Blocks of the previous bar are carried over only on the first tick of a live bar.
			if (this.Indicator.IsRealtime && e.BarIdx >= 0 && e.FirstTickOfBar && this.Indicator.CheckLicense(8))
			{
				// New bar - carry the blocks of the previous bar.
				AddBlockRecursive(e.BarIdx, e.Time);

				if (((IMarketDepthIndicator)this.Indicator).ShowOverallLiquidityMigration)
				{
					this.UpdateOverallMigration(e.BarIdx, this.Indicator.__IsFirstBarOfSession);
				}
			}

			base.OnExecution(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnInsert(QuoteEventArgs e)
		{
			MarketDepthBlocks _cur;
			IMarketDepthBlock _block, _left = null;
			bool _needCreate = true;

			if (this.Blocks.TryGetValue(e.BarIdx, out _cur) && _cur.TryGetValue(e.Price, out _block))
			{
				// Same volume and side means nothing changed and no new block is made.
				if (_block.Volume == e.Volume && _block.Descriptor.Side == e.Side)
				{
					// The same quote was sent again.
					_needCreate = false;
				}
				else if (_block.Descriptor.StartBarIdx == e.BarIdx)
				{
					// We should remove incomplete current block without time trimming.
					_left = _block.LeftBlock;
					this.RemoveBlock(_block);
				}
				else
				{
					this.TrimBlock(_block, e.BarIdx, e.Time);
				}
			}

			// Otherwise link to the block at the same price in the previous bar, if there is one.
			if (_left == null && this.Blocks.TryGetValue(e.BarIdx - 1, out _cur))
			{
				// Get previous block at the same level.
				_cur.TryGetValue(e.Price, out _left);
			}

			if (_needCreate)
			{
				this.CreateAddBlock(e, _left);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public long OnUpdate(QuoteEventArgs e)
		{
			long _volume = 0;
			MarketDepthBlocks _cur;
			IMarketDepthBlock _block, _left = null;

			if (this.Blocks.TryGetValue(e.BarIdx, out _cur) && _cur.TryGetValue(e.Price, out _block))
			{
				if (_block.Volume == e.Volume && _block.Descriptor.Side == e.Side)
				{
					// The same quote was sent again.
				}
				else if (_block.Descriptor.StartBarIdx != e.BarIdx)
				{
					this.TrimBlock(_block, e.BarIdx, e.Time);
					this.CreateAddBlock(e, _block);
				}
				else if (_block.Descriptor.Side != e.Side)
				{
					this.RemoveBlock(_block);
					// The side flipped inside this bar, so the block is replaced rather than
					// updated.
					this.CreateAddBlock(e, _block.LeftBlock);
				}
				else
				{
					// Returns the volume before the update. Callers compare it with ExtremeVolume.
					// It is 0 whenever no block was updated in place.
					_volume = _block.Descriptor.Volume;
					((MarketDepthBlockBase)_block).Update(e.Volume, e.Time, ((IMarketDepthIndicator)this.Indicator).HoldHigherVolume);
				}
			}
			else
			{
				if (this.Blocks.TryGetValue(e.BarIdx - 1, out _cur))
				{
					_cur.TryGetValue(e.Price, out _left);
				}

				this.CreateAddBlock(e, _left);
			}

			return _volume;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnRemove(QuoteEventArgs e)
		{
			MarketDepthBlocks _cur;
			IMarketDepthBlock _block;

			if (this.Blocks.TryGetValue(e.BarIdx, out _cur) && _cur.TryGetValue(e.Price, out _block))
			{
				double _bestAsk, _bestBid;
				OrderBook.GetRange(out _bestAsk, out _bestBid);

				// With HoldLevels on, a level outside the spread stays drawn after it is removed
				// from the book, but is marked not live.
				if (((IMarketDepthIndicator)this.Indicator).HoldLevels &&
					!(this.Indicator.Compare(_block.Descriptor.Price, _bestAsk) < 0 &&
						this.Indicator.Compare(_block.Descriptor.Price, _bestBid) > 0))
				{
					// Hold the level outside of the spread.
					((MarketDepthBlockBase)_block).IsLive = false;

					return;
				}

				if (_block.Descriptor.StartBarIdx == e.BarIdx)
				{
					// We should remove incomplete current block without time trimming.
					this.RemoveBlock(_block);
				}
				else
				{
					this.TrimBlock(_block, e.BarIdx, e.Time);
				}
			}
		}

		// Recalculates maximal volumes of blocks in memory.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateIndicatorProperties()
		{
			Dictionary<int, MarketDepthBlocks> _filled;

			// Both maxima are reset, so they are 0 when there are no blocks.
			this.MaxUnderExtremeVolume = this.MaxVolume = 0;

			if (this.Blocks.Count <= 0)
			{
				return;
			}

			object _sync = this.Indicator.Sync;

			lock (_sync)
			{
				// The filled bars are copied and the maxima are computed under the lock.
				_filled = this.Blocks.Where(x => x.Value.Count > 0).ToDictionary(x => x.Key, x => x.Value);

				if (_filled.Count > 0)
				{
					this.MaxVolume = _filled.Max(x => x.Value.Max(y => y.Value.Volume));
				}

				foreach (MarketDepthBlocks _barBlocks in _filled.Values)
				{
					// This uses the current ExtremeVolume, which RefreshModel recomputes afterwards.
					var __blocks = _barBlocks.ToList().Where(x => x.Value.Volume < this.ExtremeVolume);

					if (__blocks.Count() > 0)
					{
						this.MaxUnderExtremeVolume = Math.Max(this.MaxUnderExtremeVolume, __blocks.Max(x => x.Value.Volume));
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TrimBlock(IMarketDepthBlock block, int currentBar, DateTime time)
		{
			MarketDepthBlocks _cur;

			// A block from an earlier bar ends at the previous bar and is unlinked from the
			// current bar's slot. A block that started in this bar is removed entirely.
			if (block.Descriptor.StartBarIdx < currentBar)
			{
				// This looks up StopBarIdx before it is changed, so the slot removed is the one
				// the block was extended into.
				if (this.Blocks.TryGetValue(block.Descriptor.StopBarIdx, out _cur))
				{
					_cur.Remove(block.Descriptor.Price);
				}

				block.Descriptor.StopBarIdx = currentBar - 1;
				block.Descriptor.StopTime = time;
				((MarketDepthBlockBase)block).IsLive = false;
			}
			else if (block.Descriptor.StartBarIdx == currentBar)
			{
				this.RemoveBlock(block);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddBlockRecursive(int barIdx, DateTime time)
		{
			MarketDepthBlocks _cur;

			if (!this.Blocks.TryGetValue(barIdx, out _cur))
			{
				_cur = new MarketDepthBlocks();
				this.Blocks[barIdx] = _cur;
				// A new bar can push the history past HistoryDepthBars, so it is trimmed here.
				RefreshBlocks();
			}

			MarketDepthBlocks _last;

			if (this.Blocks.TryGetValue(barIdx - 1, out _last))
			{
				double _bestAsk, _bestBid;
				OrderBook.GetRange(out _bestAsk, out _bestBid);

				foreach (KeyValuePair<double, IMarketDepthBlock> _kvp in _last)
				{
					bool _extend;

					// Live levels inside the spread range are extended into the new bar.
					if (_kvp.Value.IsLive && _kvp.Key <= _bestAsk && _kvp.Key >= _bestBid)
					{
						_extend = true;
					}
					else if (((IMarketDepthIndicator)this.Indicator).HoldLevels)
					{
						// Hold levels outside of the spread.
						_extend = _kvp.Key >= _bestAsk || _kvp.Key <= _bestBid;
					}
					else
					{
						_extend = false;
					}

					if (_extend)
					{
						// The same block instance now spans into barIdx and is stored in both
						// slots.
						_kvp.Value.Descriptor.StopBarIdx = barIdx;
						_kvp.Value.Descriptor.StopTime = time;

						// Store it in current slot.
						_cur[_kvp.Value.Descriptor.Price] = _kvp.Value;
					}
					else
					{
						((MarketDepthBlockBase)_kvp.Value).IsLive = false;
					}
				}
			}
		}

		#region MVC design datastructures and methods realization.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddBlock(IMarketDepthBlock block, int barIdx)
		{
			MarketDepthBlocks _barBlocks;

			if (!this.Blocks.TryGetValue(barIdx, out _barBlocks))
			{
				_barBlocks = new MarketDepthBlocks();
				this.Blocks[barIdx] = _barBlocks;
				RefreshBlocks();
			}

			_barBlocks[block.Descriptor.Price] = block;

			if (this.chartGrid.ContainsKey(block.Descriptor.Price) == false)
			{
				// chartGrid keeps every price ever seen and is never pruned here.
				this.chartGrid[block.Descriptor.Price] = block.Descriptor.Price;
			}

			// A new maximum recomputes the thresholds right away. A lower volume leaves them
			// alone.
			if (block.Volume > this.MaxVolume)
			{
				this.MaxVolume = block.Volume;
				RefreshModelIndicators();
			}

			++this.blocksCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveBlock(IMarketDepthBlock block)
		{
			MarketDepthBlocks _barBlocks;

			// A block is stored in every bar from StartBarIdx to StopBarIdx, so it is removed from
			// each of them.
			for (int _i = block.Descriptor.StartBarIdx; _i <= block.Descriptor.StopBarIdx; ++_i)
			{
				if (this.Blocks.TryGetValue(_i, out _barBlocks))
				{
					_barBlocks.Remove(block.Descriptor.Price);

					// Do not store empty collections - optimize a memory usage.
					if (_barBlocks.Count == 0)
					{
						this.Blocks.Remove(_i);
					}
				}
			}

			// Only removing the current maximum needs a full rescan of the maxima.
			if (block.Volume >= this.MaxVolume)
			{
				UpdateIndicatorProperties();
				RefreshModelIndicators();
			}

			--this.blocksCount;
		}
		#endregion

		/// <summary>
		///  Returns the maximal price of levelII.
		/// </summary>
		/// <returns>
		///  The maximal depth of levelII.
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected double GetMaximalDepthPrice()
		{
			if (((IMarketDepthIndicator)this.Indicator).MaxMarketDepth != -1)
			{
				// Fixed maximal market depth.
				return this.GetPriceFromBestAsk(((IMarketDepthIndicator)this.Indicator).MaxMarketDepth - 1);
			}
			else
			{
				// A MaxMarketDepth of -1 means no fixed depth, and the order book gives the range.
				return this.OrderBook.GetHi(((ITickIndicator)this.Indicator).BestAsk);
			}
		}

		/// <summary>
		///  Returns the minimal price of levelII.
		/// </summary>
		/// <returns>
		///  The minimal depth of levelII.
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected double GetMinimalDepthPrice()
		{
			if (((IMarketDepthIndicator)this.Indicator).MaxMarketDepth != -1)
			{
				// Fixed minimal market depth.
				return this.GetPriceFromBestBid(((IMarketDepthIndicator)this.Indicator).MaxMarketDepth - 1);
			}
			else
			{
				return this.OrderBook.GetLo(((ITickIndicator)this.Indicator).BestBid);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnMarketDepth(OrderBookEventArgs e)
		{
			bool _isFirstEvent;
			MarketDepthResult _res;
			long _volume;
			QuoteEventArgs _fire;

			// A reset takes every row off through this path, so each removal reaches the blocks.
			if (e.IsReset)
			{
				this.OrderBook.RemoveAll(e.Time, this.OnMarketDepth);
				return;
			}

			// This is read before OrderBook.OnMarketDepth, because that call may change
			// FirstEvent.
			_isFirstEvent = this.OrderBook.FirstEvent[(int)e.Side];

			_res = this.OrderBook.OnMarketDepth(e);

			if (!_res.Result || !(_res.Price > 0))
			{
				return;
			}

			if (this.OrderBook.MultipleMarketMaker)
			{
				// With several market makers, the aggregated volume at the price is used instead
				// of the event volume.
				_volume = this.OrderBook.GetVolume(_res.Price, e.Side);
			}
			else
			{
				_volume = e.Volume;
			}

			switch (e.Operation)
			{
				case OrderBookOperation.Insert:
					{
						_fire = new QuoteEventArgs(this.Indicator.__CurrentBar, e.Price, _volume, e.Time, e.Side);
						this.OnInsert(_fire);
						this.Indicator.Notify(_fire);

						break;
					}
				case OrderBookOperation.Remove:
					{
						// A Remove that leaves volume at the price is handled as an update.
						// Positions beyond the tracked depth are ignored.
						if (e.Position < this.OrderBook.MarketDepth)
						{
							_fire = new QuoteEventArgs(this.Indicator.__CurrentBar, _res.Price, _volume, e.Time, e.Side);

							if (_volume == 0)
							{
								this.OnRemove(_fire);
							}
							else
							{
								this.OnUpdate(_fire);
							}
						}

						break;
					}
				case OrderBookOperation.Update:
					{
						// On the first Update event for a side, the whole side is replayed so the
						// blocks match the book.
						if (_isFirstEvent)
						{
							foreach (OrderBookPosition _row in this.OrderBook.AggregateCloneRows(e.Side))
							{
								this.OnUpdate(new QuoteEventArgs(this.Indicator.__CurrentBar, _row.Price,
									_row.Volume, e.Time, e.Side));
							}

							break;
						}

						_fire = new QuoteEventArgs(this.Indicator.__CurrentBar, e.Price, _volume, e.Time, e.Side);

						// Notify fires only when the previous block volume was below
						// ExtremeVolume. This includes when no block was updated in place, since
						// the returned volume is then 0.
						if (this.OnUpdate(_fire) < this.ExtremeVolume)
						{
							this.Indicator.Notify(_fire);
						}

						break;
					}
			}

			UpdateImbalance();

			if (((IMarketDepthIndicator)this.Indicator).ShowOverallLiquidityMigration)
			{
				this.UpdateOverallMigration(this.Indicator.__CurrentBar, false);
			}
		}

		/// <summary>
		/// 	Updates imbalance of the current bar.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void UpdateImbalance()
		{
			double _minOfferPrice, _maxBidPrice, _iOffer, _iBid;
			BinaryLineBase.SerieItemState _stateOffer, _stateBid;

			OrderBook.GetRange(out _minOfferPrice, out _maxBidPrice);

			if (!(_minOfferPrice > 0) || !(_maxBidPrice > 0))
			{
				return;
			}

			_iOffer = OrderBook.GetVolumeTillPrice(_minOfferPrice, TradeSide.Ask);
			_iBid = OrderBook.GetVolumeTillPrice(_maxBidPrice, TradeSide.Bid);

			_stateOffer = BinaryLineBase.SerieItemState.Inactive;
			_stateBid = BinaryLineBase.SerieItemState.Inactive;

			if (_iOffer > 0 || _iBid > 0)
			{
				// The dominant side turns active when the other side is zero or the ratio exceeds
				// the threshold. For example, 300 against 200 gives (1.5 - 1) * 100 = 50 percent.
				// When both sides are equal, neither turns active.
				if (_iOffer == 0 || _iBid == 0 ||
					(Math.Max(_iOffer, _iBid) / Math.Min(_iOffer, _iBid) - 1) * 100 >= ((IMarketDepthIndicator)this.Indicator).ImbalancePercentage)
				{
					if (_iOffer > _iBid)
					{
						_stateOffer = BinaryLineBase.SerieItemState.Active;
					}
					else if (_iBid > _iOffer)
					{
						_stateBid = BinaryLineBase.SerieItemState.Active;
					}
				}
			}

			this.imbalance[0].Set(this.Indicator.__CurrentBar, _minOfferPrice, _stateOffer);
			this.imbalance[1].Set(this.Indicator.__CurrentBar, _maxBidPrice, _stateBid);
		}

		/// <summary>
		/// 	Updates overall liquidity migration of the bar.
		/// </summary>
		/// <param name="barIdx">
		/// 	Bar index.
		/// </param>
		/// <param name="reset">
		/// 	Start migration from zero.
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void UpdateOverallMigration(int barIdx, bool reset)
		{
			double _minAskPrice, _maxBidPrice;
			MarketDepthBlocks _cur;
			long _iOffer, _iBid;

			this.OrderBook.GetRange(out _minAskPrice, out _maxBidPrice);

			if (_minAskPrice > 0 && _maxBidPrice > 0 &&
				(this.Blocks.TryGetValue(barIdx, out _cur) || reset))
			{
				_iBid = 0;
				_iOffer = 0;

				// The first call for a bar opens a migration that carries the previous bar's
				// totals forward. Later calls recompute the totals from the blocks.
				if (!this.Migrations.Items.ContainsKey(barIdx) || reset)
				{
					MarketDepthMigrationBase _prevMigration;

					// We make a summary bid and offer which transfer to right.
					if (!reset && this.Migrations.Items.TryGetValue(barIdx - 1, out _prevMigration))
					{
						_iBid = _prevMigration.Bid + _prevMigration.OpenBid;
						_iOffer = _prevMigration.Offer + _prevMigration.OpenOffer;
					}

					lock (this.Migrations.Items)
					{
						this.Migrations.Items[barIdx] = this.CreateMigration(_iBid, _iOffer);
					}
				}
				else
				{
					// Only live blocks that started and end in this bar are summed, on their own
					// side of the best prices.
					_iBid = _cur.Where(_c => _c.Value.IsLive && _c.Key <= this.OrderBook.BestBid && _c.Value.Descriptor.StartBarIdx == _c.Value.Descriptor.StopBarIdx).Sum(x => x.Value.Delta);
					_iOffer = _cur.Where(_c => _c.Value.IsLive && _c.Key >= this.OrderBook.BestOffer && _c.Value.Descriptor.StartBarIdx == _c.Value.Descriptor.StopBarIdx).Sum(x => x.Value.Delta);

					this.Migrations.Items[barIdx].SetBidOffer(_iBid, _iOffer);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void VisualsAtPosition(System.Drawing.Point pos, List<ISimpleVisual> visuals)
		{
			if (((IMarketDepthIndicator)this.Indicator).ShowHistoricalDOM)
			{
				MarketDepthBlocks _cur;

				int barIdx = this.Indicator.GetBarIdxByX(pos.X);
				if (barIdx > -1 && this.Blocks.TryGetValue(barIdx, out _cur))
				{
					foreach (KeyValuePair<double, IMarketDepthBlock> _kvp in _cur)
					{
						if (((MarketDepthBlockBase)_kvp.Value).IsInside(pos.X, pos.Y))
						{
							// && binds tighter than ||, so a visible block is always reported. A
							// migration block is reported only when ShowLiquidityMigration is on.
							if (((IMarketDepthIndicator)this.Indicator).ShowLiquidityMigration &&
								_kvp.Value.Migration != Migration.None || _kvp.Value.IsVisible())
							{
								visuals.Add(_kvp.Value);
							}
						}
					}
				}
			}
		}
	}
}
