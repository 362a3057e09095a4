/*
 * Holds two UI helpers. The first is a type converter for the mzBigTrade indicator that hides
 * property-grid entries depending on the indicator's current order type, iceberg algorithm and
 * marker type. The second is a XAML markup extension that turns an enum's values into value/name
 * pairs for use as item sources. Property names are looked up by key in StringTable.Messages.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace TelreVan.NT8
{
    /// <summary>
    /// Because the set of removed entries is recomputed on every GetProperties call, changing one
    /// of the switching settings changes which properties are listed the next time the grid asks.
    /// </summary>
    public class BigTradeTypeConverter : CoreIndicatorTypeConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attrs)
        {
            // Call the base class implementation
            var indicator = component as mzBigTrade;
            // The base converter's list is used when it supports properties for this context;
            // otherwise the component's own properties, filtered by attrs, are used.
            var res = base.GetPropertiesSupported(context) ? base.GetProperties(context, component, attrs) : TypeDescriptor.GetProperties(component, attrs);

            // If the component is not an mzBigTrade, the list is returned unchanged.
            if (indicator != null && res != null)
            {
                // Market and MarketLimit each hide a different pair of entries, and any other
                // order type hides neither pair.
                if (indicator.OrderType == OrderFlowOrderType.Market)
                {
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(76)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(120)]);
                }
                else if (indicator.OrderType == OrderFlowOrderType.MarketLimit)
                {
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(164)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(208)]);
                }

                // Every iceberg algorithm except Fuzzy hides one entry.
                if (indicator.IcebergAlgo != IcebergAlgo.Fuzzy)
                {
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(252)]);
                }

                // default(TradeMarkerType) is the enum's zero value. In that case eight marker
                // entries are hidden.
                if (indicator.MarkerType == default(TradeMarkerType))
                {
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(448)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(480)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(572)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(602)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(646)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(678)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(724)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(770)]);
                }
                else
                {
                    // For any non-default marker, five entries are hidden. Bar then hides three
                    // more, two of which are also hidden in the default case, and every other
                    // marker hides one.
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(286)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(316)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(348)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(378)]);
                    res.Remove(res[StringTable.Messages.Hus9GvbjwV(408)]);

                    if (indicator.MarkerType == TradeMarkerType.Bar)
                    {
                        res.Remove(res[StringTable.Messages.Hus9GvbjwV(448)]);
                        res.Remove(res[StringTable.Messages.Hus9GvbjwV(480)]);
                        res.Remove(res[StringTable.Messages.Hus9GvbjwV(512)]);
                    }
                    else
                    {
                        res.Remove(res[StringTable.Messages.Hus9GvbjwV(544)]);
                    }
                }
            }
            return res;
        }
    }
    // Converter class for creating collections for enums to use as item sources in UI elements
    public class EnumToItemsSource : MarkupExtension
    {
        private readonly Type _type;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Each value is unboxed to int and paired with its name, so an enum { A = 0, B = 1 }
            // yields { Value = 0, DisplayName = "A" } and { Value = 1, DisplayName = "B" }.
            return Enum.GetValues(_type).Cast<object>().Select(e => new { Value = (int)e, DisplayName = e.ToString() });
        }

    }
}
