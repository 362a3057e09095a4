// Stand-in for the licensing SDK's LicenseTemplate (the SDK can't be had here): the layout a licence key
// is read with - groups, signature and data sizes, the public key and the named data fields. Nothing reads
// a key here (KeyValidator accepts none), so the public key and the data fields are not kept.

namespace SoftActivate.Licensing
{
    public class LicenseTemplate
    {
        public int NumberOfGroups { get; set; }
        public int CharactersPerGroup { get; set; }
        public int SignatureSize { get; set; }
        public int DataSize { get; set; }

        public void SetPublicKeyCertificate(string certificate)
        {
        }

        public void AddDataField(string name, LicenseKeyFieldType type, int size, int offset)
        {
        }
    }
}
