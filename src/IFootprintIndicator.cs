/*
 * Settings and callbacks for a tick-based footprint indicator, plus the SRZoneEnding choices that
 * its imbalance and absorption zone settings use.
 */
using System.ComponentModel;

namespace TelreVan
{
    public interface IFootprintIndicator : ITickIndicator
    {
        /// <summary>
        /// The FootprintPresentation, ShowOnlyImbalance, StatisticGridShowArr and Notifications
        /// members have only getters in this contract.
        /// </summary>
        FootprintPresentation[] FootprintPresentation { get; }
        FootprintStyle LeftFootprintStyle { get; set; }
        FootprintStyle RightFootprintStyle { get; set; }
        bool ShowBarMarker { get; set; }
        int TicksPerLevel { get; set; }
        int TradeVolumeFilter { get; set; }
        int DisplayValueFilter { get; set; }

        /// <summary>
        /// Bar and session POC/VA display, with the value-area percentages as floats.
        /// </summary>
        bool ShowBarPOC { get; set; }
        int ShowBarPOCCount { get; set; }
        bool ShowBarVA { get; set; }
        float BarVAPercentage { get; set; }
        bool ShowSessionPOC { get; set; }
        bool ShowSessionVA { get; set; }
        float SessionVAPercentage { get; set; }
        float BarStatisticValuesDivider { get; set; }
        float StatisticGridValuesDivider { get; set; }

        /// <summary>
        /// Imbalance settings, including support/resistance zones built from consecutive levels and
        /// a volume filter.
        /// </summary>
        bool ShowImbalance { get; set; }
        bool ShowOnlyImbalance { get; }
        int ImbalancePercentage { get; set; }
        int ImbalanceFilter { get; set; }
        FootprintImbalanceMarker ImbalanceMarker { get; set; }
        bool ImbalanceHighlightValues { get; set; }
        bool ShowImbalanceSRZones { get; set; }
        int ImbalanceSRZonesConsecutiveLevels { get; set; }
        long ImbalanceSRZonesVolumeFilter { get; set; }
        SRZoneEnding ImbalanceSRZoneEnding { get; set; }
        bool ImbalanceSRZonesBreakOnSession { get; set; }
        bool ImbalanceSRZoneAlert { get; set; }
        bool ShowUnfinishedAuction { get; set; }

        /// <summary>
        /// Absorption settings, laid out in parallel with the imbalance group.
        /// </summary>
        bool ShowAbsorption { get; set; }
        bool ShowOnlyAbsorption { get; set; }
        int AbsorptionPercentage { get; set; }
        int AbsorptionDepth { get; set; }
        int AbsorptionFilter { get; set; }
        bool ShowAbsorptionSRZones { get; set; }
        int AbsorptionSRZonesConsecutiveLevels { get; set; }
        long AbsorptionSRZonesVolumeFilter { get; set; }
        SRZoneEnding AbsoprtionSRZoneEnding { get; set; }
        bool AbsorptionSRZonesBreakOnSession { get; set; }
        bool AbsorptionSRZoneAlert { get; set; }

        SessionDailyProfileMode SessionDailyProfileMode { get; set; }

        bool StatisticGridShow { get; set; }
        bool[] StatisticGridShowArr { get; }
        CellScale StatisticGridCellScale { get; set; }
        bool AutoscaleValues { get; set; }
        bool StatisticGridAutoscaleValues { get; set; }

        int OuterMargin { get; set; }

        /// <summary>
        /// Alert and email options, and NotifyImbalance and NotifyAbsorption report a price, a
        /// volume and a side.
        /// </summary>
        Notification[] Notifications { get; }
        bool LeftClusterAlert { get; set; }
        string LeftClusterAlertSound { get; set; }
        bool RightClusterAlert { get; set; }
        string RightClusterAlertSound { get; set; }
        bool UseImbalanceAlert { get; set; }
        string ImbalanceAlert { get; set; }
        bool UseAbsorptionAlert { get; set; }
        string AbsorptionAlert { get; set; }
        bool UseNotificationEmail { get; set; }
        string NotificationEmail { get; set; }

        void NotifyImbalance(double price, long volume, TradeSide side);
        void NotifyAbsorption(double price, long volume, TradeSide side);

        /// <summary>
        /// Takes the ExecutionEventArgs for a new bar.
        /// </summary>
        void OnNewBar(ExecutionEventArgs e);
    }

    /// <summary>
    /// Each member carries a System.ComponentModel Description string that can be shown in place of
    /// the member name.
    /// </summary>
    public enum SRZoneEnding
    {
        [Description("By Bar High-Low")]
        ByBarHighLow,

        [Description("By Bar Close")]
        ByBarClose,

        [Description("By Bar POC")]
        ByBarPOC
    }
}
