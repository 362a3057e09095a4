/*
 * Hides volume profile settings in the property grid that have no effect under the indicator's
 * current choices. GetProperties starts from the full property list. Each block then checks one or
 * more settings, such as profile type, creation method, mode, presentation, delta display, values
 * mode and TPO colour rotation, and removes the descriptors that depend on them. The three stacked
 * profile slots repeat the same rules with the suffixes 1 to 3, and a last block covers settings
 * they share.
 */
namespace TelreVan.NT8
{
    using NinjaTrader.NinjaScript;
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Windows;

    public class VolumeProfileTypeConverter : IndicatorBaseConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attrs)
        {
            var indicator = component as mzVolumeProfile;

            // As in the core converter, the base class's answer chooses between its own list and
            // the plain type descriptor.
            PropertyDescriptorCollection properties =
                base.GetPropertiesSupported(context) ?
                    base.GetProperties(context, component, attrs) : TypeDescriptor.GetProperties(component, attrs);

            // Anything that is not an mzVolumeProfile gets the list back untouched.
            if (indicator != null && properties != null)
            {
                // These descriptors are looked up once, before any removal, and handed to Remove
                // later; the others are looked up by name at the point where they are removed.
                var pCreationValue = properties["CreationValue"];
                var pSessionBreak = properties["SessionBreak"];
                var pProfilePresentation = properties["ProfilePresentation"];
                var pShowLastProfilesCount = properties["ShowLastProfilesCount"];
                var pPositiveDeltaBrush = properties["PositiveDeltaBrush"];
                var pNegativeDeltaBrush = properties["NegativeDeltaBrush"];
                var pDeltaOpacity = properties["DeltaOpacity"];
                var pDeltaSaturation = properties["DeltaSaturation"];

                // With no profile type there is no creation method to choose, so that choice is
                // hidden.
                if (indicator.ShowProfileType == ProfileType.None)
                {
                    properties.Remove(properties["ProfileCreation"]);
                }

                // CreationValue shows only for Delta, Volume or Tick creation; any other creation,
                // including None, hides it.
                if ((indicator.ProfileCreation != ProfileCreation.Delta) &&
                    (indicator.ProfileCreation != ProfileCreation.Volume) &&
                    (indicator.ProfileCreation != ProfileCreation.Tick))
                {
                    properties.Remove(pCreationValue);
                }

                // SessionBreak follows the same three-way rule as CreationValue.
                if ((indicator.ProfileCreation != ProfileCreation.Delta) &&
                    (indicator.ProfileCreation != ProfileCreation.Volume) &&
                    (indicator.ProfileCreation != ProfileCreation.Tick))                                    
                {
                    properties.Remove(pSessionBreak);
                }

                // Without a profile mode there is nothing to present, so the presentation choice
                // is hidden.
                if (indicator.ProfileMode == ProfileMode.None)
                {
                    properties.Remove(pProfilePresentation);
                }

                // Custom and Composite creation have no count of last profiles to show; None
                // repeats in the condition and changes nothing.
                if (indicator.ProfileCreation == ProfileCreation.None ||
                    indicator.ProfileCreation == ProfileCreation.Custom ||
                    indicator.ProfileCreation == ProfileCreation.Composite ||
                    indicator.ProfileCreation == ProfileCreation.None)
                {
                    properties.Remove(pShowLastProfilesCount);
                }

                // The four delta colour settings stay if the mode is Delta or VolumeDelta, or if
                // ShowDelta is on; they go only when all three fail. For example, Volume mode with
                // ShowDelta off hides them.
                if ((indicator.ProfileMode != ProfileMode.Delta) &&
                    (indicator.ProfileMode != ProfileMode.VolumeDelta) &&
                    (indicator.ShowDelta == false))
                {
                    properties.Remove(pPositiveDeltaBrush);
                    properties.Remove(pNegativeDeltaBrush);
                    properties.Remove(pDeltaOpacity);
                    properties.Remove(pDeltaSaturation);
                }

                // With no mode, the width, scaling and ladder look settings have nothing to apply
                // to.
                if (indicator.ProfileMode == ProfileMode.None)
                {
                    properties.Remove(properties["ProfileWidthPercentage"]);
                    properties.Remove(properties["ScaleProfiles"]);
                    properties.Remove(properties["LaddersOpacity"]);
                    properties.Remove(properties["LaddersSaturation"]);
                }

                // LaddersSaturation is kept only for the Ladders presentation, so any other
                // presentation hides it too, not just a missing mode.
                if (indicator.ProfilePresentation != ProfilePresentation.Ladders)
                {
                    properties.Remove(properties["LaddersSaturation"]);
                }

                // The delta width percentage is relevant only while the delta column is shown.
                if (indicator.ShowDelta == false)
                {
                    properties.Remove(properties["ProfileDeltaWidthPercentage"]);
                }

                // With no values mode, the divider, brush and font used for the values are hidden
                // together.
                if (indicator.ValuesMode == ValuesMode.None)
                {
                    properties.Remove(properties["Values1KDivider"]);
                    properties.Remove(properties["ValuesBrush"]);
                    properties.Remove(properties["ProfileLadderValueFont"]);
                }

                // Without colour rotation, TPO brushes 2 to 6 are hidden.
                if(indicator.TPORotateColors == false)
                {
                    properties.Remove(properties["TPOBrush2"]);
                    properties.Remove(properties["TPOBrush3"]);
                    properties.Remove(properties["TPOBrush4"]);
                    properties.Remove(properties["TPOBrush5"]);
                    properties.Remove(properties["TPOBrush6"]);
                }

                // Slot 1 follows the same rule as the main profile: no type hides its creation
                // choice.
                if (indicator.StackedShowProfileType1 == ProfileType.None)
                {
                    properties.Remove(properties["StackedProfileCreation1"]);
                }

                // A stacked slot with no type, no creation, or Custom creation has no N and no
                // own look settings, so these are hidden.
                if (indicator.StackedShowProfileType1 == ProfileType.None ||
                    indicator.StackedProfileCreation1 == ProfileCreation.None ||
                    indicator.StackedProfileCreation1 == ProfileCreation.Custom)
                {
                    properties.Remove(properties["StackedCreationN1"]);
                    properties.Remove(properties["StackedProfileMode1"]);
                    properties.Remove(properties["StackedProfilePresentation1"]);
                    properties.Remove(properties["StackedPOCVAHVALMode1"]);
                    properties.Remove(properties["StackedPOCStroke1"]);
                    properties.Remove(properties["StackedVAHVALStroke1"]);
                }
                
                // StackedCreationN1 shows only for Delta, Volume or Tick creation, the same rule
                // as CreationValue above.
                if ((indicator.StackedProfileCreation1 != ProfileCreation.Delta) &&
                    (indicator.StackedProfileCreation1 != ProfileCreation.Volume) &&
                    (indicator.StackedProfileCreation1 != ProfileCreation.Tick))
                {
                    properties.Remove(properties["StackedCreationN1"]);
                }

                // Slot 2 repeats each slot 1 rule with its own settings.
                if (indicator.StackedShowProfileType2 == ProfileType.None)
                {
                    properties.Remove(properties["StackedProfileCreation2"]);
                }

                if (indicator.StackedShowProfileType2 == ProfileType.None ||
                    indicator.StackedProfileCreation2 == ProfileCreation.None ||
                    indicator.StackedProfileCreation2 == ProfileCreation.Custom)
                {
                    properties.Remove(properties["StackedCreationN2"]);
                    properties.Remove(properties["StackedProfileMode2"]);
                    properties.Remove(properties["StackedProfilePresentation2"]);
                    properties.Remove(properties["StackedPOCVAHVALMode2"]);
                    properties.Remove(properties["StackedPOCStroke2"]);
                    properties.Remove(properties["StackedVAHVALStroke2"]);
                }

                if ((indicator.StackedProfileCreation2 != ProfileCreation.Delta) &&
                    (indicator.StackedProfileCreation2 != ProfileCreation.Volume) &&
                    (indicator.StackedProfileCreation2 != ProfileCreation.Tick))
                {
                    properties.Remove(properties["StackedCreationN2"]);
                }

                // Slot 3 repeats each slot 1 rule with its own settings.
                if (indicator.StackedShowProfileType3 == ProfileType.None)
                {
                    properties.Remove(properties["StackedProfileCreation3"]);
                }

                if (indicator.StackedShowProfileType3 == ProfileType.None ||
                    indicator.StackedProfileCreation3 == ProfileCreation.None ||
                    indicator.StackedProfileCreation3 == ProfileCreation.Custom)
                {
                    properties.Remove(properties["StackedCreationN3"]);
                    properties.Remove(properties["StackedProfileMode3"]);
                    properties.Remove(properties["StackedProfilePresentation3"]);
                    properties.Remove(properties["StackedPOCVAHVALMode3"]);
                    properties.Remove(properties["StackedPOCStroke3"]);
                    properties.Remove(properties["StackedVAHVALStroke3"]);
                }

                if ((indicator.StackedProfileCreation3 != ProfileCreation.Delta) &&
                    (indicator.StackedProfileCreation3 != ProfileCreation.Volume) &&
                    (indicator.StackedProfileCreation3 != ProfileCreation.Tick))
                {
                    properties.Remove(properties["StackedCreationN3"]);
                }

                // Settings shared by the stacked profiles are hidden only when all three slots
                // have no profile type; any one active slot keeps them.
                if (indicator.StackedShowProfileType1 == ProfileType.None &&
                    indicator.StackedShowProfileType2 == ProfileType.None &&
                    indicator.StackedShowProfileType3 == ProfileType.None)
                {
                    properties.Remove(properties["StackedProfileDeltaWidthPercentage"]);
                    properties.Remove(properties["StackedLeftMargin"]);
                    properties.Remove(properties["StackedRightMargin"]);
                    properties.Remove(properties["StackedShowLegend"]);
                }

                return properties;
            }

            return properties;
        }

        /// <summary>
        /// Returning true makes the grid call GetProperties above, which is where the hiding
        /// happens.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
