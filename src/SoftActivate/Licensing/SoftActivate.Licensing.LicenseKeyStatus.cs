/*
 * Result codes of license key operations, numbered implicitly upward from Success at zero, which
 * is also the default value.
 */
namespace SoftActivate.Licensing
{
    public enum LicenseKeyStatus
    {
        Success,
        GenericError,
        OutOfMemory,
        FieldNotFound,
        BufferTooSmall,
        InvalidXml,
        InvalidLicenseKey,
        InvalidKeyEncoding,
        InvalidParameter,
        InvalidSignatureSize,
        UnsupportedVersion
    }
}
