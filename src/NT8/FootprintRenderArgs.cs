/*
 * Carries per-render text formats and zone brushes for footprint drawing, and draws and alerts
 * single support and resistance zones. FootprintRenderArgs holds the formats, two-slot bid and ask
 * zone brush arrays chosen by ZoneBrushIdx, and the SRZoneMaximalEnd that SRZone.Render reads as
 * its right edge. FootprintTextFormats builds six formats from the indicator's fonts only when
 * value autoscaling is off. SRZone.Render fills the price span of the zone, and Alert raises a
 * high-priority alert with a sound chosen by zone type and side.
 */
#region Using declarations

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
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
using NinjaTrader.Code;
using System.Windows.Media;
using DXTextAlignment = SharpDX.DirectWrite.TextAlignment;
using SharpDX.DirectWrite;
using SharpDX.Direct2D1;
using SharpDX;
using System.Windows.Threading;
using Brush = SharpDX.Direct2D1.Brush;
using Brush2 = System.Windows.Media.Brush;
using FontFamily2 = System.Windows.Media.FontFamily;
using FontStyle2 = System.Windows.FontStyle;
using FontWeight2 = System.Windows.FontWeight;

#endregion

namespace TelreVan.NT8
{
	public class FootprintRenderArgs : BaseFootprintRenderArgs, IDisposable
	{
		// Render
		public FootprintTextFormats[] FootprintTextFormats;
		public TextFormat[] BarStatisticsTextFormat;
		public TextFormat GridStatisticTextFormat, GridStatisticLegengTextFormat;

		/// <summary>
		/// This picks which of the two brushes in BidZoneBrushDx and AskZoneBrushDx SRZone.Render
		/// fills with, so it must be 0 or 1.
		/// </summary>
		public int ZoneBrushIdx;

		public Brush[] BidZoneBrushDx, AskZoneBrushDx;


		public FootprintRenderArgs( IFootprintIndicator Indicator ) : base( Indicator )
		{
			BidZoneBrushDx = new Brush[2];
			AskZoneBrushDx = new Brush[2];
            
            ColorRender = new ColorRenderArgs[ 2 ];
		}

		public void Dispose()
		{
			// The footprint and bar-statistics formats are released only when AutoscaleValues is
			// on, and the grid statistic format only with StatisticGridAutoscaleValues. The legend
			// format is always released, and null-conditional calls let empty slots pass.
			if ( Indicator.AutoscaleValues )
			{
				FootprintTextFormats[FootprintBaseMVC.LEFT_FOOTPRINT]?.Dispose();
				FootprintTextFormats[FootprintBaseMVC.RIGHT_FOOTPRINT]?.Dispose();
				BarStatisticsTextFormat[BaseFootprintRenderArgs.ONE_COLUMN_STATISTICS]?.Dispose();
				BarStatisticsTextFormat[BaseFootprintRenderArgs.TWO_COLUMNS_STATISTICS]?.Dispose();
			}
			if ( Indicator.StatisticGridAutoscaleValues )
			{
				GridStatisticTextFormat?.Dispose();
			}
			GridStatisticLegengTextFormat?.Dispose();
		}
	}


	public class FootprintTextFormats : IDisposable
	{
		public TextFormat tfBid, tfAsk, tfX, tfVolumeDelta, tfImbalanceBid, tfImbalanceAsk;

		public FootprintTextFormats( mzFootprint Indicator, int footprint )
		{
			// With AutoscaleValues on, all six fields stay null, and Dispose's null-conditional
			// calls then do nothing.
			if ( !Indicator.AutoscaleValues )
			{
				// Bid formats align trailing and ask formats leading, so bid text hugs the right
				// of its box and ask text the left. The X format is centered, and all six formats
				// are centered vertically.
				tfBid = ( Indicator.FootprintPresentation[footprint].ValuesFont as SimpleFont ).ToDirectWriteTextFormat();
				tfBid.TextAlignment = DXTextAlignment.Trailing;
				tfBid.ParagraphAlignment = ParagraphAlignment.Center;
				tfAsk = ( Indicator.FootprintPresentation[footprint].ValuesFont as SimpleFont ).ToDirectWriteTextFormat();
				tfAsk.TextAlignment = DXTextAlignment.Leading;
				tfAsk.ParagraphAlignment = ParagraphAlignment.Center;
				tfX = ( Indicator.FootprintPresentation[footprint].ValuesFont as SimpleFont ).ToDirectWriteTextFormat();
				tfX.TextAlignment = DXTextAlignment.Center;
				tfX.ParagraphAlignment = ParagraphAlignment.Center;
				tfVolumeDelta = ( Indicator.FootprintPresentation[footprint].ValuesFont as SimpleFont ).ToDirectWriteTextFormat();
				tfVolumeDelta.TextAlignment = DXTextAlignment.Leading;
				tfVolumeDelta.ParagraphAlignment = ParagraphAlignment.Center;
				tfImbalanceBid = Indicator.ImbalanceSimpleFont.ToDirectWriteTextFormat();
				tfImbalanceBid.TextAlignment = DXTextAlignment.Trailing;
				tfImbalanceBid.ParagraphAlignment = ParagraphAlignment.Center;
				tfImbalanceAsk = Indicator.ImbalanceSimpleFont.ToDirectWriteTextFormat();
				tfImbalanceAsk.TextAlignment = DXTextAlignment.Leading;
				tfImbalanceAsk.ParagraphAlignment = ParagraphAlignment.Center;
			}
		}

		public void Dispose()
		{
			tfBid?.Dispose();
			tfAsk?.Dispose();
			tfX?.Dispose();
			tfVolumeDelta?.Dispose();
			tfImbalanceBid?.Dispose();
			tfImbalanceAsk?.Dispose();
		}
	}


	public class SRZone : SRZoneBase
	{
		public SRZone( IFootprintIndicator Indicator, FootprintBarBase bar, TradeSide side ) : base( Indicator, bar, side )
		{}

		public override void Render( RenderArgs args )
		{
			// The zone starts just right of the bar body: the bar's x plus half a bar width and the
			// inner margin.
			float x = Indicator.GetXByBarIdx(bar.BarIdx) + args.BarWidth / 2f + FootprintBarsBase.INNER_MARGIN;

			// The right edge comes from SRZoneMaximalEnd, which BarSRZones narrows to the closing
			// bar for closed zones.
			float targetX = ( (FootprintRenderArgs)args).SRZoneMaximalEnd;

			float width = targetX - x;
			// A zone that would start at or past its end draws nothing.
			if ( width <= 0 )
				return;

			float top, bottom, loTop;
			// The top is taken around Hi and the bottom around Lo; the second call overwrites
			// bottom, so the rectangle spans from Hi's top to Lo's bottom.
			Indicator.GetYsAroundPrice( Hi, out top, out bottom );
			Indicator.GetYsAroundPrice( Lo, out loTop, out bottom );

			SharpDX.RectangleF rect = new SharpDX.RectangleF( x, top, ( (FootprintRenderArgs)args ).SRZoneMaximalEnd - x, bottom - top );
			SharpDX.RectangleF panelRect = Helper.FromSystemDrawingRetcangleF( args.ChartPanelBounds );
			// The zone is filled only when it meets the chart panel, with the side's brush at
			// ZoneBrushIdx.
			if ( rect.Intersects( panelRect ) )
				args.Presentation.RenderTarget.FillRectangle( rect, ( ( Side == TradeSide.Ask ) ? ( (FootprintRenderArgs)args ).AskZoneBrushDx[( (FootprintRenderArgs)args ).ZoneBrushIdx] : ( (FootprintRenderArgs)args ).BidZoneBrushDx[( (FootprintRenderArgs)args ).ZoneBrushIdx] ) );
		}

		public override void Alert( SRZoneType type )
		{
			string typeStr = "";
			string sound = "";

			// AskIsResistance uses the absorption sounds, with ask zones as resistance and bid
			// zones as support. AskIsSupport uses the imbalance sounds with those roles swapped.
			// Any other type leaves the label and sound empty.
			if ( type == SRZoneType.AskIsResistance )
			{
				if ( Side == TradeSide.Ask )
				{
					typeStr = "Resistance";
					sound = ((mzFootprint)Indicator).AbsoprtionResistanceZoneSound;
				}
				else
				{
					typeStr = "Support";
					sound = ((mzFootprint)Indicator).AbsoprtionSupportZoneSound;
				}
			}
			else if ( type == SRZoneType.AskIsSupport )
			{
				if ( Side == TradeSide.Ask )
				{
					typeStr = "Support";
					sound = ((mzFootprint)Indicator).ImbalanceSupportZoneSound;
				}
				else
				{
					typeStr = "Resistance";
					sound = ((mzFootprint)Indicator).ImbalanceResistanceZoneSound;
				}
			}

			((mzFootprint)Indicator).__Alert(((mzFootprint)Indicator).__Name + " " + DateTime.Now.Ticks, NinjaTrader.NinjaScript.Priority.High, typeStr + " Zone: @" + Lo + "-" + Hi + " " + Volume + "-Lot", NinjaTrader.Core.Globals.InstallDir + @"\sounds\" + sound, 0, null, null);
		}
	}
}
