// Stand-in for the licensing SDK's AppDetails (the SDK can't be had here): where the product keeps its data.
namespace SoftActivate.Licensing
{
    internal static class AppDetails
    {
        public const string DataSubfolder = "\\TelreVan";
    }
}
