/*
 * Keeps a per-bar history of order-book depth blocks (a price level with its volume, side and bar
 * span) and draws it as a historical DOM, together with the live depth histogram, cumulative
 * depth, imbalance markers and liquidity migration. Depth events enter through OnMarketDepth,
 * which updates OrderBook and then routes to OnInsert, OnUpdate or OnRemove. Those create, trim or
 * delete blocks in Blocks, which is keyed by bar index and then by price, while AddBlock and
 * RemoveBlock keep MaxVolume and the display and extreme thresholds current. At the first tick of
 * each realtime bar, OnExecution carries surviving blocks into the new bar, so one block object
 * can sit in several bars. Render and OptimizedRender read these structures under Indicator.Sync
 * and use a per-pass iteration number so that a block spanning several bars is drawn once per
 * pass.
 */
using NinjaTrader.Gui.NinjaScript;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace TelreVan
{
    public abstract class MarketDepthRenderBase : OptimizedRenderBaseMVC
    {
        /// <summary>
        /// Called from OptimizedRender only when both ShowHistoricalDOM and ShowImbalance are on,
        /// after the historical blocks have been drawn.
        /// </summary>
        public abstract void DrawImbalance(RenderArgs args);

        /// <summary>
        /// Horizontal space the level II panel takes: the configured width plus its left and right
        /// margins.
        /// </summary>
        public float Width
        {
            get
            {
                var ind = Indicator as IMarketDepthIndicator;
                return ind.LevelIIWidth + ind.LevelIILeftMargin + ind.LevelIIRightMargin;
            }
        }

        /// <summary>
        /// Largest block volume currently stored. AddBlock only raises it; RefreshMaxVolume
        /// rebuilds it from scratch.
        /// </summary>
        public long MaxVolume { get; private set; }

        /// <summary>
        /// Largest block volume below ExtremeVolume, measured against the ExtremeVolume value in
        /// effect when RefreshMaxVolume runs.
        /// </summary>
        public long MaxUnderExtremeVolume { get; private set; }

        public long DisplayVolume { get; private set; }

        public long ExtremeVolume { get; private set; }

        public OrderBookBase OrderBook { get; protected set; }

        /// <summary>
        /// Bar index to the blocks of that bar keyed by price; a block carried across bars is the
        /// same object under each bar key.
        /// </summary>
        public Dictionary<int, MarketDepthBlocks> Blocks { get; private set; }

        public MarketDepthMigrationsBase Migrations { get; protected set; }

        /// <summary>
        /// Every price that has ever had a block, with key and value equal; the sorted order lets
        /// RefreshGridYs walk rows from low to high price.
        /// </summary>
        protected SortedDictionary<double, double> chartGrid;
        /// <summary>
        /// Screen edges per price, rebuilt by RefreshGridYs: X holds the upper edge and Y the lower
        /// edge.
        /// </summary>
        protected Dictionary<double, Point> rowsCoords;
        /// <summary>
        /// Index 0 is the ask-side imbalance line and index 1 the bid-side line, as written by
        /// UpdateImbalance and read by OnCalculateMinMax.
        /// </summary>
        protected BinaryLineBase[] imbalance;

        /// <summary>
        /// Minimum number of oldest bars ResetBlocks drops once the history limit is reached, so
        /// trimming happens in batches rather than on every new bar.
        /// </summary>
        protected const int REMOVE_BLOCKS_GRANULARITY = 5;

        private int blocksCount;
        private long iteration;

        public MarketDepthRenderBase(IIndicator Indicator)
            : base(Indicator)
        {
            Blocks = new Dictionary<int, MarketDepthBlocks>();
            chartGrid = new SortedDictionary<double, double>();
            rowsCoords = new Dictionary<double, Point>();
        }

        public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            base.PropertyChangedEventHandler(sender, e);
            // Only properties marked as model attributes force a full model refresh; other
            // property changes go to the base handler alone.
            if (Model.HasModelAttribute(sender.GetType(), e.PropertyName))
                RefreshModel(null);
        }

        public override void RefreshModel(RefreshModelArgs args)
        {
            // Steps run in dependency order: depth limit and blocks first, then history trimming,
            // then MaxVolume, and the thresholds last because in percentage mode they are derived
            // from MaxVolume.
            OrderBook.MarketDepth = (Indicator as IMarketDepthIndicator).MaxMarketDepth;
            foreach (var block in Blocks)
                block.Value.RefreshModel(args);
            ResetBlocks();
            RefreshMaxVolume();
            RecalculateDisplayExtremeVolume();
        }

        public override void RefreshView()
        {
        }

        /// <summary>
        /// Volume at or above which blocks count as displayed. Absolute mode uses the configured
        /// value; percentage mode takes a share of MaxVolume, e.g. MaxVolume 1000 and 30 percent
        /// give 1000 * 70 / 100 = 700. A percentage of zero or less returns Int64.MaxValue, so
        /// nothing reaches the threshold.
        /// </summary>
        private long GetDisplayVolumeThreshold()
        {
            switch ((Indicator as IMarketDepthIndicator).MarketDepthFilteringMode)
            {
                case MarketDepthFilteringMode.Absolute:
                    return (Indicator as IMarketDepthIndicator).DisplayVolume;
                case MarketDepthFilteringMode.Percentage:
                    // The product and division are done in long arithmetic before the cast, so the
                    // result is already an integer when rounded.
                    return (Indicator as IMarketDepthIndicator).DisplayVolumePercentage <= 0 ? Int64.MaxValue : (long)Math.Round((double)(MaxVolume * (100 - (Indicator as IMarketDepthIndicator).DisplayVolumePercentage) / 100));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Extreme threshold. Absolute mode never lets it fall below the display volume; percentage
        /// mode places it between DisplayVolume and MaxVolume, e.g. 700 and 1000 with 20 percent
        /// give 700 + 300 * 80 / 100 = 940. It reads DisplayVolume, so it has to run after
        /// GetDisplayVolumeThreshold.
        /// </summary>
        private long GetExtremeVolumeThreshold()
        {
            switch ((Indicator as IMarketDepthIndicator).MarketDepthFilteringMode)
            {
                case MarketDepthFilteringMode.Absolute:
                    return Math.Max((Indicator as IMarketDepthIndicator).ExtremeVolume, (Indicator as IMarketDepthIndicator).DisplayVolume);
                case MarketDepthFilteringMode.Percentage:
                    return (Indicator as IMarketDepthIndicator).ExtremeVolumePercentage <= 0 ? Int64.MaxValue : (long)Math.Round((double)(DisplayVolume + (MaxVolume - DisplayVolume) * (100 - (Indicator as IMarketDepthIndicator).ExtremeVolumePercentage) / 100));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Turns each grid price into pixel edges. When two prices are at most one tick apart, the
        /// higher row's lower edge reuses the previous row's upper edge, so adjacent rows touch
        /// without gaps or overlap.
        /// </summary>
        private void RefreshGridYs(RenderArgs renderArgs)
        {
            float prevYBottom = 0;
            double prevPrice = 0;
            lock (Indicator.Sync)
            {
                foreach (var pair in chartGrid)
                {
                    float yTop, yDoubleHeight;
                    float height = Indicator.GetYsByPricePerTick(pair.Key, out yTop, out yDoubleHeight);
                    float yBottom;
                    // The zero checks skip the first row, which has no previous edge to join to.
                    if (prevYBottom != 0 && prevPrice != 0 && (int)Math.Round((pair.Key - prevPrice) / Indicator.__TickSize) <= 1)
                        yBottom = prevYBottom;
                    else
                        yBottom = yTop + height / 2;
                    // Store this row's upper edge; the next, higher-priced row uses it as its
                    // lower edge.
                    prevYBottom = yTop - height / 2;
                    rowsCoords[pair.Key] = new Point((int)prevYBottom, (int)yBottom);
                    prevPrice = pair.Key;
                }
            }
            ((MarketDepthBaseRenderArgs)renderArgs).RowCoords = rowsCoords;
        }

        public override void Render(RenderArgs args)
        {
            // Pass counter that wraps to 0 instead of overflowing; blocks compare it with their
            // RenderIteration to avoid drawing twice in one pass.
            iteration = iteration < Int64.MaxValue ? iteration + 1 : 0;
            ((MarketDepthBaseRenderArgs)args).Iteration = iteration;
            // Row coordinates are only needed by the views that draw per-price rows.
            if ((Indicator as IMarketDepthIndicator).ShowLevelIIHistogram || (Indicator as IMarketDepthIndicator).ShowCumulativeLevelII || (Indicator as IMarketDepthIndicator).ShowHistoricalDOM || (Indicator as IMarketDepthIndicator).ShowLevelIIVolumes)
                RefreshGridYs(args);
            // Both DOM views share one color and size scale capped at ExtremeVolume, while extreme
            // coloring scales up to MaxVolume.
            args.MaxValue[REALTIME_DOM] = args.MaxValue[HISTORICAL_DOM] = args.MaxColorValue[REALTIME_DOM] = args.MaxColorValue[HISTORICAL_DOM] = ExtremeVolume;
            args.MaxExtremeColorValue = MaxVolume;
            args.DisplayValueMin[REALTIME_DOM] = 0;
            // Historical blocks below DisplayVolume are filtered out, while the realtime view
            // shows every level.
            args.DisplayValueMin[HISTORICAL_DOM] = DisplayVolume;
            args.ExtremeValue[REALTIME_DOM] = args.ExtremeValue[HISTORICAL_DOM] = ExtremeVolume;
            args.CodeExtremal[REALTIME_DOM] = (Indicator as IMarketDepthIndicator).CodeExtremeVolume;
            args.CodeExtremal[HISTORICAL_DOM] = (Indicator as IMarketDepthIndicator).HistoricalDOMCodeExtremeVolume;
            base.Render(args);

            if ((Indicator as IMarketDepthIndicator).ShowLevelIIHistogram || (Indicator as IMarketDepthIndicator).ShowLevelIIVolumes ||(Indicator as IMarketDepthIndicator).ShowCumulativeLevelII)
            {
                List<OrderBookPosition> bidRows, askRows;
                // The aggregated rows are cloned under the lock, so drawing afterwards works on a
                // snapshot that later depth events cannot change.
                lock (Indicator.Sync)
                {
                    bidRows = OrderBook.AggregateCloneRows(TradeSide.Bid);
                    askRows = OrderBook.AggregateCloneRows(TradeSide.Ask);
                }
                
                if ((Indicator as IMarketDepthIndicator).ShowLevelIIHistogram || (Indicator as IMarketDepthIndicator).ShowLevelIIVolumes)
                    RenderHistorgram(args, bidRows, askRows);
                if ((Indicator as IMarketDepthIndicator).ShowCumulativeLevelII)
                    RenderCumulative(args, bidRows, askRows);
            }
            if ((Indicator as IMarketDepthIndicator).ShowOverallLiquidityMigration)
                Migrations.Render(args);
        }

        protected abstract void RenderCumulative(RenderArgs args, TradeSide side, List<OrderBookPosition> __rows, long maxTotalVol);

        protected abstract void RenderHistorgram(RenderArgs args, TradeSide side, List<OrderBookPosition> __rows);

        protected abstract MarketDepthMigrationBase CreateMigration(long bid, long offer);

        public abstract double GetPriceFromBestBid(int addTicks);

        public abstract double GetPriceFromBestAsk(int addTicks);

        public abstract MarketDepthBlockBase CreateAddBlock(QuoteEventArgs e, IMarketDepthBlock leftBlock);

        public override void OptimizedRender(RenderArgs args)
        {
            base.OptimizedRender(args);

            if ((Indicator as IMarketDepthIndicator).ShowHistoricalDOM)
            {
                // Extends the range about 20 pixels to the left, e.g. BarSpace 5 adds 4 bars, so
                // blocks beginning just off screen still draw their visible part.
                args.FromIndexAdjusted = args.FromIndex - (args.BarSpace > 0 ? (int)Math.Round((20 / args.BarSpace)) : 0);

                // Walks from the newest bar back and stops once the allowed number of views has
                // been drawn, so the oldest bars are the ones dropped.
                for (var i = args.ToIndex; i >= args.FromIndexAdjusted; i--)
                {
                    if (args.RenderedViewsCount >= args.RenderViewsCount)
                        break;
                    MarketDepthBlocks marketDepthBlocks;
                    bool found;
                    lock (Indicator.Sync)
                        found = Blocks.TryGetValue(i, out marketDepthBlocks);
                    if (found)
                    {
                        // Only the bar at ToIndex is drawn while holding Indicator.Sync; older
                        // bars are drawn without the lock.
                        if (i < args.ToIndex)
                            RenderMarketDepthBlocks(args, marketDepthBlocks);
                        else
                            lock (Indicator.Sync)
                                RenderMarketDepthBlocks(args, marketDepthBlocks);
                    }
                }
                if ((Indicator as IMarketDepthIndicator).ShowImbalance)
                    DrawImbalance(args);
            }
        }

        /// <summary>
        /// Counts bars that have blocks, not individual blocks.
        /// </summary>
        public override int GetViewItemsCount()
        {
            return Blocks.Count;
        }

        private void RenderMarketDepthBlocks(RenderArgs renderArgs, MarketDepthBlocks marketDepthBlocks)
        {
            // One rendered view counts per bar, whatever the number of blocks in it.
            renderArgs.RenderedViewsCount++;
            foreach (var pair in marketDepthBlocks)
            {
                var block = (MarketDepthBlockBase)pair.Value;
                // A block carried into several bars appears in each bar's dictionary; this check
                // keeps it from being drawn again in the same pass.
                if (block.RenderIteration != ((MarketDepthBaseRenderArgs)renderArgs).Iteration)
                    block.Render((MarketDepthBaseRenderArgs)renderArgs);
            }
        }

        protected void RenderHistorgram(RenderArgs args, List<OrderBookPosition> bidRows, List<OrderBookPosition> askRows)
        {
            RenderHistorgram(args, TradeSide.Bid, bidRows);
            RenderHistorgram(args, TradeSide.Ask, askRows);
        }

        protected void RenderCumulative(RenderArgs args, List<OrderBookPosition> bidRows, List<OrderBookPosition> askRows)
        {
            // Both sides use the larger of the two totals, so bid and ask cumulative views share
            // one scale.
            var askTotalVol = askRows.Sum(x => x.Volume);
            var bidTotalVol = bidRows.Sum(x => x.Volume);
            var maxTotalVol = Math.Max(askTotalVol, bidTotalVol);
            RenderCumulative(args, TradeSide.Bid, bidRows, maxTotalVol);
            RenderCumulative(args, TradeSide.Ask, askRows, maxTotalVol);
        }

        /// <summary>
        /// Once the number of bars reaches HistoryDepthBars, removes the oldest bars: at least
        /// REMOVE_BLOCKS_GRANULARITY of them while any remain, then more until the count is below
        /// the limit. With a limit of 100 and 100 bars, five go and 95 remain.
        /// </summary>
        private void ResetBlocks()
        {
            if (Blocks.Count >= (Indicator as IMarketDepthIndicator).HistoryDepthBars)
            {
                lock (Indicator.Sync)
                {
                    var toRemove = REMOVE_BLOCKS_GRANULARITY;
                    while (toRemove > 0 && Blocks.Count > 0 || Blocks.Count >= (Indicator as IMarketDepthIndicator).HistoryDepthBars)
                    {
                        var key = Blocks.Keys.Min();
                        var oldestBlocks = Blocks[key];
                        // RemoveBlock also clears the block from every later bar it spans and may
                        // already drop this bar's key, which makes the following Remove a no-op.
                        while (oldestBlocks.Count > 0)
                            RemoveBlock(oldestBlocks[oldestBlocks.Keys.Min()]);
                        Blocks.Remove(key);
                        toRemove--;
                    }
                }
            }
        }

        /// <summary>
        /// The value range comes only from the imbalance lines: the top from the ask line and the
        /// bottom from the bid line. If no bar in the range has values, the extremes stay at
        /// Double.MinValue and Double.MaxValue.
        /// </summary>
        public override void OnCalculateMinMax(int fromIndex, int toIndex)
        {
            double max = Double.MinValue, min = Double.MaxValue;
            for (var i = fromIndex; i <= toIndex; i++)
            {
                BinaryLineBase.SerieItem item;
                if (imbalance[0].TryGet(i, out item))
                    max = Math.Max(max, item.Value);
                if (imbalance[1].TryGet(i, out item))
                    min = Math.Min(min, item.Value);
            }
            Indicator.__MinValue = min;
            Indicator.__MaxValue = max;
        }
        public override void OnQuote(QuoteEventArgs e)
        {
        }

        public override void OnExecution(ExecutionEventArgs e)
        {
            if (Indicator.IsWorking)
            {
                // Runs once per new realtime bar, on its first tick, before the base handler
                // processes the execution.
                if (Indicator.IsRealtime && e.BarIdx >= 0 && e.FirstTickOfBar && Indicator.CheckLicense(8))
                {
                    // Has to run before UpdateOverallMigration, which needs the new bar's entry in
                    // Blocks unless the session reset flag is set.
                    CopyPreviousBarBlocksAndKeepLiveOnesOnly(e.BarIdx, e.Time);
                    if ((Indicator as IMarketDepthIndicator).ShowOverallLiquidityMigration)
                        UpdateOverallMigration(e.BarIdx, Indicator.__IsFirstBarOfSession);
                }
                base.OnExecution(e);
            }
        }

        public void OnMarketDepth(OrderBookEventArgs e)
        {
            // Captured before OrderBook processes the event, so it reflects whether this side was
            // in its first-event state beforehand.
            bool firstInsertEvent = OrderBook.FirstEvent[(int)e.Side];
            var result = OrderBook.OnMarketDepth(e);
            if (result.Result && result.Price > 0)
            {
                QuoteEventArgs quoteEvent;
                long volume;
                // With several market makers the volume at a price is the aggregated book volume
                // there, not the single event's volume.
                if (OrderBook.MultipleMarketMaker)
                    volume = OrderBook.GetVolume(result.Price, e.Side);
                else
                    volume = e.Volume;

                switch (e.Operation)
                {
                    case OrderBookOperation.Insert:
                        quoteEvent = new QuoteEventArgs(Indicator.__CurrentBar, e.Price, volume, e.Time, e.Side);
                        OnInsert(quoteEvent);
                        (Indicator as IMarketDepthIndicator).Notify(quoteEvent);
                        break;
                    case OrderBookOperation.Update:
                        // While the first-event flag was set, an update replays every aggregated
                        // row of that side as an update, so block state follows the whole side
                        // rather than one position.
                        if (firstInsertEvent)
                        {
                            foreach (var pos in OrderBook.AggregateCloneRows(e.Side))
                                OnUpdate(new QuoteEventArgs(Indicator.__CurrentBar, pos.Price, pos.Volume, e.Time, e.Side));
                        }
                        else
                        {
                            quoteEvent = new QuoteEventArgs(Indicator.__CurrentBar, e.Price, volume, e.Time, e.Side);
                            var prevVolume = OnUpdate(quoteEvent);
                            // OnUpdate returns 0 unless an existing block from this bar was
                            // updated in place, so in every other case a notification goes out
                            // whenever ExtremeVolume is positive.
                            if (prevVolume < ExtremeVolume)
                                (Indicator as IMarketDepthIndicator).Notify(quoteEvent);
                        }
                        break;
                    case OrderBookOperation.Remove:
                        // Removals at positions beyond the configured depth are ignored for block
                        // tracking.
                        if (e.Position < OrderBook.MarketDepth)
                        {
                            quoteEvent = new QuoteEventArgs(Indicator.__CurrentBar, result.Price, volume, e.Time, e.Side);
                            // A remaining aggregated volume after removal is treated as an update
                            // of that price, not a removal.
                            if (volume == 0)
                                OnRemove(quoteEvent);
                            else
                                OnUpdate(quoteEvent);
                        }
                        break;
                }
                UpdateImbalance();

                if ((Indicator as IMarketDepthIndicator).ShowOverallLiquidityMigration)
                    UpdateOverallMigration(Indicator.__CurrentBar, false);
            }
        }

        /// <summary>
        /// Compares the volume up to the ask and bid limits that GetRange reports and marks the
        /// heavier side active when it exceeds the lighter one by at least ImbalancePercentage. For
        /// ask 300 and bid 200, (300 / 200 - 1) * 100 = 50; with a setting of 40 the ask point
        /// becomes active. If one side is zero, the other side is active; if both are zero, both
        /// stay inactive.
        /// </summary>
        protected void UpdateImbalance()
        {
            double lowAsk, hiBid;
            OrderBook.GetRange(out lowAsk, out hiBid);
            if (lowAsk > 0 && hiBid > 0)
            {
                double askVol = OrderBook.GetVolumeTillPrice(lowAsk, TradeSide.Ask);
                double bidVol = OrderBook.GetVolumeTillPrice(hiBid, TradeSide.Bid);

                var askState = BinaryLineBase.SerieItemState.Inactive;
                var bidState = BinaryLineBase.SerieItemState.Inactive;
                if (askVol > 0 || bidVol > 0)
                {
                    if (askVol == 0 || bidVol == 0 || (Math.Max(askVol, bidVol) / Math.Min(askVol, bidVol) - 1) * 100 >= (Indicator as IMarketDepthIndicator).ImbalancePercentage)
                    {
                        if (askVol > bidVol)
                            askState = BinaryLineBase.SerieItemState.Active;
                        else if (bidVol > askVol)
                            bidState = BinaryLineBase.SerieItemState.Active;
                    }
                }

                // Both points are written for the current bar every time, so a bar keeps the state
                // of its latest depth event.
                imbalance[0].Set(Indicator.__CurrentBar, lowAsk, askState);
                imbalance[1].Set(Indicator.__CurrentBar, hiBid, bidState);
            }
        }

        /// <summary>
        /// Tracks liquidity migration per bar. The first call for a bar, or a reset, creates the
        /// bar's entry seeded from the previous bar's totals (zero on reset). Later calls recompute
        /// the bid and offer amounts from this bar's live blocks.
        /// </summary>
        protected void UpdateOverallMigration(int barIdx, bool reset)
        {
            double lowAsk, hiBid;
            OrderBook.GetRange(out lowAsk, out hiBid);
            // A reset proceeds even without blocks for the bar because the reset branch never
            // reads them.
            if (lowAsk > 0 && hiBid > 0 && (Blocks.TryGetValue(barIdx, out var blocks) || reset))
            {
                // Calc each block contribution
                long curBid = 0, curOffer = 0;
                if (!Migrations.Items.ContainsKey(barIdx) || reset)
                {
                    // Init values using prev. bar values
                    if (!reset && Migrations.Items.TryGetValue(barIdx - 1, out var prevMigration))
                    {
                        curBid = prevMigration.Bid + prevMigration.OpenBid;
                        curOffer = prevMigration.Offer + prevMigration.OpenOffer;
                    }
    
                    // Create migration values
                    lock (Migrations.Items)
                        Migrations.Items[barIdx] = CreateMigration(curBid, curOffer);
                }
                else
                {
                    // Only live blocks on their own side of the best prices that have not been
                    // carried into another bar, i.e. start and stop on the same bar, contribute
                    // their Delta.
                    curBid = blocks.Where(x => x.Value.IsLive && x.Key <= OrderBook.BestBid && x.Value.Descriptor.StartBarIdx == x.Value.Descriptor.StopBarIdx).Sum(x => x.Value.Delta);
                    curOffer = blocks.Where(x => x.Value.IsLive && x.Key >= OrderBook.BestOffer && x.Value.Descriptor.StartBarIdx == x.Value.Descriptor.StopBarIdx).Sum(x => x.Value.Delta);
                    Migrations.Items[barIdx].SetBidOffer(curBid, curOffer);
                }
            }
        }

        protected double GetMaximalDepthPrice()
        {
            // MaxMarketDepth of -1 means unlimited, so the highest price comes from the book
            // itself. Otherwise the price is stepped MaxMarketDepth - 1 from the best ask, e.g. 9
            // for a depth of 10.
            return (Indicator as IMarketDepthIndicator).MaxMarketDepth != -1 ? GetPriceFromBestAsk((Indicator as IMarketDepthIndicator).MaxMarketDepth - 1) : OrderBook.GetHi((Indicator as ITickIndicator).BestAsk);
        }

        protected double GetMinimalDepthPrice()
        {
            return (Indicator as IMarketDepthIndicator).MaxMarketDepth != -1 ? GetPriceFromBestBid((Indicator as IMarketDepthIndicator).MaxMarketDepth - 1) : OrderBook.GetLo((Indicator as ITickIndicator).BestBid);
        }

        /// <summary>
        /// Creating a bar's dictionary also triggers history trimming. A block at an existing price
        /// overwrites the previous entry. MaxVolume only grows here; a larger volume recomputes the
        /// thresholds at once.
        /// </summary>
        public void AddBlock(IMarketDepthBlock block, int barIdx)
        {
            MarketDepthBlocks blocks;
            if (!Blocks.TryGetValue(barIdx, out blocks))
            {
                blocks = new MarketDepthBlocks();
                Blocks[barIdx] = blocks;
                ResetBlocks();
            }
            blocks[block.Descriptor.Price] = block;
            // Prices are added to the grid here and never removed by this class, so the grid keeps
            // every level ever seen.
            if (!chartGrid.ContainsKey(block.Descriptor.Price))
                chartGrid[block.Descriptor.Price] = block.Descriptor.Price;
            if (block.Volume > MaxVolume)
            {
                MaxVolume = block.Volume;
                RecalculateDisplayExtremeVolume();
            }
            blocksCount++;
        }

        /// <summary>
        /// Removes the block from each bar in its start-to-stop span and drops bar entries left
        /// empty. Only when the removed volume was the maximum is the costly rescan needed.
        /// </summary>
        public void RemoveBlock(IMarketDepthBlock block)
        {
            for (var i = block.Descriptor.StartBarIdx; i <= block.Descriptor.StopBarIdx; i++)
            {
                MarketDepthBlocks blocks;
                if (Blocks.TryGetValue(i, out blocks))
                {
                    blocks.Remove(block.Descriptor.Price);
                    if (blocks.Count == 0)
                        Blocks.Remove(i);
                }
            }
            if (block.Volume >= MaxVolume)
            {
                // MaxVolume is rebuilt before the thresholds because percentage mode derives them
                // from it.
                RefreshMaxVolume();
                RecalculateDisplayExtremeVolume();
            }
            blocksCount--;
        }

        private void RecalculateDisplayExtremeVolume()
        {
            DisplayVolume = GetDisplayVolumeThreshold();
            ExtremeVolume = GetExtremeVolumeThreshold();
        }

        /// <summary>
        /// Handles an insert at a price. A block with the same volume and side is left unchanged;
        /// one started in this bar is replaced while keeping its left neighbor; an older one is
        /// trimmed to end at the previous bar. A new block is then created and linked to the block
        /// at the same price in the previous bar when no neighbor was kept.
        /// </summary>
        public void OnInsert(QuoteEventArgs e)
        {
            IMarketDepthBlock leftBlock = null;
            bool newBlock = true;

            MarketDepthBlocks blocks;
            IMarketDepthBlock block;
            if (Blocks.TryGetValue(e.BarIdx, out blocks) && blocks.TryGetValue(e.Price, out block))
            {
                if (block.Volume == e.Volume && block.Descriptor.Side == e.Side)
                    newBlock = false;
                else if (block.Descriptor.StartBarIdx == e.BarIdx)
                {
                    leftBlock = block.LeftBlock;
                    RemoveBlock(block);
                }
                else
                    TrimBlock(block, e.BarIdx, e.Time);
            }

            // After a trim the old block stays only in earlier bars, so this lookup finds it and
            // links it as the new block's left neighbor.
            if (leftBlock == null && Blocks.TryGetValue(e.BarIdx - 1, out blocks))
                blocks.TryGetValue(e.Price, out leftBlock);

            if (newBlock)
                CreateAddBlock(e, leftBlock);
            
        }

        /// <summary>
        /// Returns the block's previous volume only when a same-side block from this bar is updated
        /// in place; every other path returns 0.
        /// </summary>
        public long OnUpdate(QuoteEventArgs e)
        {
            long prevVolume = 0;
            MarketDepthBlocks blocks;
            IMarketDepthBlock block;
            if (Blocks.TryGetValue(e.BarIdx, out blocks) && blocks.TryGetValue(e.Price, out block))
            {
                if (block.Volume != e.Volume || block.Descriptor.Side != e.Side)
                {
                    if (block.Descriptor.StartBarIdx == e.BarIdx)
                    {
                        if (block.Descriptor.Side != e.Side)
                        {
                            RemoveBlock(block);
                            // A side change restarts the level as a new block that inherits the
                            // removed block's left neighbor.
                            block = CreateAddBlock(e, block.LeftBlock);
                        }
                        else
                        {
                            prevVolume = block.Descriptor.Volume;
                            ((MarketDepthBlockBase)block).Update(e.Volume, e.Time, (Indicator as IMarketDepthIndicator).HoldHigherVolume);
                        }
                    }
                    else
                    {
                        TrimBlock(block, e.BarIdx, e.Time);
                        // An older block is closed at the previous bar, and the replacement links
                        // to it as its left neighbor.
                        block = CreateAddBlock(e, block);
                    }
                }
            }
            else
            {
                IMarketDepthBlock leftBlock = null;
                if (Blocks.TryGetValue(e.BarIdx - 1, out blocks))
                    blocks.TryGetValue(e.Price, out leftBlock);
                CreateAddBlock(e, leftBlock);
            }

            return prevVolume;
        }

        /// <summary>
        /// With HoldLevels on, a level at or beyond the GetRange limits is kept on the chart but
        /// marked not live. Otherwise a block from this bar is deleted and an older one is trimmed
        /// at the previous bar.
        /// </summary>
        public void OnRemove(QuoteEventArgs e)
        {
            MarketDepthBlocks blocks;
            IMarketDepthBlock block;
            if (Blocks.TryGetValue(e.BarIdx, out blocks) && blocks.TryGetValue(e.Price, out block))
            {
                double lowAsk, hiBid;
                OrderBook.GetRange(out lowAsk, out hiBid);
                if ((Indicator as IMarketDepthIndicator).HoldLevels && (block.Descriptor.Price >= lowAsk || block.Descriptor.Price <= hiBid))
                    ((MarketDepthBlockBase)block).IsLive = false;
                else if (block.Descriptor.StartBarIdx == e.BarIdx)
                    RemoveBlock(block);
                else
                    TrimBlock(block, e.BarIdx, e.Time);
            }
        }

        /// <summary>
        /// Full rescan of all bars. Both values stay 0 when there are no blocks. Empty bars are
        /// filtered out first because Max on an empty bar would throw.
        /// </summary>
        private void RefreshMaxVolume()
        {
            MaxUnderExtremeVolume = 0;
            MaxVolume = 0;
            if (Blocks.Count > 0)
            {
                Dictionary<int, MarketDepthBlocks> filteredBlocks;
                lock (Indicator.Sync)
                    filteredBlocks = Blocks.Where(x => x.Value.Count > 0).ToDictionary(x => x.Key, x => x.Value);
                if (filteredBlocks.Count > 0)
                    MaxVolume = filteredBlocks.Max(x => x.Value.Max(y => y.Value.Volume));
                foreach (var barBlocks in filteredBlocks.Values)
                {
                    // Uses the ExtremeVolume in effect before this call, since callers recalculate
                    // the thresholds afterwards.
                    var underExtremeBlocks = barBlocks.ToList().Where(x => x.Value.Volume < ExtremeVolume);
                    if (underExtremeBlocks.Count() > 0)
                        MaxUnderExtremeVolume = Math.Max(MaxUnderExtremeVolume, underExtremeBlocks.Max(x => x.Value.Volume));
                }
            }
        }

        /// <summary>
        /// Ends a block that began in an earlier bar at currentBar - 1 and marks it not live. It is
        /// removed only from the dictionary of its former stop bar, so it stays in the earlier
        /// bars. A block that began in currentBar is deleted instead.
        /// </summary>
        public void TrimBlock(IMarketDepthBlock block, int currentBar, DateTime time)
        {
            if (block.Descriptor.StartBarIdx < currentBar)
            {
                // Trim block for previous bar
                MarketDepthBlocks blocks;
                if (Blocks.TryGetValue(block.Descriptor.StopBarIdx, out blocks))
                    blocks.Remove(block.Descriptor.Price);
                block.Descriptor.StopBarIdx = currentBar - 1;
                block.Descriptor.StopTime = time;
                ((MarketDepthBlockBase)block).IsLive = false;
            }
            else if (block.Descriptor.StartBarIdx == currentBar)
                RemoveBlock(block);
        }

        /// <summary>
        /// Called on a new bar's first tick. Each block of the previous bar is carried over when it
        /// is live and priced between hiBid and lowAsk inclusive, or when HoldLevels is on and it
        /// lies at or beyond those limits. Carrying extends its stop to the new bar and stores the
        /// same object under the new bar; every other block is marked not live.
        /// </summary>
        private void CopyPreviousBarBlocksAndKeepLiveOnesOnly(int barIdx, DateTime time)
        {
            MarketDepthBlocks curBlocks;
            if (!Blocks.TryGetValue(barIdx, out curBlocks))
            {
                curBlocks = new MarketDepthBlocks();
                Blocks[barIdx] = curBlocks;
                ResetBlocks();
            }
            MarketDepthBlocks prevBlocks;
            if (Blocks.TryGetValue(barIdx - 1, out prevBlocks))
            {
                double lowAsk, hiBid;
                OrderBook.GetRange(out lowAsk, out hiBid);
                foreach (var pair in prevBlocks)
                {
                    if (pair.Value.IsLive && pair.Key <= lowAsk && pair.Key >= hiBid || (Indicator as IMarketDepthIndicator).HoldLevels && (pair.Key >= lowAsk || pair.Key <= hiBid))
                    {
                        pair.Value.Descriptor.StopBarIdx = barIdx;
                        pair.Value.Descriptor.StopTime = time;
                        curBlocks[pair.Value.Descriptor.Price] = pair.Value;
                    }
                    else
                        ((MarketDepthBlockBase)pair.Value).IsLive = false;
                }
            }
        }

        /// <summary>
        /// Hit test for the bar under the pointer. A block under the point is reported when
        /// migration display is on and it has a migration, or when it is visible.
        /// </summary>
        public override void VisualsAtPosition(Point pos, List<ISimpleVisual> visuals)
        {
            if ((Indicator as IMarketDepthIndicator).ShowHistoricalDOM)
            {
                var barIdx = Indicator.GetBarIdxByX(pos.X);
                MarketDepthBlocks blocks;
                if (barIdx > -1 && Blocks.TryGetValue(barIdx, out blocks))
                {
                    foreach (var pair in blocks)
                    {
                        if (((MarketDepthBlockBase)pair.Value).IsInside(pos.X, pos.Y))
                            if ((Indicator as IMarketDepthIndicator).ShowLiquidityMigration && pair.Value.Migration != Migration.None || pair.Value.IsVisible())
                                visuals.Add(pair.Value);
                    }
                }
            }
        }
        /// <summary>
        /// Index of the realtime DOM in the per-view arrays of RenderArgs; HISTORICAL_DOM is index
        /// 1.
        /// </summary>
        public static readonly int REALTIME_DOM = 0;
        public static readonly int HISTORICAL_DOM = 1;
    }
}
