// Stand-in for the charting platform (NinjaTrader.Gui.Tools), which can't be had here: fonts and the platform window.
using System.Windows;
using System.Windows.Media;
using DW = SharpDX.DirectWrite;

namespace NinjaTrader.Gui.Tools
{
	/// <summary>A font setting: family, size, bold, italic; makes a DirectWrite text format.</summary>
	public class SimpleFont
	{
		public SimpleFont() : this("Arial", 12) { }

		public SimpleFont(string familyName, double size)
		{
			Family = new FontFamily(familyName);
			Size = size;
		}

		public FontFamily Family { get; set; }

		public double Size { get; set; }

		public bool Bold { get; set; }

		public bool Italic { get; set; }

		/// <summary>A DirectWrite text format for this font, made with Globals.DirectWriteFactory (null where no factory exists).
		/// The caller disposes it.</summary>
		public DW.TextFormat ToDirectWriteTextFormat()
		{
			DW.Factory factory = NinjaTrader.Core.Globals.DirectWriteFactory;
			if (factory == null)
				return null;
			string familyName = Family == null ? "Arial" : Family.Source;
			return new DW.TextFormat(factory, familyName,
				Bold ? DW.FontWeight.Bold : DW.FontWeight.Normal,
				Italic ? DW.FontStyle.Italic : DW.FontStyle.Normal,
				(float)(Size > 0 ? Size : 12));
		}
	}

	/// <summary>Base of the platform's windows; Caption is the window title.</summary>
	public class NTWindow : Window
	{
		public string Caption
		{
			get { return Title; }
			set { Title = value; }
		}
	}
}
