namespace TelreVan.NT8
{
	/// <summary>
	/// Older names of the volume colour modes, kept for the code that still uses them.
	/// </summary>
	public static class Volume
	{
		public static class VolumeColorMode
		{
			public const ColorMode SingleColor = ColorMode.Solid;
		}
	}
}
