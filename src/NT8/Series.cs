using System.Collections.Generic;
using System.Linq;

using NinjaTrader.NinjaScript;
using SharpDX;
using NinjaTrader.Core;
using NinjaTrader.Gui;
using SharpDX.Direct2D1;
using System.Xml.Serialization;
using System.Windows.Media;
using NinjaTrader.Gui.Tools;

using PenStyle = SharpDX.Direct2D1.DashStyle;

namespace TelreVan.NT8
{
	public class  Series<T> : Dictionary<int, T>
	{
	
		/// <summary>
		/// Ago counts back from the largest key; GetAgo(0) returns the newest entry. A missing key
		/// throws, and an empty series throws from Max.
		/// </summary>
		public T GetAgo(int ago) 
		{
			return this[this.Max(x =>x.Key) - ago];
		}

		public void SetAgo(int ago, T value)
		{
			// On an empty series the base key is 0, so the first SetAgo(0, v) stores under key 0.
			this[(Count > 0 ? this.Max(x =>x.Key) : 0) - ago] = value;
		}
	}
}
