/*
 * Contract for a volume profile indicator, adding to the combined indicator, level and tick
 * interfaces the settings for profile creation, single and stacked profiles, value area, layout,
 * values, statistics, TPO display and a shortcut key. Most members are read-write, but the stacked
 * arrays, ShowTotalVolume, TotalDeltaMode and AddProfileKey are get-only.
 */
namespace TelreVan
{
    public interface IVolumeProfileIndicator : IIndicator, ILevelsIndicator, ITickIndicator
    {
        int TicksPerLevel { get; set; }
        ProfileType ShowProfileType { get; set; }
        ProfileCreation ProfileCreation { get; set; }
        int CreationValue { get; set; }
        bool SessionBreak { get; set; }
        ProfileMode ProfileMode { get; set; }
        bool ScaleProfiles { get; set; }
        ProfileAccuracy ProfileAccuracy { get; set; }
        ProfilePresentation ProfilePresentation { get; set; }
        int ShowLastProfilesCount { get; set; }

        /// <summary>
        /// These get-only properties stop callers from replacing an array through the interface,
        /// but they do not stop callers from writing to the elements of an array that is returned.
        /// </summary>
        ProfileCreation[] StackedProfileCreation { get; }
        ProfileType[] StackedShowProfileType { get; }
        int[] StackedCreationValue { get; }
        ProfileMode[] StackedProfileMode { get; }
        ProfilePresentation[] StackedProfilePresentation { get; }
        LevelMode[] StackedPOCVAHVALMode { get; }
        int StackedLeftMargin { get; set; }
        int StackedRightMargin { get; set; }
        bool StackedShowLegend { get; set; }

        /// <summary>
        /// The value area percentage is a float and the two sigma settings are ints; this interface
        /// sets no range for any of them.
        /// </summary>
        float VAPercentage { get; set; }
        int Sigma1 { get; set; }
        int Sigma2 { get; set; }
        LevelMode VAHVALMode { get; set; }

        bool CustomProfileUniqueSettings { get; set; }
        ProfilePosition ProfilePosition { get; set; }
        /// <summary>
        /// Width and margin settings are floats whose scale and limits are left to the
        /// implementation.
        /// </summary>
        float ProfileWidthPercentage { get; set; }
        float ProfileDeltaWidthPercentage { get; set; }
        float StackedProfileDeltaWidthPercentage { get; set; }
        LevelMode POCMode { get; set; }
        bool ShowLadderBorder { get; set; }
        bool ShowDelta { get; set; }
        LevelsValuesMode LevelsValuesMode { get; set; }
        ValuesMode ValuesMode { get; set; }
        bool Values1KDivider { get; set; }
        bool ShowTotalVolume { get; }
        TotalDeltaMode TotalDeltaMode { get; }
        VWAPMode VWAPMode { get; set; }
        int LaddersOpacity { get; set; }
        bool ShowBorder { get; set; }
        bool ShowBackground { get; set; }

        bool StatisticShowHighLow { get; set; }
        bool StatisticShowRange { get; set; }
        bool StatisticShowPOC { get; set; }
        bool StatisticShowVAHVAL { get; set; }
        bool StatisticShowVWAP { get; set; }
        bool StatisticShowBeginEnd { get; set; }

        float ProfileRightMargin { get; set; }

        /// <summary>
        /// TPO settings are kept apart from the volume profile settings and have their own value
        /// area percentage and profile position.
        /// </summary>
        int TPOLetterPeriod { get; set; }
        bool TPOShowInitialBalance { get; set; }
        int TPOInitialBalancePeriod { get; set; }
        TPOPresentation TPOPresentation { get; set; }
        bool TPOSplit { get; set; }
        bool TPOShowPeriodOpen { get; set; }
        ProfilePosition TPOProfilePosition { get; set; }
        bool TPORotateColors { get; set; }
        float TPOMaxWidthPercentage { get; set; }
        float TPO_VAPercentage { get; set; }
        bool TPOShowPOC { get; set; }
        bool TPOShowVAHVAL { get; set; }

        /// <summary>
        /// Get-only modifier key from KeyBase: left or right Ctrl, Alt or Shift.
        /// </summary>
        KeyBase AddProfileKey { get; }
    }
}
