/*
 * License check results with explicit, non-contiguous values, so existing numbers must stay fixed.
 */
namespace SoftActivate.Licensing
{
    public enum LICENSE_STATUS
    {
        Valid = 0,
        Invalid = 1,
        InvalidHardwareId = 12,
        Expired = 13,
        InvalidActivationKey = 14
    }
}
