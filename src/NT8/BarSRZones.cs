/*
 * Draws the support and resistance zones of footprint bars, with one list per trade side, and
 * stops each zone where it closed. CreateSRZone builds SRZone instances. RenderZones walks one
 * side's zones and narrows SRZoneMaximalEnd on the shared FootprintRenderArgs for a zone whose
 * closing bar is visible. It then calls the zone's Render and restores the wider value before
 * moving to the next zone.
 */
#region Using declarations

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.Gui.SuperDom;
using NinjaTrader.Gui.Tools;
using System.ComponentModel.DataAnnotations;
using NinjaTrader.Cbi;
using System.Timers;
using NinjaTrader.Core;
using NinjaTrader.NinjaScript.StrategyBase;
using NinjaTrader.Gui.NinjaScript;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Brush2 = System.Windows.Media.Brush;
using FontFamily2 = System.Windows.Media.FontFamily;
using FontStyle2 = System.Windows.FontStyle;
using FontWeight2 = System.Windows.FontWeight;
using SharpDX;
using System.Windows.Threading;

#endregion

namespace TelreVan.NT8
{
	public class BarSRZones : BarSRZonesBase
	{
		public BarSRZones( IFootprintIndicator indicator, FootprintBarBase bar, SRZoneType type ) : base( indicator, bar, type )
		{}

		public override SRZoneBase CreateSRZone( IIndicator indicator, FootprintBarBase bar, TradeSide side )
		{
			return new SRZone( (IFootprintIndicator) indicator, bar, side );
		}

		protected override void RenderZones( RenderArgs args, TradeSide side )
		{
			foreach ( ISRZone zone in Zones[(int)side] )
			{
				// A zone with no EndBar is still open and is always drawn; a closed zone is
				// skipped once its closing bar lies left of the first visible bar.
				if ( zone.EndBar == null || zone.EndBar.BarIdx >= args.FromIndex )
				{
					float maximalEnd = ( (FootprintRenderArgs)args).SRZoneMaximalEnd;
					float endX = maximalEnd;

					// Closed
					if ( zone.EndBar != null && zone.EndBar.BarIdx >= args.FromIndex && zone.EndBar.BarIdx <= args.ToIndex )
					{
						// The zone stops at the left edge of its closing bar's bounds, or at the
						// maximal end if that is smaller. This applies only while that bar is in
						// the visible range; otherwise the zone runs to the maximal end.
						endX = Math.Min( endX, ( (SharpDX.RectangleF)( (FootprintBarBase)zone.EndBar ).Bounds ).Left );
					}

					( (FootprintRenderArgs)args).SRZoneMaximalEnd = endX;
					( (SRZoneBase)zone ).Render( args );
					// A closed zone's end must not clip the zones after it.
					( (FootprintRenderArgs)args).SRZoneMaximalEnd = maximalEnd;
				}
			}
		}
	}

}
