/*
 * Static helpers for the footprint and level code: a range filter with an open upper end, a count
 * of decimal places, trade side conversions, and a mapping from a value to an alpha or color. All
 * ValueToColor overloads reduce to the eight-argument form, which calls ValueToAlpha. Also a
 * reflection property read and array concatenation.
 */
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;

namespace TelreVan
{
    public class Helper
    {
        public static double PI = 3.141592;

        #region Methods
        /// <summary>
        /// A max of -1 means there is no upper limit; for example CheckFilter(500, 10, -1) is true.
        /// </summary>
        public static bool CheckFilter(long value, long min, long max)
        {
            return value >= min && (value <= max || max == -1);
        }

        /// <summary>
        /// Counts the characters after the current culture's separator, so trailing zeros that
        /// decimal keeps count too: 1.50m gives 2.
        /// </summary>
        public static int DecimalPlaces(decimal value)
        {
            int separatorIndex = value.ToString().IndexOf(System.Globalization.CultureInfo.CurrentCulture.
                NumberFormat.NumberDecimalSeparator);
            return separatorIndex < 0 ? 0 : value.ToString().Substring(separatorIndex + 1).Length;
        }

        public static TradeSide GetOppositeSide(TradeSide side)
        {
            // Any side other than Ask, including a third value, maps to Ask.
            return side == TradeSide.Ask ? TradeSide.Bid : TradeSide.Ask;
        }

        public static string ToBuySellString(TradeSide side)
        {
            if (side == TradeSide.Ask)
                return "Buy";
            else if (side == TradeSide.Bid)
                return "Sell";
            else
                return "";
        }

        public static Color ValueToColor(Color baseColor, double rangeMin, double rangeMax, double value, byte minVolumeAlpha, byte maxVolumeAlpha)
        {
            // Passing value as maxValue and an empty extreme color means values at or above
            // rangeMax keep maxVolumeAlpha and the base color.
            return ValueToColor(baseColor, System.Drawing.Color.Empty, rangeMin, rangeMax, value, value, minVolumeAlpha, maxVolumeAlpha);
        }

        public static Color ValueToColor(Color baseColor, double rangeMin, double rangeMax, double value)
        {
            // Default alpha range is 110 to 255.
            return ValueToColor(baseColor, rangeMin, rangeMax, value, 110, 255);
        }

        public static Color ValueToColor(Color baseColor, Color extremeColor, double rangeMin, double rangeMax, double value, double maxValue, byte minVolumeAlpha, byte maxVolumeAlpha)
        {
            bool extreme;
            byte alpha = ValueToAlpha(rangeMin, rangeMax, value, maxValue, minVolumeAlpha, maxVolumeAlpha, out extreme);

            Color color = baseColor;
            // The extreme color replaces the base color only when value reached rangeMax and a
            // non-empty color was given.
            if (extreme && extremeColor != System.Drawing.Color.Empty)
                color = extremeColor;

            return System.Drawing.Color.FromArgb(alpha, color);
        }

        /// <summary>
        /// Below rangeMin the result is the minimum alpha; when rangeMax is 0 or less it is the
        /// maximum. Example with alphas 30 to 240, range 0 to 11, value 5: t = 5/10 = 0.5, so alpha
        /// is 135.
        /// </summary>
        public static byte ValueToAlpha(double rangeMin, double rangeMax, double value, double maxValue, byte minVolumeAlpha, byte maxVolumeAlpha, out bool extreme)
        {
            byte alpha = maxVolumeAlpha;

            extreme = false;
            if (value >= rangeMin)
            {
                if (rangeMax > 0)
                {
                    // Widens a narrow range so the divisor below is at least 1; for example range
                    // 5 to 6 becomes 4 to 6.
                    if (rangeMax - rangeMin < 2)
                        rangeMin = rangeMax - 2;

                    double t;
                    if (value < rangeMax)
                    {
                        t = ((value - rangeMin) / (rangeMax - rangeMin - 1));
                        alpha = (byte)Math.Round(minVolumeAlpha + ((maxVolumeAlpha - minVolumeAlpha) * Math.Min(1, t)));
                    }
                    else
                    {
                        extreme = true;
                        // A value at or above maxValue keeps the maximum alpha. Example: rangeMax
                        // 11, maxValue 21, value 16 gives t = 5/9 and an alpha of 147.
                        if (maxValue > value)
                        {
                            // When maxValue is no more than 1 above rangeMax, t is 0 and the
                            // minimum alpha is used.
                            t = (maxValue - rangeMax) > 1 ? ((value - rangeMax) / (maxValue - rangeMax - 1)) : 0;
                            alpha = (byte)Math.Round(minVolumeAlpha + ((maxVolumeAlpha - minVolumeAlpha) * Math.Min(1, t)));
                        }
                    }
                }
            }
            else alpha = minVolumeAlpha;

            return alpha;
        }

        /// <summary>
        /// Looks up the property on T, not on the runtime type of instance; a missing property gives
        /// null.
        /// </summary>
        public static object GetPropertyValue<T>(object instance, string PropertyName)
        {
            var property = typeof(T).GetProperty(PropertyName);
            if (property != null)
                return property.GetValue(instance);
            else
                return null;
        }

        public static T[] ConcatArrays<T>(params T[][] arrays)
        {
            // The arrays are copied in argument order; a null inner array throws when its Length
            // is read.
            var result = new T[arrays.Sum(a => a.Length)];
            int offset = 0;
            for (int x = 0; x < arrays.Length; x++)
            {
                arrays[x].CopyTo(result, offset);
                offset += arrays[x].Length;
            }
            return result;
        }
        #endregion
    }
}
