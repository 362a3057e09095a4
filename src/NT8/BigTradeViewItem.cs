/*
 * Renders one big trade on the chart: a bubble or box marker, an optional triangle for DOM
 * pressure or market/limit volume, volume and iceberg labels, and an optional POC line. DrawShape
 * is the entry point. It fills ShapeBounds with a brush from ColorRender[0] and picks an iceberg
 * or side border. It then adds the triangle, labels the shape through DrawVolumeForShape, and
 * finally calls DrawLine when the trade POC is shown. DrawLine sizes its line by Volume relative
 * to Owner.MaxVolume. Brushes returned by ColorFunctionDx are disposed here only when the color
 * mode is not Solid.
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
using NinjaTrader.Code;
using SharpDX.DirectWrite;
using SharpDX.Direct2D1;
using DXTextAlignment = SharpDX.DirectWrite.TextAlignment;
using Brush = SharpDX.Direct2D1.Brush;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Brush2 = System.Windows.Media.Brush;
using FontFamily2 = System.Windows.Media.FontFamily;
using FontStyle2 = System.Windows.FontStyle;
using FontWeight2 = System.Windows.FontWeight;
using SharpDX;
using System.Windows.Threading;
using System.Windows.Controls;

#endregion

namespace TelreVan.NT8
{
	public class BigTradeViewItem : BigTradeViewItemBase
	{
		/// <summary>
		/// This is the fraction of the shape a label may fill. Inside labels are drawn only if they
		/// fit within 85% of the shape's width and height, and autoscaled text targets 85% of the
		/// width.
		/// </summary>
		private static readonly float MAX_TEXT_SIZE = 0.85f;

		public BigTradeViewItem( Trade trade, BigTradesViewBase owner )
			: base( trade, owner )
		{}


		public override void DrawLine( RenderArgs args, VolumesPosition position, bool poc )
		{
			// Length is measured in bar spaces and then scaled by GetBarSpace. For example, with
			// min 1, max 5, MaxVolume 200 and Volume 100, lengthPerVolume is 0.02 and the length
			// is 1 + 2 = 3 bar spaces, or 30 px at a bar space of 10. Max(0, …) keeps the slope
			// from going negative when min exceeds max.
			float lengthPerVolume = (float)Math.Max(0, Owner.Indicator.MaxLineLength - Owner.Indicator.MinLineLength) / (float)Owner.MaxVolume;
			int lineLength = (int)( ( Owner.Indicator.MinLineLength + lengthPerVolume * Volume ) * Owner.Indicator.GetBarSpace() );

			// Clip by chart panel width
			if ( !Owner.Indicator.DrawOnRightMargin )
				lineLength = Math.Min( lineLength, Math.Max( 0, Owner.Indicator.GetChartRight() - x ) );

            NinjaTrader.Gui.Stroke stroke = ( Side == TradeSide.Ask ) ? ((mzBigTrade)Owner.Indicator).BuyLineStroke : ((mzBigTrade)Owner.Indicator).SellLineStroke;
			// With scaling on, thickness follows the volume share and never drops below 1. For
			// example, stroke width 6 and volume 100 of 200 gives 3; otherwise the stroke width is
			// used unchanged.
			float lineWidth = (Owner.Indicator.ScaleLineThickness) ? Math.Max(1, (float)Math.Round( (double)stroke.Width * Volume / Owner.MaxVolume ) ) : stroke.Width;

			// When drawing the POC, the y field is overwritten with the POC price's y, so later
			// draws reuse it; otherwise the stored y is used.
			float y = ( poc ) ? this.y = (int)Owner.Indicator.GetYByPrice( POC ) : this.y;

			// The bounds are centered vertically on y and are as tall as the rounded line width.
			LineBounds = new Rectangle(x, (int)(y - Math.Round(lineWidth / 2.0f)), lineLength, (int)Math.Round(lineWidth));

			// Inflate adds 4 - h on both top and bottom, so thin lines get taller bounds: height 1
			// becomes 7 and height 3 becomes 5.
			if ( LineBounds.Height < 4 )
				LineBounds = Rectangle.Inflate( LineBounds, 0, 4 - LineBounds.Height );

			// Nothing is drawn, not even labels, when the line lies outside the render bounds.
			if ( !args.Bounds.IntersectsWith( LineBounds ) )
				return;

			RenderTarget rt = args.Presentation.RenderTarget;
			Brush brush = ( args.ColorRender[0].ColorFunctionDx( args, 0, Side, Volume ) );
			if ( brush != null )
			{
				rt.DrawLine( new Vector2( x, y ), new Vector2( x + lineLength, y ), brush, lineWidth, stroke.StrokeStyle );
				// In Solid mode the brush from ColorFunctionDx is left undisposed here.
				if ( Owner.Indicator.ColorMode != ColorMode.Solid )
				{
					brush.Dispose();
					brush = null;
				}
			}

			// Volume text goes only beside or above the line when volumes sit outside the shape;
			// Inside leaves the line without a label.
			if ( position != VolumesPosition.OutsideLeft && position != VolumesPosition.OutsideRight )
				return;

			// A zero volume draws neither the volume label nor the iceberg label.
			if ( Volume > 0 )
			{
				using ( TextFormat tf = ((mzBigTrade)Owner.Indicator).VolumeTextSimpleFont.ToDirectWriteTextFormat() )
				{
					tf.TextAlignment = DXTextAlignment.Leading;
					tf.ParagraphAlignment = ParagraphAlignment.Near;

					// Both layouts use a 500 by 500 box, and the text's own metrics decide the
					// label bounds.
					using ( TextLayout vTextLayout = new TextLayout( NinjaTrader.Core.Globals.DirectWriteFactory, getVolumeText(), tf, 500, 500 ) )
					{

						// With OutsideLeft (or Inside) set on the indicator, the label starts one
						// bar width right of x. Otherwise it is right-aligned to the line's end,
						// but never starts left of x plus one bar width.
						float volumeX = ( Owner.Indicator.VolumesPosition == VolumesPosition.OutsideLeft || Owner.Indicator.VolumesPosition == VolumesPosition.Inside ) ? this.x + Owner.Indicator.GetBarWidth() : Math.Max( this.x + lineLength - vTextLayout.Metrics.Width, this.x + Owner.Indicator.GetBarWidth() );
						// Volume bounds
						VolumeBounds = new RectangleF( volumeX, y - lineWidth / 2.0f - vTextLayout.Metrics.Height - 6f, vTextLayout.Metrics.Width, vTextLayout.Metrics.Height );

						Brush textBrush = ( ( Side == TradeSide.Ask ) ? ((mzBigTrade)(Owner.Indicator)).BuyLineStroke.BrushDX : ((mzBigTrade)(Owner.Indicator)).SellLineStroke.BrushDX );
						rt.DrawTextLayout( new Vector2( VolumeBounds.Left, VolumeBounds.Top ), vTextLayout, textBrush, DrawTextOptions.Clip );
					}

					// The iceberg count goes below the line, 6 px under its lower edge, drawn with
					// the iceberg border brush.
					if ( IcebergVolume > 0 )
					{
						using ( TextLayout iTextLayout = new TextLayout( NinjaTrader.Core.Globals.DirectWriteFactory, IcebergVolume.ToString(), tf, 500, 500 ) )
						{

							float icebergX = ( Owner.Indicator.VolumesPosition == VolumesPosition.OutsideLeft || Owner.Indicator.VolumesPosition == VolumesPosition.Inside ) ? this.x + Owner.Indicator.GetBarWidth() : Math.Max( this.x + lineLength - iTextLayout.Metrics.Width, this.x + Owner.Indicator.GetBarWidth() );
							// Volume bounds
							IcebergVolumeBounds = new RectangleF( icebergX, y + lineWidth / 2.0f + 6f, iTextLayout.Metrics.Width, iTextLayout.Metrics.Height + 2f );

							Brush textBrush = ((mzBigTrade)(Owner.Indicator)).IcebergBorderStroke.BrushDX;
							rt.DrawTextLayout( new Vector2( IcebergVolumeBounds.Left, IcebergVolumeBounds.Top ), iTextLayout, textBrush, DrawTextOptions.Clip );
						}
					}


				}
			}
		}

		public override void DrawShape( RenderArgs args, VolumesPosition position, bool showTradePOC )
		{
			// The shape and its labels are drawn only when ShapeBounds meets the render bounds.
			// The POC line below runs regardless, because DrawLine does its own bounds test.
			if ( args.Bounds.IntersectsWith( ShapeBounds ) )
			{
				RenderTarget rt = args.Presentation.RenderTarget;

				Brush brushShape = ( args.ColorRender[0].ColorFunctionDx( args, 0, Side, Volume ) );
				if ( brushShape != null )
				{
					// The border uses the iceberg stroke when iceberg volume is positive and
					// passes the filter against IcebergFilterMin; otherwise it uses the buy or
					// sell stroke for this side.
					NinjaTrader.Gui.Stroke shapeBorderStroke = null;

					// Determine iceberg
					if ( IcebergVolume > 0 && TelreVan.Helper.CheckFilter( IcebergVolume, Owner.Indicator.IcebergFilterMin, -1 ) )
					{
						shapeBorderStroke = ((mzBigTrade)Owner.Indicator).IcebergBorderStroke;
					}
					else
					{
						shapeBorderStroke = ( Side == TradeSide.Ask ) ? ((mzBigTrade)Owner.Indicator).BuyShapeBorderStroke : ((mzBigTrade)Owner.Indicator).SellShapeBorderStroke;
					}

					// Check license
					if ( Owner.Indicator.IsLicenseCheckerReady && !Owner.Indicator.CheckLicense( 4 ) )
					{
						// Returning here skips the shape, triangle, labels and POC line entirely,
						// and leaves brushShape undisposed.
						if ( ( Owner.Indicator.IndicatorMVC as BigTradeMVC ).SellShapeBrush.IsFrozen || ( Owner.Indicator.IndicatorMVC as BigTradeMVC ).BuyShapeBrush.IsFrozen )
							return;
					}

					if ( Owner.Indicator.MarkerType == TradeMarkerType.Bubble )
					{
						// The bubble is the ellipse inscribed in ShapeBounds, with radii of half
						// the width and half the height.
						SharpDX.Direct2D1.Ellipse ellipse = new SharpDX.Direct2D1.Ellipse( new Vector2( ShapeBounds.Left + ShapeBounds.Width / 2, ShapeBounds.Top + ShapeBounds.Height / 2 ), ShapeBounds.Width / 2, ShapeBounds.Height / 2 );
						rt.FillEllipse( ellipse, brushShape );
						if ( shapeBorderStroke != null )
						{
							rt.DrawEllipse( ellipse, shapeBorderStroke.BrushDX, shapeBorderStroke.Width, shapeBorderStroke.StrokeStyle );
						}
					}
					else if ( Owner.Indicator.MarkerType == TradeMarkerType.Box || Owner.Indicator.MarkerType == TradeMarkerType.Bar )
					{
						SharpDX.RectangleF rect = new SharpDX.RectangleF( ShapeBounds.Left, ShapeBounds.Top, ShapeBounds.Width, ShapeBounds.Height );
						rt.FillRectangle( rect, brushShape );
						if ( shapeBorderStroke != null )
						{
							rt.DrawRectangle( rect, shapeBorderStroke.BrushDX, shapeBorderStroke.Width, shapeBorderStroke.StrokeStyle );
						}
					}



					if ( Owner.Indicator.ShowDOMVolumeMarketLimit )
					{

						// Check filter
						long domVolume = ( Owner.Indicator.OrderType == OrderFlowOrderType.Market ) ? DomPressureVolume : MarketLimitVolume;
						// Market order type uses DomPressureVolume with the DOM pressure filter;
						// any other type uses MarketLimitVolume with the market/limit filter.
						long min, max;
						if ( Owner.Indicator.OrderType == OrderFlowOrderType.Market )
						{
							min = Owner.Indicator.DomPressureFilterMin;
							max = Owner.Indicator.DomPressureFilterMax;
						}
						else
						{
							min = Owner.Indicator.MarketLimitFilterMin;
							max = Owner.Indicator.MarketLimitFilterMax;
						}

						if ( domVolume > 0 && TelreVan.Helper.CheckFilter( domVolume, min, max ) )
						{
							// Draw dom volume of market/limit triangle
							float arrowX, arrowY, arrowBottom;
							Brush brushTriangle;

							// Extents are given in bar spaces. When the maximum passes MAX_EXTENT,
							// both are scaled down together to keep their ratio; for example, max
							// 4 and min 1 become MAX_EXTENT and MAX_EXTENT / 4.
							double maxChartShapeWidth = Owner.Indicator.MaxShapeExtent * Owner.Indicator.GetBarSpace();
							double minChartShapeWidth = Owner.Indicator.MinShapeExtent * Owner.Indicator.GetBarSpace();
							if ( maxChartShapeWidth > MAX_EXTENT )
							{
								maxChartShapeWidth = MAX_EXTENT;
								minChartShapeWidth = maxChartShapeWidth * Owner.Indicator.MinShapeExtent / Owner.Indicator.MaxShapeExtent;
							}

							// maxArea and minArea are areas of equilateral triangles with those side
							// lengths, so triangle area, not side, grows linearly with volume.
							double maxArea = Math.Sqrt(3)/4.0 * Math.Pow(maxChartShapeWidth, 2);
							double minArea = Math.Sqrt(3) / 4.0 * Math.Pow(minChartShapeWidth, 2);
							if ( minArea > maxArea )
								minArea = maxArea;

							// For example, domVolume 50 with MaxVolume 200 gives ratio 0.25, so
							// the area is a quarter of the way from minArea to maxArea.
							double ratio = (float)domVolume / (float)Owner.MaxVolume;
							double area = minArea + (maxArea - minArea) * ratio;

							// This inverts the equilateral area formula to get the side, then the
							// height is √3/2 of the side. For example, an area of about 173.2
							// gives side 20 and height about 17.32.
							float arrowWidth = (float)Math.Sqrt( 4 * area / Math.Sqrt(3) );
							float arrowHeight = (float)Math.Sqrt(3) / 2f * arrowWidth;

							// For Market, a bid triangle sits below the shape and an ask triangle
							// above it, colored as the opposite side at MaxVolume. For limit, the
							// positions flip and the trade's own side color is used.
							if ( Owner.Indicator.OrderType == OrderFlowOrderType.Market )
							{
								if ( Side == TradeSide.Bid )
								{
									arrowY = ShapeBounds.Bottom;
									arrowBottom = ShapeBounds.Bottom + arrowHeight;
								}
								else
								{
									arrowY = ShapeBounds.Top;
									arrowBottom = ShapeBounds.Top - arrowHeight;
								}

								brushTriangle = ( args.ColorRender[0].ColorFunctionDx( args, 0, TelreVan.Helper.GetOppositeSide( Side ), Owner.MaxVolume ) );
							}
							else
							{
								if ( Side == TradeSide.Bid )
								{
									arrowY = ShapeBounds.Top;
									arrowBottom = ShapeBounds.Top - arrowHeight;
								}
								else
								{
									arrowY = ShapeBounds.Bottom;
									arrowBottom = ShapeBounds.Bottom + arrowHeight;
								}


								brushTriangle = ( args.ColorRender[0].ColorFunctionDx( args, 0, Side, Owner.MaxVolume ) );
							}
							// Each triangle is centered horizontally on the shape, with its apex
							// touching the shape edge and its base one height away.
							arrowX = ShapeBounds.Left + ShapeBounds.Width / 2;

							Helper.DrawTriangle( rt,
									new Vector2 ( arrowX, arrowY ),
									new Vector2 ( arrowX + arrowWidth / 2f, arrowBottom ),
									new Vector2 ( arrowX - arrowWidth / 2f, arrowBottom ),
									brushTriangle, ((mzBigTrade)Owner.Indicator).DOMVolumeMarketLimitLineThickness
								);

							if ( Owner.Indicator.ColorMode != ColorMode.Solid )
							{
								brushTriangle.Dispose();
								brushTriangle = null;
							}
						}
					}

					if ( Owner.Indicator.ColorMode != ColorMode.Solid )
					{
						brushShape.Dispose();
						brushShape = null;
					}
				}

				// With the POC line shown, outside labels are drawn by DrawLine, so the shape only
				// labels itself for Inside.
				if ( position == VolumesPosition.Inside || !showTradePOC )
					DrawVolumeForShape( args, position );
			}

			// The POC line is drawn even when the shape is off-screen.
			if ( showTradePOC )
				DrawLine( args, position, showTradePOC );
		}


		/// <summary>
		/// Non-Market types give "Volume/MarketLimitVolume", because the inner test can only pick
		/// MarketLimitVolume there; for example, "120/45". Market gives just the volume.
		/// </summary>
		string getVolumeText()
		{
			return ( Owner.Indicator.OrderType != OrderFlowOrderType.Market ) ? Volume + "/" + ( ( Owner.Indicator.OrderType == OrderFlowOrderType.Market ) ? DomPressureVolume : MarketLimitVolume ) : Volume.ToString();
		}


		protected override void DrawVolumeForShape( RenderArgs args, VolumesPosition position )
		{
            TextFormat tf = null;
			RenderTarget rt = args.Presentation.RenderTarget;

            // A fixed-size format is needed unless Inside with autoscale, which builds its own
            // format below.
            if ( position != VolumesPosition.Inside || !((mzBigTrade)Owner.Indicator).AutoscaleVolumeText )
				tf = ((mzBigTrade)Owner.Indicator).VolumeTextSimpleFont.ToDirectWriteTextFormat();

			if ( position == VolumesPosition.Inside )
			{
				if ( ((mzBigTrade)Owner.Indicator).AutoscaleVolumeText )
				{
					// Picks a font size between MIN_FONT_SIZE and MAX_FONT_SIZE, in FONT_SIZE_STEP
					// steps, so the text fits 85% of the shape's width, and returns the format
					// through tf.
					Helper.AutoscaleTextFormat( getVolumeText(), AutoscaleTextFormatType.Horizontal, ShapeBounds.Width * MAX_TEXT_SIZE, 0, ((mzBigTrade)Owner.Indicator).VolumeTextSimpleFont, MIN_FONT_SIZE, MAX_FONT_SIZE, FONT_SIZE_STEP, out tf );
				}
				if ( tf != null )
				{
					tf.TextAlignment = DXTextAlignment.Center;
					tf.ParagraphAlignment = ParagraphAlignment.Center;
					using ( TextLayout vTextLayout = new TextLayout( NinjaTrader.Core.Globals.DirectWriteFactory, getVolumeText(), tf, 200, ShapeBounds.Height ) )
					{
						if ( Volume > 0 )
						{
							// Without autoscale, the label is drawn only if its measured size fits
							// inside 85% of the shape's height and width; autoscaled text skips
							// this test.
							if ( ((mzBigTrade)Owner.Indicator).AutoscaleVolumeText || ( vTextLayout.Metrics.Height < ShapeBounds.Height * MAX_TEXT_SIZE && vTextLayout.Metrics.Width < ShapeBounds.Width * MAX_TEXT_SIZE ) )
							{
                                // A new Direct2D brush is made for each draw and released by the
                                // using block.
                                using (Brush textBrush = (Side == TradeSide.Ask) ? ((mzBigTrade)(Owner.Indicator)).BuyInShapeVolumeBrush.ToDxBrush( rt ) : ((mzBigTrade)(Owner.Indicator)).SellInShapeVolumeBrush.ToDxBrush( rt ))
                                {
                                    // The 200-wide layout is centered on the shape and the text is
                                    // centered inside it. Vertical centering comes from the
                                    // paragraph alignment over a layout as tall as the shape.
                                    rt.DrawTextLayout(new Vector2( ShapeBounds.Left + ShapeBounds.Width / 2 - vTextLayout.Metrics.LayoutWidth / 2f, ShapeBounds.Top ), vTextLayout, textBrush, DrawTextOptions.Clip );
                                }
							}
						}
					}
				}
			}
			else if ( position == VolumesPosition.OutsideLeft || position == VolumesPosition.OutsideRight )
			{
				// tf is always set on this path, since only Inside with autoscale leaves it
				// unassigned above.
				tf.TextAlignment = DXTextAlignment.Leading;
				tf.ParagraphAlignment = ParagraphAlignment.Near;
				using ( TextLayout vTextLayout = new TextLayout( NinjaTrader.Core.Globals.DirectWriteFactory, getVolumeText(), tf, 200, 200 ) )
				{
					// The label sits VOLUME_MARGIN outside the shape's left or right edge and is
					// centered vertically on the shape.
					if ( position == VolumesPosition.OutsideLeft )
					{
						VolumeBounds = new RectangleF( ShapeBounds.Left - vTextLayout.Metrics.Width - VOLUME_MARGIN, ShapeBounds.Top + ShapeBounds.Height / 2 - vTextLayout.Metrics.Height / 2, vTextLayout.Metrics.Width, vTextLayout.Metrics.Height );
					}
					else
					{
						VolumeBounds = new RectangleF( ShapeBounds.Right + VOLUME_MARGIN, ShapeBounds.Top + ShapeBounds.Height / 2 - vTextLayout.Metrics.Height / 2, vTextLayout.Metrics.Width, vTextLayout.Metrics.Height );
					}

					using ( Brush textBrush = ( Side == TradeSide.Ask ) ? ((mzBigTrade)(Owner.Indicator)).BuyInShapeVolumeBrush.ToDxBrush( rt ) : ((mzBigTrade)(Owner.Indicator)).SellInShapeVolumeBrush.ToDxBrush( rt ) )
					{
						rt.DrawTextLayout( new Vector2( VolumeBounds.Left, VolumeBounds.Top ), vTextLayout, textBrush, DrawTextOptions.Clip );
					}
				}
			}

			// This releases the format on every path, including one produced by
			// AutoscaleTextFormat.
			if ( tf != null )
				tf.Dispose();
		}
	}
}
