/*
 * Field types a license key can hold: raw, integer, string or three date forms.
 */
namespace SoftActivate.Licensing
{
    public enum LicenseKeyFieldType
    {
        Raw,
        Integer,
        String,
        Date14,
        Date16,
        Date13
    }
}
