using System;
using System.Globalization;
using System.IO;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;

namespace TelreVan.Host
{
	/// <summary>
	/// Plays the platform's part for one indicator: creates it, moves it through its states, feeds it the
	/// bars, trades and depth of a data file, renders one frame and prints what came back.
	/// usage: Host mzFootprint|mzVolumeDelta|mzBigTrade|mzMarketDepth|mzVolumeProfile [data.csv]
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: Host mzFootprint|mzVolumeDelta|mzBigTrade|mzMarketDepth|mzVolumeProfile [data.csv]");
				return 2;
			}
			Type type = typeof(TelreVan.NT8.CoreIndicator).Assembly.GetType("TelreVan.NT8." + args[0]);
			if (type == null || type.IsAbstract)
			{
				Console.WriteLine("unknown indicator: " + args[0]);
				return 2;
			}
			string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "session.csv");

			var indicator = (TelreVan.NT8.CoreIndicator) Activator.CreateInstance(type);
			var panel = new ChartPanel(0, 0, 1000, 600);
			var scale = new ChartScale(panel, 4490, 4510);
			var chart = new ChartControl { OwnerChart = new Chart(), CanvasRight = 1000 };
			NinjaScriptHost.Attach(indicator, new Instrument("ES 12-26", 0.25), chart, scale);

			NinjaScriptHost.SetState(indicator, State.SetDefaults);
			NinjaScriptHost.SetState(indicator, State.Configure);
			// The licence is checked here, as on the platform: with no stored key the indicator asks for one.
			NinjaScriptHost.SetState(indicator, State.DataLoaded);
			NinjaScriptHost.SetState(indicator, State.Historical);

			CultureInfo inv = CultureInfo.InvariantCulture;
			bool realtime = false;
			foreach (string line in File.ReadAllLines(data))
			{
				string[] f = line.Split(',');
				if (f.Length == 0 || f[0].StartsWith("#") || f[0].Trim().Length == 0) continue;
				DateTime time = DateTime.Parse(f[1], inv);
				switch (f[0])
				{
					case "realtime":
						NinjaScriptHost.SetState(indicator, State.Realtime);
						realtime = true;
						break;
					case "bar":
						NinjaScriptHost.AddBar(indicator, time, double.Parse(f[2], inv), double.Parse(f[3], inv), double.Parse(f[4], inv), double.Parse(f[5], inv), long.Parse(f[6]));
						break;
					case "trade":
						NinjaScriptHost.MarketData(indicator, MarketDataType.Bid, double.Parse(f[4], inv), 10, time, double.Parse(f[4], inv), double.Parse(f[5], inv));
						NinjaScriptHost.MarketData(indicator, MarketDataType.Ask, double.Parse(f[5], inv), 10, time, double.Parse(f[4], inv), double.Parse(f[5], inv));
						NinjaScriptHost.MarketData(indicator, MarketDataType.Last, double.Parse(f[2], inv), long.Parse(f[3]), time, double.Parse(f[4], inv), double.Parse(f[5], inv));
						if (realtime) NinjaScriptHost.UpdateBar(indicator, double.Parse(f[2], inv), long.Parse(f[3]));
						break;
					case "depth":
						NinjaScriptHost.MarketDepth(indicator, f[2] == "ask" ? MarketDataType.Ask : MarketDataType.Bid, (Operation) Enum.Parse(typeof(Operation), f[3], true),
							int.Parse(f[4]), double.Parse(f[5], inv), long.Parse(f[6]), "", time);
						break;
				}
			}

			// One frame, drawn into an off-screen bitmap.
			using (var imaging = new SharpDX.WIC.ImagingFactory())
			using (var bitmap = new SharpDX.WIC.Bitmap(imaging, panel.W, panel.H, SharpDX.WIC.PixelFormat.Format32bppPBGRA, SharpDX.WIC.BitmapCreateCacheOption.CacheOnLoad))
			using (var target = new SharpDX.Direct2D1.WicRenderTarget(NinjaTrader.Core.Globals.D2DFactory, bitmap, new SharpDX.Direct2D1.RenderTargetProperties()))
			{
				target.BeginDraw();
				NinjaScriptHost.Render(indicator, chart, scale, target);
				target.EndDraw();
			}

			Console.WriteLine("indicator        : " + indicator.IndicatorName() + " (" + indicator.State + ")");
			Console.WriteLine("bars             : " + (indicator.CurrentBar + 1));
			Console.WriteLine("licence          : " + (indicator.CheckLicense(0) ? "valid" : "refused"));
			Console.WriteLine("model and view   : " + (indicator.IndicatorMVC != null ? indicator.IndicatorMVC.GetType().Name : "none"));
			Console.WriteLine("vertical scale   : " + indicator.MinValue.ToString(inv) + " .. " + indicator.MaxValue.ToString(inv));
			Console.WriteLine("chart right margin: " + chart.Properties.BarMarginRight);

			NinjaScriptHost.SetState(indicator, State.Terminated);
			return 0;
		}
	}
}
