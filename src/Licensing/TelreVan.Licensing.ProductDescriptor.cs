/*
 * Value type bundling one product's id, name, public and trial keys, feature switch and activation
 * message.
 */
namespace TelreVan.Licensing
{
    public struct ProductDescriptor
    {
        public int Id;
        public string Name;
        public string PublicKey;
        public string TrialLicenseKey;
        public bool HasFeatures;
        public string ActivatedMessage;
    }
}
