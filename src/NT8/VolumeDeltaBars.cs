/*
 * A concrete bar collection for the volume-delta view: it creates VolumeDeltaBar items, returns
 * Bounds unchanged as its Direct2D bounds, and computes no bounds or popup text of its own.
 */
namespace TelreVan.NT8
{
    public class VolumeDeltaBars : VolumeDeltaBarsBase
    {
		public VolumeDeltaBars(IIndicator Indicator) : base(Indicator)
        {
		}

		public override void CalcBounds(RenderArgs e)
        {
        }


        public override VolumeDeltaBarBase CreateVolumeDeltaBar(VolumeDeltaBarsBase owner, int delta, int barIdx)
        { 
            return new VolumeDeltaBar( Indicator as IVolumeDeltaIndicator, owner, delta, barIdx);
        }

        public override object GetBoundsDx()
        {
            return Bounds;
        }

        public override string ToPopupString()
        {
            return "";
        }
	}
}
