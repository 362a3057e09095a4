/*
 * Profile creation choices, grouped as single units, plural counts and Volume, Delta or Tick
 * thresholds; None comes last.
 */
namespace TelreVan
{
    public enum ProfileCreation
    {
        Custom,
        Composite,
        Session,
        Bar,
        Daily,
        Weekly,
        Monthly,
        Quarterly,
        Yearly,
        Sessions,
        Bars,
        Days,
        Weeks,
        Months,
        Volume,
        Delta,
        Tick,
        None
    }
}
