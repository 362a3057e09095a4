/*
 * Profile period per Session, which is the default, or Daily.
 */
namespace TelreVan
{
    public enum SessionDailyProfileMode
    {
        Session,
        Daily
    }
}
