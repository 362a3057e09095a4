/*
 * Builds one footprint bar from individual trade prints. Each print at or above the trade-size
 * filter adds to per-price bid, ask and total volume rows and to per-price trade counts, while
 * running totals, delta extremes and commitment-of-traders sums update on each print. RefreshModel
 * then derives the figures that need the whole bar: maximum and total absolute delta, POC and
 * value area, diagonal imbalances, absorptions, unfinished auctions and support/resistance zones.
 * It then passes the refresh on to the session. Calculations read rows through overridable
 * accessor methods, and the owning bars collection supplies chart-wide maxima for scaling. Alerts
 * fire only in realtime chart mode, and per-price dictionaries remember which ones have already
 * fired.
 */
namespace TelreVan 
{
	#region Using declarations
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Drawing.Design;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Xml.Serialization;
	using NinjaTrader.Cbi;
	using NinjaTrader.Data;
	using NinjaTrader.Gui;
	using NinjaTrader.NinjaScript;
	using SharpDX.Direct2D1;
	using SharpDX;
    #endregion


	/// <summary>
	/// Rows are indexed by side. The code reads index 0 as ask (buy) volume and index 1 as bid
	/// (sell) volume, which matches BuyVolumes, SellVolumes and the Bid and Ask cases of
	/// GetClusterValue.
	/// </summary>
	public abstract class FootprintBarBase : CompositeBarBase, IFootprintBar, IModelItem
	{
		private ISession 		session;
		private object 			chartBounds;
		private bool 			isFirstBarOfSession;
		private long 			buyVolume;
		private long 			sellVolume;
		private long 			absoluteDeltaTotal;
		private double 			pocPrice;
		private List<KeyValuePair<double, long>> 	volumesDescending;
		private double 			vahPrice;
		private double 			valPrice;
		private long 			pocVolume;
		private long 			tradesNumber;
		private long 			cotHigh;
		private long 			cotLow;
		private double 	unfinishedAuctionHigh;
		private double 	unfinishedAuctionLow;
		/// <summary>
		/// Per-price volume for each side. A price appears in a side only after a print on that
		/// side, so lookups use TryGetValue and treat a missing key as zero.
		/// </summary>
		private SortedDictionary<double, long>[] rows;
		/// <summary>
		/// Per-price total of both sides plus prints that have no side. It holds every traded
		/// price, so it drives every per-level loop in the refresh.
		/// </summary>
		private SortedDictionary<double, long> 	rowsBidAsk;
		/// <summary>
		/// Trade count per price, kept only for prints that pass the volume filter.
		/// </summary>
		private SortedDictionary<double, int>   tradesNumbers;
		
		/// <summary>
		/// Rebuilt from scratch by CalcImbalanceAbsorption and handed to the SR zone models. Bid
		/// entries are keyed by the bid's own price, ask entries by the diagonal cluster above it.
		/// </summary>
		protected SortedDictionary<double, long>[] imbalance = new SortedDictionary<double, long>[2];
		protected SortedDictionary<double, long>[] absorption = new SortedDictionary<double, long>[2];
		/// <summary>
		/// Unlike imbalance and absorption, these maps persist across refreshes, so an alert fires
		/// when a price first enters the state rather than on every refresh.
		/// </summary>
		protected Dictionary<double, long>[] imbalance_notifications = new Dictionary<double, long>[2];
		protected Dictionary<double, long>[] absorption_notifications = new Dictionary<double, long>[2];
		/// <summary>
		/// Indexed by the LEFT_FOOTPRINT and RIGHT_FOOTPRINT constants, not by side. An entry means
		/// that cluster has already raised its alert.
		/// </summary>
		protected Dictionary<double, long>[] cluster_notifications = new Dictionary<double, long>[2];
		
		protected object[] 	SideBounds 	= new object[2]; 
		
		/// <summary>
		/// Separator placed between the bid and ask maxima in the BidAsk string built by
		/// __getMaximalVisibleString.
		/// </summary>
		public static readonly string DELIMITER 	= "x";
		
		/// <summary>
		/// Running delta extremes across the bar's prints. minDelta and maxDelta start at the long
		/// sentinels so that the first counted print sets both.
		/// </summary>
		private long 		maxAbsDelta;
		private long 		maxDelta;
		private long 		minDelta;
		private int 		maxTradesNumber;
		private bool 		refreshed;
		
		private IBarSRZones imbalanceSRZones;
		private IBarSRZones absorptionSRZones;
		private OrderflowEventHandler onImbalance;
		private OrderflowEventHandler onAbsorption;
		
		public ISession Session { get { return session; } protected set { session = value; } }
		public object 	ChartBounds { get { return chartBounds; } protected set { chartBounds = value; } }
		public bool 	IsFirstBarOfSession { get { return isFirstBarOfSession; } private set { isFirstBarOfSession = value; } }
		/// <summary>
		/// Stays true until a print passes the volume filter, since only those prints reach
		/// AddVolumeToRows.
		/// </summary>
		public bool 	IsEmpty { get { return RowsBidAsk.Count == 0; } }
		public long 	Volume { get { return BuyVolume + SellVolume; } }
		public long 	BuyVolume { get { return buyVolume; } private set { buyVolume = value; } }
		public long 	SellVolume { get { return sellVolume; } private set { sellVolume = value; } }
		public long 	Delta { get { return BuyVolume - SellVolume; } }
		public long 	AbsoluteDeltaTotal { get { return absoluteDeltaTotal; } private set { absoluteDeltaTotal = value; } }
		/// <summary>
		/// This is the average absolute delta per price level, rounded. It is 0 for an empty bar.
		/// </summary>
		public long AbsoluteDeltaAverage 
		{
			get
			{
				// Example: two levels with bid/ask of 3/5 and 4/1 give a total of 2 + 3 = 5. Then
				// 5 / 2 = 2.5, which Math.Round's default to-even rule makes 2.
				if(this.RangeLevels > 0)
					return (long)Math.Round((double)AbsoluteDeltaTotal / (double)RangeLevels);
				return 0;
			}
		}
		/// <summary>
		/// Example: buy 60 and sell 40 give a delta of 20 over a volume of 100, so the result is
		/// 20.0. A bar with no volume gives 0 instead of dividing by zero.
		/// </summary>
		public double DeltaPercentage
		{
			get
			{
				if(Volume > 0)
					return ((double)Delta / (double)Volume) * 100.0;
				return 0;
			}
		}
		public long DeltaCumulative
		{
			get
			{
				// Reads the running sum the session keeps for this bar index. With no session, or
				// no entry yet, it reports 0.
				if(Session == null)
					return 0;
				if(!((SessionBase)Session).DeltasCumulative.ContainsKey(BarIdx))
					return 0;
				return ((SessionBase)Session).DeltasCumulative[BarIdx];
			}
		}
		public long DeltaChange
		{
			get
			{
				// A bar with no predecessor in the owner's collection reports its own delta as the
				// change.
				if(!((FootprintBarsBase)Owner).Bars.ContainsKey(BarIdx - 1))
					return Delta;
				return Delta - ((FootprintBarsBase)Owner).Bars[BarIdx - 1].Delta;
			}
		}
		public double POC { get { return pocPrice; } protected set { pocPrice = value; } }
		/// <summary>
		/// Every traded price ordered by volume, highest first, filled by CalcVA. It stays empty
		/// until a refresh sees volume.
		/// </summary>
		public List<KeyValuePair<double, long>> POCLevels { get { return volumesDescending; } protected set { volumesDescending = value; } }
		public double VAH { get { return vahPrice; } protected set { vahPrice = value; } }
		public double VAL { get { return valPrice; } protected set { valPrice = value; } }
		public long POCVolume { get { return pocVolume; } protected set { pocVolume = value; } }
		public long GetPOCVolume(TradeSide side)
		{
			long maxVolume;
			// Count is checked before taking Indicator.Sync, then Max over that side's values runs
			// under the lock. An empty side returns 0 rather than letting Max throw on no
			// elements.
			if(__getRows()[(int)side].Count > 0)
			{
				lock(Indicator.Sync)
				{
					maxVolume = __getRows()[(int)side].Max((KeyValuePair<double, long> x) => { return x.Value; } );
				}
			} else
				return 0;
			return maxVolume;
		}
		/// <summary>
		/// RangeTicks counts RowsBidAsk directly, while RangeLevels goes through the overridable
		/// accessor, so the two can differ when __getRowsBidAsk is overridden.
		/// </summary>
		public int RangeTicks { get { return RowsBidAsk.Count; } }
		public int RangeLevels { get { return __getRowsBidAsk().Count; } }
		public long TradesNumber { get { return tradesNumber; } private set { tradesNumber = value; } }
		public long COTHigh { get { return cotHigh; } protected set { cotHigh = value; } }
		public long COTLow { get { return cotLow; } protected set { cotLow = value; } }
		public double UnfinishedAuctionHigh { get { return unfinishedAuctionHigh; } protected set { unfinishedAuctionHigh = value; } }
		public double UnfinishedAuctionLow { get { return unfinishedAuctionLow; } protected set { unfinishedAuctionLow = value; } }
		
		public SortedDictionary<double, long>[] Rows { get { return rows; } protected set { rows = value; } }
		public SortedDictionary<double, long> 	RowsBidAsk { get { return rowsBidAsk; } protected set { rowsBidAsk = value; } }
		public SortedDictionary<double, int> 	TradesNumbers { get { return tradesNumbers; } protected set { tradesNumbers = value; } }
		public long 	MaxAbsDelta { get { return maxAbsDelta; } protected set { maxAbsDelta = value; } }
		/// <summary>
		/// Until a print passes the filter the sentinels are still in place, so both properties
		/// report 0.
		/// </summary>
		public long 	MinDelta { get { return (minDelta >= long.MaxValue) ? 0 : minDelta; }}
		public long 	MaxDelta { get { return (maxDelta <= long.MinValue) ? 0 : maxDelta; }}
		public int 		MaxTradesNumber { get { return maxTradesNumber; } protected set { maxTradesNumber = value; } }
		public bool 	Refreshed { get { return refreshed; } set { refreshed = value; } }
		public SortedDictionary<double, long> Volumes { get { return RowsBidAsk; } }
		public SortedDictionary<double, long> BuyVolumes { get { return Rows[0]; } }
		public SortedDictionary<double, long> SellVolumes { get { return Rows[1]; } }
		public SortedDictionary<double, long>[] Imbalances { get { return imbalance; } }
		public SortedDictionary<double, long>[] Absorptions { get { return absorption; } }
		
		public IBarSRZones ImbalanceSRZones { get { return imbalanceSRZones; } protected set { imbalanceSRZones = value; } }
		public IBarSRZones AbsorptionSRZones { get { return absorptionSRZones; } protected set { absorptionSRZones = value; } }
		public OrderflowEventHandler OnImbalance { get { return onImbalance; } set { onImbalance = value; } }
		public OrderflowEventHandler OnAbsorption { get { return onAbsorption; } set { onAbsorption = value; } }
		
		/// <summary>
		/// Session may be replaced later through AssignSession. The SR zone models are not created
		/// here, yet RefreshModel and HasTail dereference them when their options are on.
		/// </summary>
		public FootprintBarBase(IFootprintIndicator Indicator, IVisual Owner, int barIdx, 
								ISession session, bool IsFirstBarOfSession) : base(Indicator, Owner)
        {
        	BarIdx = barIdx;
			Session = session;
			this.IsFirstBarOfSession = IsFirstBarOfSession;
			
			VAH = 0;
			VAL = 0;
			POC = 0;
			
			POCLevels = new List<KeyValuePair<double, long>>();
			
			Rows = new SortedDictionary<Double, Int64>[2];
			Rows[0] = new SortedDictionary<Double, Int64>();
			Rows[1] = new SortedDictionary<Double, Int64>();
			RowsBidAsk = new SortedDictionary<double, long>();
			TradesNumbers = new SortedDictionary<double, int>();
			minDelta = Int64.MaxValue;
			maxDelta = Int64.MinValue;

			imbalance[1] = new SortedDictionary<double, long>();
			imbalance[0] = new SortedDictionary<double, long>();
			absorption[1] = new SortedDictionary<double, long>();
			absorption[0] = new SortedDictionary<double, long>();
			imbalance_notifications[1] = new Dictionary<double, long>();
			imbalance_notifications[0] = new Dictionary<double, long>();
			absorption_notifications[1] = new Dictionary<double, long>();
			absorption_notifications[0] = new Dictionary<double, long>();
			cluster_notifications[FootprintBaseMVC.LEFT_FOOTPRINT] = new Dictionary<double, long>();
			cluster_notifications[FootprintBaseMVC.RIGHT_FOOTPRINT] = new Dictionary<double, long>();
        }

		/// <summary>
		/// Replaces the session after construction. DeltaCumulative, AddVolume and RefreshModel all
		/// read it.
		/// </summary>
		public void AssignSession(SessionBase session)
		{
			Session = session;
		}
		
		/// <summary>
		/// Order matters here. The SR zone models read the imbalance and absorption maps, so
		/// CalcImbalanceAbsorption must run before them, and its gating condition includes both SR
		/// zone options so those maps are rebuilt whenever zones are shown. The session refresh
		/// runs last.
		/// </summary>
		public virtual void RefreshModel(RefreshModelArgs args)
		{
			CalcMaxAbsDelta();
			CalcAbsoluteDeltaTotal();
			CalcVA(((IFootprintIndicator)Indicator).BarVAPercentage);
			if(((IFootprintIndicator)Indicator).ShowImbalance || ((IFootprintIndicator)Indicator).ShowAbsorption
				|| ((IFootprintIndicator)Indicator).ShowImbalanceSRZones || ((IFootprintIndicator)Indicator).ShowAbsorptionSRZones
				|| ((IFootprintIndicator)Indicator).UseImbalanceAlert || ((IFootprintIndicator)Indicator).UseAbsorptionAlert)
			{
				CalcImbalanceAbsorption(args);
			}
			if(((IFootprintIndicator)Indicator).ShowUnfinishedAuction)
			{
				CalcUnfinishedAuction();
			}
			if(((IFootprintIndicator)Indicator).ShowImbalanceSRZones)
			{
				((BarSRZonesBase)ImbalanceSRZones).RefreshModel(args, imbalance, ((IFootprintIndicator)Indicator).ImbalanceSRZonesConsecutiveLevels, ((IFootprintIndicator)Indicator).ImbalanceSRZonesVolumeFilter);
			}
			if(((IFootprintIndicator)Indicator).ShowAbsorptionSRZones)
			{
				((BarSRZonesBase)AbsorptionSRZones).RefreshModel(args, absorption, ((IFootprintIndicator)Indicator).AbsorptionSRZonesConsecutiveLevels, ((IFootprintIndicator)Indicator).AbsorptionSRZonesVolumeFilter);
			}
			((SessionBase)Session).RefreshModel(args);
		}
		
		#region Volume and trades calculations
		/// <summary>
		/// Every print reaches base.AddVolume and OnBarUpdate. Only prints at or above
		/// TradeVolumeFilter change the volumes, rows, trade counts, delta extremes and the
		/// session.
		/// </summary>
		public override void AddVolume(ExecutionEventArgs e)
		{
			base.AddVolume(e);
			// A print below the filter counts as 0 in the COT sums, yet it can still reset them by
			// reaching the high or the low.
			long filteredVolume = ((e.TickVolume >= ((IFootprintIndicator)Indicator).TradeVolumeFilter) ? e.TickVolume : 0);
			// COTLow is reset whenever a trade prints at or below the bar low, so it sums signed
			// volume since the low was last touched. Bid trades subtract and the rest add. COTHigh
			// works the same way at the high. Lo is still 0 on the bar's first trade, which resets
			// both, as Hi (also 0) does for the high.
			if(e.Price <= Lo || Lo == 0)
			{
				COTLow = 0;
			}
			else
			{
				COTLow += (e.Side == TradeSide.Bid ? -filteredVolume : filteredVolume);
			}
			if(e.Price >= Hi)
			{
				COTHigh = 0;
			}
			else
			{
				COTHigh += (e.Side == TradeSide.Bid ? -filteredVolume : filteredVolume);
			}
			if(e.TickVolume >= ((IFootprintIndicator)Indicator).TradeVolumeFilter)
			{
				// A print with side NA adds to neither BuyVolume nor SellVolume, but it still
				// counts as a trade and enters the total row.
				if (e.Side == TradeSide.Bid) 
				{
					SellVolume += e.TickVolume;	
				} 
				else if (e.Side == TradeSide.Ask) 
				{
					BuyVolume += e.TickVolume;	
				}

				if (TradesNumbers.ContainsKey(e.Price)) {
					TradesNumbers[e.Price]++;
				}
				else {
					TradesNumbers[e.Price] = 1;	
				}
				TradesNumber++;
				AddVolumeToRows(e);
				// OnBarUpdate updates the clusters, which are read below.
				OnBarUpdate(e);
				// Delta is the bar's running delta after this print, so these track the most
				// positive and most negative delta reached inside the bar.
				minDelta = Math.Min(minDelta, Delta);
				maxDelta = Math.Max(maxDelta, Delta);
				// GetTradesNumber indexes the dictionary directly. In this class GetClusterLow
				// returns the price itself, whose count was set just above.
				MaxTradesNumber = Math.Max(GetTradesNumber(GetClusterLow(e.Price)), MaxTradesNumber);
				((SessionBase)Session).AddVolume(e, BarIdx);
				// Alerts are checked only for live data on a chart, so historical prints never
				// raise them.
				if(Indicator.IsRealtime && (Indicator.UsageMode == IndicatorMode.Chart))
				{
					CheckNotifications(e);	
				}
			}
			else
			{
				// Filtered-out prints still reach OnBarUpdate, but none of the counters change.
				OnBarUpdate(e);
			}
		}
		
		/// <summary>
		/// Each bar statistic is checked against its notification after every counted live print.
		/// Cluster alerts are checked only for a footprint side whose notification is active and
		/// whose style is not None, using the cluster that contains the print.
		/// </summary>
		private void CheckNotifications(ExecutionEventArgs e)
		{
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_TRADES].Check((double)TradesNumber);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_VOLUME].Check((double)Volume);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_BUYVOLUME].Check((double)BuyVolume);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_SELLVOLUME].Check((double)SellVolume);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_DELTA].Check((double)Delta);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_DELTAPERCENT].Check(DeltaPercentage);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_ABSOLUTEDELTAAVERAGE].Check((double)AbsoluteDeltaAverage);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_DELTACUMULATIVE].Check((double)DeltaCumulative);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_DELTACHANGE].Check((double)DeltaChange);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_COTHIGH].Check((double)COTHigh);
			((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.STATGRID_COTLOW].Check((double)COTLow);
			Notification notification = ((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.LEFTCLUSTER_NOTIFICATION];
			if(notification.IsActive && (((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.LEFT_FOOTPRINT].FootprintStyle != FootprintStyle.None))
			{
				CheckClusterNotification(FootprintBaseMVC.LEFT_FOOTPRINT, notification, this.GetClusterLow(e.Price));
			}
			notification = ((IFootprintIndicator)Indicator).Notifications[FootprintBaseMVC.RIGHTCLUSTER_NOTIFICATION];
			if(notification.IsActive && (((IFootprintIndicator)Indicator).FootprintPresentation[FootprintBaseMVC.RIGHT_FOOTPRINT].FootprintStyle != FootprintStyle.None))
			{
				CheckClusterNotification(FootprintBaseMVC.RIGHT_FOOTPRINT, notification, this.GetClusterLow(e.Price));
			}
		}
		
		/// <summary>
		/// A price alerts at most once per footprint side. It is recorded only when Check reports a
		/// hit, so a price still below the threshold is checked again on later prints.
		/// </summary>
		private void CheckClusterNotification(int footprint, Notification notification, double price)
		{
			if(!cluster_notifications[footprint].ContainsKey(price))
			{
				long value = GetClusterValue(price, footprint);
				if(notification.Check(value, price))
				{
					cluster_notifications[footprint][price] = value;
				}
			}
		}
		
		/// <summary>
		/// Picks the value the footprint side displays: total volume for Volume and BidAsk, one
		/// side for Bid or Ask, ask minus bid for Delta, or the trade count. TryGetValue leaves 0
		/// for an untraded price, and any other style returns 0.
		/// </summary>
		private long GetClusterValue(double price, int footprint)
		{
			if((((IFootprintIndicator)Indicator).FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Volume) || (((IFootprintIndicator)Indicator).FootprintPresentation[footprint].FootprintStyle == FootprintStyle.BidAsk))
			{
				long volume;
				__getRowsBidAsk().TryGetValue(price, out volume);
				return volume;
			}
			if(((IFootprintIndicator)Indicator).FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Bid)
			{
				long bidVolume;
				__getRows()[1].TryGetValue(price, out bidVolume);
				return bidVolume;
			}
			if(((IFootprintIndicator)Indicator).FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Ask)
			{
				long askVolume;
				__getRows()[0].TryGetValue(price, out askVolume);
				return askVolume;
			}
			if(((IFootprintIndicator)Indicator).FootprintPresentation[footprint].FootprintStyle == FootprintStyle.Delta)
			{
				long askVolume;
				__getRows()[0].TryGetValue(price, out askVolume);
				long bidVolume;
				__getRows()[1].TryGetValue(price, out bidVolume);
				return askVolume - bidVolume;
			}
			if(((IFootprintIndicator)Indicator).FootprintPresentation[footprint].FootprintStyle == FootprintStyle.TradesNumber)
			{
				int trades;
				__getTradesNumbers().TryGetValue(price, out trades);
				return trades;
			}
			return 0;
		}
		
		/// <summary>
		/// Volume is cast to int before it is added. The total row equals both sides plus unsided
		/// prints at each price. When the side row already has the price, the total row has it too,
		/// because both were first written together.
		/// </summary>
		protected virtual void AddVolumeToRows(ExecutionEventArgs e)
		{
			if (e.Side == TradeSide.NA) {
				if (RowsBidAsk.ContainsKey(e.Price))
					RowsBidAsk[e.Price] += (int)e.TickVolume;
				else
					RowsBidAsk[e.Price] = (int)e.TickVolume;
			} else {
				if (Rows[(int)e.Side].ContainsKey(e.Price)) {
					Rows[(int)e.Side][e.Price] += (int)e.TickVolume;
					RowsBidAsk[e.Price] += (int)e.TickVolume;
				} else {
					Rows[(int)e.Side][e.Price] = (int)e.TickVolume;
					if (RowsBidAsk.ContainsKey(e.Price))
						RowsBidAsk[e.Price] += (int)e.TickVolume;
					else
						RowsBidAsk[e.Price] = (int)e.TickVolume;
				}
			}
		}
		#endregion

		/// <summary>
		/// Marks an extreme as an unfinished auction when both bid and ask traded there. The high
		/// is checked at the cluster containing Hi, the low at Lo itself, and either value is 0
		/// otherwise.
		/// </summary>
		protected void CalcUnfinishedAuction()
		{
			SortedDictionary<double, long>[] rows = __getRows();
			double clusterLow = GetClusterLow(Hi);
			UnfinishedAuctionHigh = rows[1].ContainsKey(clusterLow) && rows[0].ContainsKey(clusterLow) ? Hi : 0;
			UnfinishedAuctionLow = rows[1].ContainsKey(Lo) && rows[0].ContainsKey(Lo) ? Lo : 0;
		}
		
		protected virtual int GetTradesNumber(double price)
		{
			return TradesNumbers[price];
		}
		
		/// <summary>
		/// Walks every traded price and keeps the largest |ask − bid|. TryGetValue sets its out
		/// value to 0 for a missing side, so a price with only 12 asks gives 12, and bid 5 against
		/// ask 12 gives 7.
		/// </summary>
		protected void CalcMaxAbsDelta()
		{
			long sellVolume = 0;
			long buyVolume = 0;
			MaxAbsDelta = 0;
			SortedDictionary<double, long> sellRows = this.__getRows()[1];
			SortedDictionary<double, long> buyRows = this.__getRows()[0];
			using (IEnumerator<KeyValuePair<double, long>> enumerator = this.__getRowsBidAsk().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<double, long> current = enumerator.Current;
					sellRows.TryGetValue(current.Key, out sellVolume);
					buyRows.TryGetValue(current.Key, out buyVolume);
					MaxAbsDelta = Math.Max(Math.Abs(buyVolume - sellVolume), MaxAbsDelta);
				}
			}
		}

		/// <summary>
		/// Sums |bid − ask| over all traded prices. AbsoluteDeltaAverage divides this total by the
		/// level count.
		/// </summary>
		protected void CalcAbsoluteDeltaTotal()
		{
			AbsoluteDeltaTotal = 0;
			foreach(KeyValuePair<double, long> kv in __getRowsBidAsk())
			{
				long bidVolume = 0;
				long askVolume = 0;
				__getRows()[(int)TradeSide.Bid].TryGetValue(kv.Key, out bidVolume);
				__getRows()[(int)TradeSide.Ask].TryGetValue(kv.Key, out askVolume);
				AbsoluteDeltaTotal += Math.Abs(bidVolume - askVolume);
			}
		}

		/// <summary>
		/// In this class a cluster is one tick high. The depth arithmetic in
		/// CalcImbalanceAbsorption counts in these units.
		/// </summary>
		public virtual double GetClusterRange()
		{
			return Indicator.__TickSize;
		}
		#region Imbalance & Absorption
		/// <summary>
		/// Clearing first means the maps reflect only the current rows, with no entries left from
		/// earlier refreshes.
		/// </summary>
		protected void CalcImbalanceAbsorption(RefreshModelArgs args)
		{
			imbalance[(int)TradeSide.Bid].Clear();
			imbalance[(int)TradeSide.Ask].Clear();
			absorption[(int)TradeSide.Bid].Clear();
			absorption[(int)TradeSide.Ask].Clear();
			// Each level L is compared diagonally with the next cluster up, capped at Hi: the bid
			// at L against the ask one cluster higher. At the top level the capped cluster equals
			// L, so the imbalance block is skipped there.
			foreach(KeyValuePair<double, long> kv in __getRowsBidAsk())
			{
				double clusterLow1 = GetClusterLow(Math.Min(Hi, Indicator.RoundToTickSize(kv.Key + GetClusterRange())));
				long askVolume = 0;
				long bidVolume = 0;
				if(Indicator.Compare(clusterLow1, kv.Key) > 0)
				{
					__getRows()[1].TryGetValue(kv.Key, out bidVolume);
					__getRows()[0].TryGetValue(clusterLow1, out askVolume);
					
					// A bid imbalance needs bid volume against no ask, or a bid/ask ratio of at
					// least 1 + ImbalancePercentage/100, and bid volume of at least
					// ImbalanceFilter. Example: at 300 percent the ratio must reach 4, so bid 40
					// over ask 10 qualifies.
					if((askVolume == 0 && bidVolume > 0 ||
					              askVolume > 0 && ((float)bidVolume / (float)askVolume >= 1 + ((IFootprintIndicator)Indicator).ImbalancePercentage / 100f)) &&
					   			  !(bidVolume < ((IFootprintIndicator)Indicator).ImbalanceFilter))
					{
						imbalance[(int)TradeSide.Bid][kv.Key] = bidVolume;

					}
					// The notification map gets the same test whether it is true or false. A level
					// that stops qualifying is removed and can alert again later.
					if(args.Action.HasFlag(RefreshModelAction.Notify) && Indicator.IsRealtime)
					{
						UpdateImbalanceNotification(
							(
							(askVolume == 0 && bidVolume > 0 ||
					              askVolume > 0 && ((float)bidVolume / (float)askVolume >= 1 + ((IFootprintIndicator)Indicator).ImbalancePercentage / 100f)) &&
					   			  !(bidVolume < ((IFootprintIndicator)Indicator).ImbalanceFilter)
							), kv.Key, bidVolume, TradeSide.Bid);
					}
					// The ask imbalance is stored at the upper cluster, where the ask volume
					// printed, not at L.
					if((bidVolume == 0 && askVolume > 0 || 
					              bidVolume > 0 && ((float)askVolume / (float)bidVolume >= 1 + ((IFootprintIndicator)Indicator).ImbalancePercentage / 100f)) &&
					   			  !(askVolume < ((IFootprintIndicator)Indicator).ImbalanceFilter))
					{
						imbalance[(int)TradeSide.Ask][clusterLow1] = askVolume;
					}
					if(args.Action.HasFlag(RefreshModelAction.Notify) && Indicator.IsRealtime)
					{
						UpdateImbalanceNotification(
							(
						    (bidVolume == 0 && askVolume > 0 || 
					              bidVolume > 0 && ((float)askVolume / (float)bidVolume >= 1 + ((IFootprintIndicator)Indicator).ImbalancePercentage / 100f)) &&
					   			  !(askVolume < ((IFootprintIndicator)Indicator).ImbalanceFilter)
							), clusterLow1, askVolume, TradeSide.Ask);
					}
				}
				askVolume = 0;
				bidVolume = 0;
				// Absorption runs for every level below Hi and reuses the same diagonal pair: bid
				// at L and ask one cluster up.
				if(Indicator.Compare(kv.Key, Hi) < 0)
				{
					__getRows()[1].TryGetValue(kv.Key, out bidVolume);
					__getRows()[0].TryGetValue(clusterLow1, out askVolume);
					
					// Depth is counted in whole clusters between Close and the level: the quotient
					// is rounded to 6 places so float error (0.01 / 0.01 as 0.999...) does not drop
					// a level, then truncated. With a tick of 0.25, a level 1.0 below Close has a
					// depth of 4. A zero opposing volume gives float infinity or NaN in the
					// ratio, and NaN never passes the test.
					if((int)Math.Round(( Close - kv.Key ) / GetClusterRange(), 6) >= ( (IFootprintIndicator)Indicator ).AbsorptionDepth &&
					   (float)bidVolume / (float)askVolume >= 1 + ((IFootprintIndicator)Indicator).AbsorptionPercentage / 100f &&
					   !(bidVolume < ((IFootprintIndicator)Indicator).AbsorptionFilter))
					{
						absorption[(int)TradeSide.Bid][kv.Key] = bidVolume;
					}
					if(args.Action.HasFlag(RefreshModelAction.Notify) && Indicator.IsRealtime)
					{
						UpdateAbsorptionNotification(
							(
					    	( (int)Math.Round( ( Close - kv.Key ) / GetClusterRange(), 6 ) ) >= ( (IFootprintIndicator)Indicator ).AbsorptionDepth )
					    		&& ( (float)bidVolume / (float)askVolume >= 1 + ((IFootprintIndicator)Indicator).AbsorptionPercentage / 100f )
					    		&& !( bidVolume < ((IFootprintIndicator)Indicator).AbsorptionFilter )
						    , kv.Key, bidVolume, TradeSide.Bid);
					}
					
					// Ask absorption mirrors the bid case above Close: the upper cluster must lie
					// at least AbsorptionDepth clusters above Close. Example: with a 0.25 tick and
					// depth 2, a cluster 0.5 above Close qualifies.
					if((int)Math.Round((clusterLow1 - Close) / GetClusterRange(), 6) >= ((IFootprintIndicator)Indicator).AbsorptionDepth &&
					   (float)askVolume / (float)bidVolume >= 1 + ((IFootprintIndicator)Indicator).AbsorptionPercentage / 100f &&
					   !(askVolume < ((IFootprintIndicator)Indicator).AbsorptionFilter))
					{
						absorption[(int)TradeSide.Ask][clusterLow1] = askVolume;
					}
					if(args.Action.HasFlag(RefreshModelAction.Notify) && Indicator.IsRealtime)
					{
						UpdateAbsorptionNotification(
						    ( ( (int)Math.Round( ( clusterLow1 - Close ) / GetClusterRange(), 6 ) >= ( (IFootprintIndicator)Indicator ).AbsorptionDepth ) )
					    	    && ( (float)askVolume / (float)bidVolume >= 1 + ((IFootprintIndicator)Indicator).AbsorptionPercentage / 100f )
					      		&& !( askVolume < ((IFootprintIndicator)Indicator).AbsorptionFilter )
							, clusterLow1, askVolume, TradeSide.Ask);
					}
				}
			}
		}
		
		/// <summary>
		/// Alerts only on entry. NotifyImbalance runs when the price is not yet recorded, the
		/// stored volume is refreshed while the price stays in the state, and removal after a
		/// failed test re-arms the price.
		/// </summary>
		private void UpdateImbalanceNotification(bool isImbalance, double price, long volume, TradeSide side)
		{
			if(isImbalance)
			{
				if(!imbalance_notifications[(int)side].ContainsKey(price))
				{
					((IFootprintIndicator)Indicator).NotifyImbalance(price, volume, side);
				}
				imbalance_notifications[(int)side][price] = volume;
				return;
			}
			imbalance_notifications[(int)side].Remove(price);
		}
		
		/// <summary>
		/// Follows the same entry-only rule as UpdateImbalanceNotification, using the absorption
		/// map and NotifyAbsorption.
		/// </summary>
		private void UpdateAbsorptionNotification(bool isAbsorption, double price, long volume, TradeSide side)
		{
			if(isAbsorption)
			{
				if(!absorption_notifications[(int)side].ContainsKey(price))
				{
					((IFootprintIndicator)Indicator).NotifyAbsorption(price, volume, side);
				}
				absorption_notifications[(int)side][price] = volume;
				return;
			}
			absorption_notifications[(int)side].Remove(price);
		}
		#endregion
		
		/// <summary>
		/// va is a percentage of bar volume. The POC is the first entry after sorting by volume
		/// descending. That sort is stable over ascending prices, so on equal volumes the lowest
		/// price wins. The area then grows outward from the POC one level at a time, toward the
		/// side with more volume.
		/// </summary>
		protected virtual void CalcVA(float va)
		{
			SortedDictionary<double, long> volumes = this.__getRowsBidAsk();
			if (volumes.Count > 0)
			{
				// Example: volumes 10, 30, 20 and 5 at prices 100 to 103 total 65. With va 70 the
				// target is 45.5, which rounds to 46.
				long targetVolume = (long)Math.Round((double)volumes.Sum((KeyValuePair<double, long> kv) => { return kv.Value; } ) / 100.0 * va);
				POCLevels = volumes.OrderByDescending((KeyValuePair<double, long> x) => { return x.Value; } ).ToList<KeyValuePair<double, long>>();
				POC = POCLevels[0].Key;
				VAH = POCLevels[0].Key;
				VAL = POCLevels[0].Key;
				POCVolume = POCLevels[0].Value;
				List<double> prices = volumes.Keys.ToList<double>();
				long accumulatedVolume = POCVolume;
				prices.Sort();
				int upperIndex = prices.IndexOf(POC);
				int lowerIndex = upperIndex;
				// The loop ends when the target is reached or no level is left on either side.
				// Levels without volume are stepped over.
				while (accumulatedVolume < targetVolume)
				{
					long upperVolume = 0;
					long lowerVolume = 0;
					if (upperIndex < prices.Count - 1)
					{
						upperVolume = volumes[prices[upperIndex + 1]];
					}
					else
					{
						upperVolume = 0;
					}
					if (lowerIndex > 0)
					{
						lowerVolume = volumes[prices[lowerIndex - 1]];
					}
					else
					{
						lowerVolume = 0;
					}
					// Ties go down while a lower level remains, and once the bottom is reached the
					// area grows upward. In the example, from POC 101 (30) the upper 20 beats the
					// lower 10, so VAH becomes 102 and the accumulated 50 reaches 46, giving an
					// area of 101 to 102.
					if (upperVolume > lowerVolume || (lowerIndex == 0 && upperIndex < prices.Count - 1))
					{
						upperIndex++;
						VAH = prices[upperIndex];
						accumulatedVolume = accumulatedVolume + upperVolume;
					}
					else if (lowerIndex > 0)
					{
						lowerIndex--;
						VAL = prices[lowerIndex];
						accumulatedVolume = accumulatedVolume + lowerVolume;
					}
					else
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Calculations read rows through these overridable accessors, while AddVolume writes to
		/// the properties directly. An override therefore changes what the statistics are computed
		/// from without changing what is recorded.
		/// </summary>
		protected virtual SortedDictionary<double, long>[] __getRows() { return Rows; }
		protected virtual SortedDictionary<double, long> __getRowsBidAsk() { return RowsBidAsk; }
		protected virtual SortedDictionary<double, int> __getTradesNumbers() { return TradesNumbers; }
		
		/// <summary>
		/// With Chart or All scaling the maximum is shared across bars through Owner. With Bar
		/// scaling it is this bar's own value.
		/// </summary>
		protected long __getMaxPOCVolume(int footprint)
		{
			if((((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterScale != ClusterScale.Bar))
			{
				return ((FootprintBarsBase)Owner).MaxPOCVolume[footprint];
			}
			return POCVolume;
		}
		/// <summary>
		/// Per-side version: the shared maximum from the owner unless the scale is Bar, in which
		/// case this bar's largest single-side level from GetPOCVolume.
		/// </summary>
		protected long __getMaxPOCVolume(int footprint, TradeSide side)
		{
			
            if ((((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterScale != ClusterScale.Bar))
			{
				return ((FootprintBarsBase)Owner).MaxSideVolume[footprint][(int)side];
			}
			return GetPOCVolume(side);
		}

		/// <summary>
		/// Same scale rule as __getMaxPOCVolume, for the largest per-level absolute delta. The
		/// per-bar MaxAbsDelta is only as current as the last RefreshModel.
		/// </summary>
		protected long __getMaxAbsDelta(int footprint)
		{
			if((((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterScale != ClusterScale.Bar))
			{
				return ((FootprintBarsBase)Owner).MaxAbsDelta[footprint];
			}
			return MaxAbsDelta;
		}
		
		/// <summary>
		/// Same scale rule for trade counts. The per-bar value grows as prints arrive, without
		/// waiting for a refresh.
		/// </summary>
		protected long __getMaxTradesNumber(int footprint)
		{
			if((((IFootprintIndicator)Indicator).FootprintPresentation[footprint].ClusterScale != ClusterScale.Bar))
			{
				return ((FootprintBarsBase)Owner).MaxTradesNumber[footprint];
			}
			return MaxTradesNumber;
		}
		
		/// <summary>
		/// In this class a cluster is a single price, so both bounds equal the price passed in.
		/// </summary>
		public virtual double GetClusterLow(double price) { return price; }
		public virtual double GetClusterHigh(double price) { return price; }

		/// <summary>
		/// Formats the owner's autoscaled maximum for the footprint side's style. BidAsk joins the
		/// bid (index 1) and ask (index 0) maxima around DELIMITER, as in "120 x 95". Any other
		/// style gives an empty string.
		/// </summary>
		protected string __getMaximalVisibleString(int footprint)
		{
			FootprintPresentation presentation = ((IFootprintIndicator)Indicator).FootprintPresentation[footprint];
			if (presentation.FootprintStyle == FootprintStyle.BidAsk)
			{
				return string.Format("{0} {1} {2}", __rowValueToString(presentation, ((FootprintBarsBase)Owner).AutoscaledMaxSideVolume[footprint][1]), DELIMITER, __rowValueToString(presentation, ((FootprintBarsBase)Owner).AutoscaledMaxSideVolume[footprint][0]));
			}
			if (presentation.FootprintStyle == FootprintStyle.Bid)
			{
				return __rowValueToString(presentation, ((FootprintBarsBase)Owner).AutoscaledMaxSideVolume[footprint][1]);
			}
			if (presentation.FootprintStyle == FootprintStyle.Ask)
			{
				return __rowValueToString(presentation, ((FootprintBarsBase)Owner).AutoscaledMaxSideVolume[footprint][0]);
			}
			if (presentation.FootprintStyle == FootprintStyle.Volume)
			{
				return __rowValueToString(presentation, ((FootprintBarsBase)Owner).AutoscaledMaxPOCVolume[footprint]);
			}
			if (presentation.FootprintStyle == FootprintStyle.Delta)
			{
				return __rowValueToString(presentation, ((FootprintBarsBase)Owner).AutoscaledMaxAbsDelta[footprint]);
			}
			if (presentation.FootprintStyle == FootprintStyle.TradesNumber)
			{
				return __rowValueToString(presentation, ((FootprintBarsBase)Owner).AutoscaledMaxTradesNumber[footprint]);
			}
			return "";
		}

		/// <summary>
		/// Delta shown with Solid or Saturation coloring taken from delta drops its sign. A divider
		/// above 1 scales the value and rounds away from zero: 1250 with divider 1000 and one
		/// decimal place gives 1.3.
		/// </summary>
		protected string __rowValueToString(FootprintPresentation presentation, long value)
		{
			if ((presentation.FootprintStyle == FootprintStyle.Delta) && ((presentation.ColorMode == ColorMode.Solid) || (presentation.ColorMode == ColorMode.Saturation)) && (presentation.ClusterColorSource == ClusterDataSource.Delta))
			{
				value = Math.Abs(value);
			}
			if (presentation.ValuesDivider > 1f)
			{
				return decimal.Round((decimal)value / (decimal)presentation.ValuesDivider, presentation.ValuesDecimalPlaces, MidpointRounding.AwayFromZero).ToString();
			}
			return value.ToString();
		}

		/// <summary>
		/// Any divider other than 1, including one below 1, scales the value and rounds to a whole
		/// number away from zero. For example, 1500 with divider 1000 gives 2.
		/// </summary>
		protected string __barStatisticValueToString(long value)
		{
			if (((IFootprintIndicator)Indicator).BarStatisticValuesDivider != 1f)
			{
				return decimal.Round((decimal)value / (decimal)((IFootprintIndicator)Indicator).BarStatisticValuesDivider, 0, MidpointRounding.AwayFromZero).ToString();
			}
			return value.ToString();
		}
		
		/// <summary>
		/// The bar reports a tail when either shown SR zone model has zones, and one of them is
		/// enough.
		/// </summary>
		public override bool HasTail()
		{
			if(((IFootprintIndicator)Indicator).ShowImbalanceSRZones)
			{
				if(ImbalanceSRZones.HasZones())
				{
					return true;
				}
			}
			if(((IFootprintIndicator)Indicator).ShowAbsorptionSRZones)
			{
				if(AbsorptionSRZones.HasZones())
				{
					return true;
				}
			}
			return false;
		}
	}
}
