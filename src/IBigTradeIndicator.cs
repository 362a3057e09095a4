/*
 * Settings contract for a big-trade order-flow indicator, grouped into filters, marker drawing,
 * colour and layout, and alerts.
 */
namespace TelreVan
{
    public interface IBigTradeIndicator : IOrderFlowIndicator
    {
        /// <summary>
        /// Filters mostly come as Min/Max pairs, and FilterLogic holds their TradeFilterLogic
        /// setting.
        /// </summary>
        long TradeFilterMin { get; set; }
        long TradeFilterMax { get; set; }
        long IcebergFilterMin { get; set; }
        /// <summary>
        /// The DOM pressure and market-limit bounds have only getters here, so implementers decide
        /// their values.
        /// </summary>
        long DomPressureFilterMin { get; }
        long DomPressureFilterMax { get; }
        long MarketLimitFilterMin { get; }
        long MarketLimitFilterMax { get; }
        TradeFilterLogic FilterLogic { get; set; }
        int AggressionFilterMin { get; set; }
        int AggressionFilterMax { get; set; }
        bool Smart { get; set; }
        int ShowLastNTrades { get; set; }

        /// <summary>
        /// Marker shape, position and size limits.
        /// </summary>
        TradeMarkerType MarkerType { get; set; }
        TradeMarkerPosition MarkerPosition { get; set; }
        int MinLineLength { get; set; }
        int MaxLineLength { get; set; }
        bool ScaleLineThickness { get; set; }
        double MinShapeExtent { get; set; }
        double MaxShapeExtent { get; set; }

        ColorMode ColorMode { get; set; }
        bool DrawOnRightMargin { get; set; }
        VolumesPosition VolumesPosition { get; }
        bool ShowDOMVolumeMarketLimit { get; }
        bool ShowTradePOC { get; }
        bool OrderTicks { get; set; }

        /// <summary>
        /// The alert text and email settings sit next to their Use flags.
        /// </summary>
        bool UseBigTradeAlert { get; set; }
        string BuyBigTradeAlert { get; set; }
        string SellBigTradeAlert { get; set; }
        bool UseBigTradeEmail { get; set; }
        string BigTradeEmail { get; set; }
    }
}
