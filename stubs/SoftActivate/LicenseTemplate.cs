// Stand-in for the licensing SDK's LicenseTemplate (the SDK can't be had here): the layout a licence key
// is read with - groups, signature and data sizes, the public key and the named data fields.
using System.Collections.Generic;

namespace SoftActivate.Licensing
{
    public class LicenseTemplate
    {
        public int NumberOfGroups { get; set; }
        public int CharactersPerGroup { get; set; }
        public int SignatureSize { get; set; }
        public int DataSize { get; set; }
        public string PublicKeyCertificate { get; private set; }

        // field name -> (type, bit length, bit offset)
        public Dictionary<string, (LicenseKeyFieldType Type, int Size, int Offset)> DataFields { get; } = new Dictionary<string, (LicenseKeyFieldType, int, int)>();

        public void SetPublicKeyCertificate(string certificate)
        {
            PublicKeyCertificate = certificate;
        }

        public void AddDataField(string name, LicenseKeyFieldType type, int size, int offset)
        {
            DataFields[name] = (type, size, offset);
        }
    }
}
