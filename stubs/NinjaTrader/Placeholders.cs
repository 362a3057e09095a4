// Stand-in for the charting platform, which can't be had here: namespaces the project imports but takes nothing from.
// A namespace exists for the compiler only when it holds a type; each gets an internal placeholder (or, for Code, the one type Print uses).

namespace NinjaTrader.Code
{
	/// <summary>The platform's output window: Print writes here (the stand-in writes to the console).</summary>
	public static class Output
	{
		public static void Process(string message)
		{
			System.Console.WriteLine(message);
		}
	}
}

namespace NinjaTrader.Gui.NinjaScript
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	internal static class NamespacePlaceholder { }
}

namespace NinjaTrader.Gui.SuperDom
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	internal static class NamespacePlaceholder { }
}

namespace NinjaTrader.Input
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	internal static class NamespacePlaceholder { }
}

namespace NinjaTrader.NinjaScript.DrawingTools
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	internal static class NamespacePlaceholder { }
}

namespace NinjaTrader.NinjaScript.StrategyBase
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	internal static class NamespacePlaceholder { }
}
