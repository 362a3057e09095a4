/*
 * Three time-source choices for validation; PreferInternetTime is zero and so the default.
 */
namespace SoftActivate.Licensing
{
    public enum TIME_VALIDATION_METHOD
    {
        PreferInternetTime,
        UseInternetTime,
        UseLocalTime
    }
}
