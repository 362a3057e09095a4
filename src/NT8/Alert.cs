using System;
using System.Windows.Media;

using NinjaTrader.NinjaScript;
using SharpDX;
using NinjaTrader.Core;
using NinjaTrader.Gui;


#pragma warning disable 1591 // Disable warnings for undocumented members

namespace TelreVan.NT8
{
	#region Alert
	public class Alert: AlertBase
	{
		public Alert(IIndicator Indicator, LevelBase level) : base(Indicator, level)
		{
		}	

		public void Alarm(DateTime time, double value)
		{
			// Fires the first time, or again once Rearm is set and RearmInterval seconds have
			// passed since the last alarm.
			if (Alarmed == DateTime.MinValue
				|| (Rearm && time.Subtract(Alarmed).TotalSeconds >= RearmInterval))
			{
				base.Alarm(time);
				// The base alarm is recorded before this check, so an alert without a sound file
				// still counts toward the rearm interval.
				if (!string.IsNullOrEmpty (SoundFile))
				{
					((Indicator as CoreIndicator)).__Alert(Indicator.Version, Priority.High, 
						string.Format("{0} {1} @{2} {3}", level.Event, level.Direction, value, this.Alarmed),
						Globals.InstallDir + @"\sounds\" + SoundFile, 0, Brushes.Black, Brushes.Red);
				}
			}
		}
	}
	#endregion
}
