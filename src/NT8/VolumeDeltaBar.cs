namespace TelreVan.NT8
{
    public class VolumeDeltaBar : VolumeDeltaBarBase
    {
        public VolumeDeltaBar(IVolumeDeltaIndicator indicator, VolumeDeltaBarsBase owner, int delta, int barIdx) : base(indicator)
        { 
			// Both parts are built for the same barIdx, so the candle and the column stay aligned.
			this.deltaCandle = new DeltaCandle( indicator, delta, barIdx);
			// A bar's delta starts at 0, so the candle opens there.
			this.deltaCandle.OnBarUpdate(0d);
			this.VolumeBar = new VolumeBar(indicator, owner, barIdx);
		}
	}
}
