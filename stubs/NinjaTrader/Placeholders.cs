// Stand-in for the charting platform, which can't be had here: namespaces the project imports but takes nothing from.
// A namespace exists for the compiler only when it holds a type; each gets one small type with a name no caller uses.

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
	public static class GuiNinjaScriptNamespace { }
}

namespace NinjaTrader.Gui.SuperDom
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	public static class SuperDomNamespace { }
}

namespace NinjaTrader.Input
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	public static class InputNamespace { }
}

namespace NinjaTrader.NinjaScript.DrawingTools
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	public static class DrawingToolsNamespace { }
}

namespace NinjaTrader.NinjaScript.StrategyBase
{
	/// <summary>Placeholder: nothing of this namespace is used.</summary>
	public static class StrategyBaseNamespace { }
}
