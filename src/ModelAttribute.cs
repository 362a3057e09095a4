/*
 * Attribute carrying a ProfileModelAttribute value, which is All unless the Profile property is
 * set.
 */
using System;
using NinjaTrader.Gui.Tools;


namespace TelreVan
{
	public class ModelAttribute : Attribute
	{
		private ProfileModelAttribute profile;
		public ProfileModelAttribute Profile
		{
			get
			{
				return this.profile;
			}
			set
			{
				this.profile = value;
			}
		}
		public ModelAttribute()
		{
			this.profile = ProfileModelAttribute.All;
		}
	}
}
