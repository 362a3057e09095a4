/*
 * Key text encodings with explicit values; None is zero and so the default.
 */
namespace SoftActivate.Licensing
{
    public enum LicenseKeyEncoding
    {
        None = 0,
        Base32X = 5,
        Base64 = 6
    }
}
