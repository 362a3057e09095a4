/*
 * Hides settings in the property grid that have no effect under the indicator's current switches:
 * StartTime and StopTime show only while the working time filter is on, and MaximalRenderMs only
 * while render optimization is on.
 */
namespace TelreVan.NT8
{
    using NinjaTrader.NinjaScript;
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Windows;

    public class CoreIndicatorTypeConverter : IndicatorBaseConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attrs)
        {
            var indicator = component as CoreIndicator;

            // The base class's own GetPropertiesSupported picks the source here, not the override
            // below; when it says no, the plain type descriptor lists the component's properties.
            PropertyDescriptorCollection properties =
                base.GetPropertiesSupported(context) ?
                    base.GetProperties(context, component, attrs) : TypeDescriptor.GetProperties(component, attrs);

            // A component that is not a CoreIndicator gets the full list back unchanged.
            if (indicator != null && properties != null)
            {
                if (!indicator.WorkingTimeFilter)
                {
                    properties.Remove(properties["StartTime"]);
                    properties.Remove(properties["StopTime"]);
                }

                if (!indicator.OptimizeRenderPerformance)
                {
                    properties.Remove(properties["MaximalRenderMs"]);
                }
                
                return properties;
            }

            return properties;
        }

        /// <summary>
        /// Returning true is what makes the property grid call GetProperties above, so settings can
        /// be hidden at all.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
