using System;

namespace TelreVan
{
    /// <summary>
    /// Bit flags. Value 2 is unused, so for example Notify | BuildModel is 5.
    /// </summary>
    [Flags]
    public enum RefreshModelAction
    {
        None = 0,
        Notify = 1,
        BuildModel = 4,
        ModelDataSeriesSync = 8,
        ForceRefresh = 16
    }
}
