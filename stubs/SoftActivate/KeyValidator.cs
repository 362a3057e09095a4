// Stand-in for the licensing SDK's KeyValidator (the SDK can't be had here). The SDK's signature check
// is not available, so this stand-in accepts no key: IsKeyValid() is always false, and no data can be
// read from a key that did not validate.
using System;

namespace SoftActivate.Licensing
{
    public class KeyValidator
    {
        public KeyValidator(LicenseTemplate template, string licenseKey)
        {
        }

        public bool IsKeyValid()
        {
            return false;
        }

        public int QueryIntKeyData(string fieldName)
        {
            throw new InvalidOperationException(string.Format("The license key is not valid; field '{0}' cannot be read.", fieldName));
        }
    }
}
