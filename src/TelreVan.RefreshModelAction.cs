using System;

namespace TelreVan
{
    /// <summary>
    /// Bit flags, so for example Notify | BuildModel is 5.
    /// </summary>
    [Flags]
    public enum RefreshModelAction
    {
        None = 0,
        Notify = 1,
        UpdateStatistics = 2,
        BuildModel = 4,
        ModelDataSeriesSync = 8,
        ForceRefresh = 16,
        UpdateZones = 32
    }
}
