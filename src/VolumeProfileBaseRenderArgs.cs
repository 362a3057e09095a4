/*
 * Carries the per-render flags and scale values that ProfilesViewBase sets before each profile is
 * drawn: global pixel-per-contract scaling, selection, control state and outer labels.
 */
namespace TelreVan
{
	public class VolumeProfileBaseRenderArgs : RenderArgs
	{
		public bool IsPixelsPerContractGlobal;
		public bool CalcPixelsPerContract;
		public float PixelsPerContract;
		public float PixelsPerContractDelta;
		public bool IsOuterLevelLabel;
		public bool IsSelected;
		public ControlState ControlState;
		public bool RenderValues;
		public bool IsFirstVPRender;
		public bool IsFirstTPORender;
		public float TPOCellWidth;
		public VolumeProfileBaseRenderArgs()
		{
			RenderValues = true;
			IsFirstVPRender = true;
			IsFirstTPORender = true;
		}
	}
}
