// Stand-in for the charting platform (NinjaTrader.Gui), which can't be had here: strokes, brush helpers, message box, attributes.
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using D2D = SharpDX.Direct2D1;

namespace NinjaTrader.Gui
{
	/// <summary>Dash pattern of a stroke; 0 is solid.</summary>
	public enum DashStyleHelper
	{
		Solid = 0,
		Dash,
		DashDot,
		Dot,
	}

	/// <summary>Horizontal alignment of text in a grid cell.</summary>
	public enum CellTextAlignment
	{
		Left,
		Center,
		Right,
	}

	/// <summary>Orders the property-grid categories of an indicator class.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class CategoryOrderAttribute : Attribute
	{
		public CategoryOrderAttribute(string category, int order)
		{
			Category = category;
			Order = order;
		}

		public string Category { get; private set; }

		public int Order { get; private set; }
	}

	/// <summary>A pen: WPF brush, width, dash style and opacity (0..100), plus the Direct2D brush and stroke style
	/// made for the render target it was last given.</summary>
	public class Stroke
	{
		private D2D.RenderTarget renderTarget;

		public Stroke(Brush brush) : this(brush, DashStyleHelper.Solid, 1f, 100) { }

		public Stroke(Brush brush, float width) : this(brush, DashStyleHelper.Solid, width, 100) { }

		public Stroke(Brush brush, DashStyleHelper dashStyleHelper, float width) : this(brush, dashStyleHelper, width, 100) { }

		public Stroke(Brush brush, DashStyleHelper dashStyleHelper, float width, int opacity)
		{
			// Frozen brushes are shared safely; others are copied so that the caller may change or freeze its own.
			Brush = brush == null || brush.IsFrozen ? brush : brush.Clone();
			DashStyleHelper = dashStyleHelper;
			Width = width;
			Opacity = opacity;
		}

		public Brush Brush { get; set; }

		public DashStyleHelper DashStyleHelper { get; set; }

		public float Width { get; set; }

		/// <summary>Opacity in percent, 0..100.</summary>
		public int Opacity { get; set; }

		/// <summary>The Direct2D brush for the current render target (null while none is set).</summary>
		public D2D.Brush BrushDX { get; private set; }

		/// <summary>The Direct2D stroke style for the dash style (null while no render target is set).</summary>
		public D2D.StrokeStyle StrokeStyle { get; private set; }

		/// <summary>Setting the render target (re)creates BrushDX and StrokeStyle for it; null releases them.</summary>
		public D2D.RenderTarget RenderTarget
		{
			get { return renderTarget; }
			set
			{
				renderTarget = value;
				if (BrushDX != null) { BrushDX.Dispose(); BrushDX = null; }
				if (StrokeStyle != null) { StrokeStyle.Dispose(); StrokeStyle = null; }
				if (value == null || value.IsDisposed)
					return;
				BrushDX = DxExtensions.ToDxBrush(Brush, value, Math.Max(0, Math.Min(100, Opacity)) / 100f);
				D2D.Factory factory = value.Factory;
				if (factory != null)
					StrokeStyle = new D2D.StrokeStyle(factory, new D2D.StrokeStyleProperties { DashStyle = ToDxDashStyle(DashStyleHelper) });
			}
		}

		private static D2D.DashStyle ToDxDashStyle(DashStyleHelper style)
		{
			switch (style)
			{
				case DashStyleHelper.Dash: return D2D.DashStyle.Dash;
				case DashStyleHelper.DashDot: return D2D.DashStyle.DashDot;
				case DashStyleHelper.Dot: return D2D.DashStyle.Dot;
				default: return D2D.DashStyle.Solid;
			}
		}
	}

	/// <summary>WPF brush to Direct2D brush.</summary>
	public static class DxExtensions
	{
		/// <summary>A Direct2D solid brush with the WPF brush's colour and opacity (a gradient gives its first stop's colour);
		/// null when the brush or the render target is null. The caller disposes it.</summary>
		public static D2D.Brush ToDxBrush(this Brush brush, D2D.RenderTarget renderTarget)
		{
			return ToDxBrush(brush, renderTarget, 1f);
		}

		internal static D2D.Brush ToDxBrush(Brush brush, D2D.RenderTarget renderTarget, float opacity)
		{
			if (brush == null || renderTarget == null || renderTarget.IsDisposed)
				return null;
			Color color;
			var solid = brush as SolidColorBrush;
			var gradient = brush as GradientBrush;
			if (solid != null)
				color = solid.Color;
			else if (gradient != null && gradient.GradientStops.Count > 0)
				color = gradient.GradientStops[0].Color;
			else
				color = Colors.Transparent;
			var dxColor = new SharpDX.Mathematics.Interop.RawColor4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
			return new D2D.SolidColorBrush(renderTarget, dxColor, new D2D.BrushProperties { Opacity = (float)brush.Opacity * opacity });
		}
	}

	/// <summary>Brush to and from the string kept in saved indicator settings.</summary>
	public static class Serialize
	{
		/// <summary>A plain solid brush gives its colour (#AARRGGBB); any other brush its XAML. Null gives an empty string.</summary>
		public static string BrushToString(Brush brush)
		{
			if (brush == null)
				return string.Empty;
			var solid = brush as SolidColorBrush;
			if (solid != null && solid.Opacity == 1.0 && IsIdentity(solid.Transform) && IsIdentity(solid.RelativeTransform))
				return solid.Color.ToString();
			return XamlWriter.Save(brush);
		}

		private static bool IsIdentity(Transform transform)
		{
			return transform == null || transform.Value.IsIdentity;
		}

		/// <summary>The brush BrushToString wrote (frozen); null for an empty or unreadable string.</summary>
		public static Brush StringToBrush(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
				return null;
			try
			{
				string text = value.Trim();
				Brush brush = text.StartsWith("<", StringComparison.Ordinal)
					? XamlReader.Parse(text) as Brush
					: new BrushConverter().ConvertFromInvariantString(text) as Brush;
				if (brush != null && brush.CanFreeze)
					brush.Freeze();
				return brush;
			}
			catch (Exception e)
			{
				Trace.WriteLine("Serialize.StringToBrush: cannot read '" + value + "': " + e.Message);
				return null;
			}
		}
	}

	/// <summary>The platform's message box. The stand-in has no window to show it in: it writes the message to Trace and answers OK.</summary>
	public static class NTMessageBox
	{
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxImage icon = MessageBoxImage.None)
		{
			Trace.WriteLine(string.Format("[{0}] {1}: {2}", icon, caption, messageBoxText));
			return MessageBoxResult.OK;
		}
	}
}
