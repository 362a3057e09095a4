// Stand-in for the charting platform (NinjaTrader.*), which can't be had here.
namespace NinjaTrader.Core { public static class Globals { } }
