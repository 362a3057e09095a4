using System;
using System.Collections.Generic;
using SharpDX;

namespace TelreVan.NT8
{
    /// <summary>
    /// Construction of a footprint bar and the typed access the render part uses: the footprint
    /// indicator's settings, the owning bar collection, and short names for the base class's
    /// row and scale helpers.
    /// </summary>
    public partial class FootprintBar
    {
        public FootprintBar(IFootprintIndicator Indicator, IVisual Owner, int barIdx, ISession session)
            : base(Indicator, Owner, barIdx, session, Indicator.__IsFirstBarOfSession)
        {
            Bounds = new RectangleF();
            // The marker tracks the bar's OHLC from every trade; the zone sets read the imbalance
            // and absorption maps on each refresh.
            BarMarker = new BarMarker(Indicator, this);
            ImbalanceSRZones = new BarSRZones(Indicator, this, SRZoneType.AskIsSupport);
            AbsorptionSRZones = new BarSRZones(Indicator, this, SRZoneType.AskIsResistance);
        }

        private new mzFootprint Indicator { get { return (mzFootprint)base.Indicator; } }

        private new FootprintBars Owner { get { return (FootprintBars)base.Owner; } }

        private SortedDictionary<double, long>[] getRows() { return __getRows(); }

        private SortedDictionary<double, long> getRowsBidAsk() { return __getRowsBidAsk(); }

        private SortedDictionary<double, int> getTradesNumbers() { return __getTradesNumbers(); }

        private long getMaxPOCVolume(int footprint) { return __getMaxPOCVolume(footprint); }

        private long getMaxPOCVolume(int footprint, TradeSide side) { return __getMaxPOCVolume(footprint, side); }

        private long getMaxAbsDelta(int footprint) { return __getMaxAbsDelta(footprint); }

        private long getMaxTradesNumber(int footprint) { return __getMaxTradesNumber(footprint); }

        private string rowValueToString(FootprintPresentation presentation, long value) { return __rowValueToString(presentation, value); }

        private string barStatisticValueToString(long value) { return __barStatisticValueToString(value); }
    }
}
