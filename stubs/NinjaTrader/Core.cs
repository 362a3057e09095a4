// Stand-in for the charting platform (NinjaTrader.*), which can't be had here: its global services and float helpers.
using System;
using System.Diagnostics;
using System.IO;

namespace NinjaTrader.Core
{
	/// <summary>Platform-wide services: DirectX factories, install folder, e-mail.</summary>
	public static class Globals
	{
		private static SharpDX.DirectWrite.Factory directWriteFactory;
		private static SharpDX.Direct2D1.Factory d2dFactory;
		private static bool directWriteTried, d2dTried;
		private static readonly object sync = new object();

		/// <summary>The shared DirectWrite factory; null where DirectWrite is not available (no Windows).</summary>
		public static SharpDX.DirectWrite.Factory DirectWriteFactory
		{
			get
			{
				lock (sync)
				{
					if (!directWriteTried)
					{
						directWriteTried = true;
						try { directWriteFactory = new SharpDX.DirectWrite.Factory(); }
						catch (Exception e) { Trace.WriteLine("DirectWrite factory not available: " + e.Message); }
					}
					return directWriteFactory;
				}
			}
		}

		/// <summary>The shared Direct2D factory; null where Direct2D is not available (no Windows).</summary>
		public static SharpDX.Direct2D1.Factory D2DFactory
		{
			get
			{
				lock (sync)
				{
					if (!d2dTried)
					{
						d2dTried = true;
						try { d2dFactory = new SharpDX.Direct2D1.Factory(); }
						catch (Exception e) { Trace.WriteLine("Direct2D factory not available: " + e.Message); }
					}
					return d2dFactory;
				}
			}
		}

		/// <summary>The platform's install folder: here the folder the stand-in was loaded from, without a trailing separator.</summary>
		public static string InstallDir
		{
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
		}

		/// <summary>The platform sends the mail through its configured account; the stand-in sends nothing and only writes it to Trace.</summary>
		public static void SendMail(string from, string to, string subject, string body, string[] attachments = null)
		{
			Trace.WriteLine(string.Format("SendMail (not sent) from={0} to={1} subject={2}: {3}", from, to, subject, body));
		}
	}
}

namespace NinjaTrader.Core.FloatingPoint
{
	/// <summary>Comparison of doubles that treats values closer than a small epsilon as equal.</summary>
	public static class FloatingPointExtensions
	{
		private const double Epsilon = 1E-10;

		/// <summary>0 when a and b are approximately equal, else -1 (a &lt; b) or 1 (a &gt; b).</summary>
		public static int ApproxCompare(this double a, double b)
		{
			double tolerance = Epsilon * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
			if (Math.Abs(a - b) <= tolerance)
				return 0;
			return a < b ? -1 : 1;
		}
	}
}
