/*
 * Base for bar markers that only forwards indicator and owner upward.
 */
namespace TelreVan
{
    public abstract class BarMarkerBase : CandleBase
    {

       public BarMarkerBase(IIndicator Indicator, IVisual Owner)
            : base(Indicator, Owner)
        {
        }

        
    }
}
