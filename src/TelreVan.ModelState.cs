/*
 * Two model states, CollectingData (zero, the default) and ProcessingData.
 */
namespace TelreVan
{
    public enum ModelState
    {
        CollectingData,
        ProcessingData
    }
}
