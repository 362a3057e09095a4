/*
 * Allocates two ColorRender slots; VolumeBar's FillVolume reads only slot 0.
 */
namespace TelreVan.NT8
{
    public class VolumeDeltaRenderArgs : BaseVolumeDeltaRenderArgs
    {
		public VolumeDeltaRenderArgs()
        {
            ColorRender = new ColorRenderArgs[2];
        }
    }
}
