/*
 * Groups incoming market events into one profile per bar index, each linked to the profile created
 * before it. The profiles are kept sorted, so enumeration yields them in ascending bar order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using System.Drawing.Drawing2D;

namespace TelreVan
{
	public class ProfileData : Data
	{
		public SortedDictionary<int, ProfileBase> Profiles { get; private set; }

		public ProfileData(Model model) : base(model)
		{
			Profiles = new SortedDictionary<int, ProfileBase>();
		}

		public override IEnumerator<IDataItem> GetEnumerator() { return (IEnumerator<IDataItem>) Profiles.Values.GetEnumerator(); }

		//Data
		public override void OnDataEvent(IMarketDataEvent e)
		{
			// The flag is written onto the event so later handlers can tell the first tick of a
			// bar.
			e.FirstTickOfBar = !Profiles.ContainsKey(e.BarIdx);
			if (e.FirstTickOfBar)
			{
				Last = new ProfileBase(Model.Indicator, Last);
				Profiles.Add(e.BarIdx, (ProfileBase) Last);
			}

			// Each event is applied to the most recently created profile.
			Last?.OnDataEvent(e);
		}
		//Data
	}
}
