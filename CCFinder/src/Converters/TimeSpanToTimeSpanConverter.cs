/*
 * Computes, for a WPF multi-binding, the span between the largest and the smallest TimeSpan among
 * the bound values. Any value that is not a TimeSpan counts as zero, so the result is a
 * non-negative span.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CCFinder.Converters
{
    [ValueConversion(typeof(TimeSpan), typeof(TimeSpan))]
    public class TimeSpanToTimeSpanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // This is lazy, so it is re-evaluated by Count, Max and Min. A non-TimeSpan value
            // becomes TimeSpan.Zero and can pull the minimum down: {00:05, "x", 00:20} gives 00:20
            // - 00:00 = 00:20.
            var actValues = values.Select(e => { if (!(e is TimeSpan)) return default(TimeSpan); else return (TimeSpan)e; });
            // With zero or one value there is no span, so the result is zero.
            if (actValues.Count() < 2)
            {
                return default(TimeSpan);
            }
            else
            {
                var max = actValues.Max();
                var min = actValues.Min();
                var result = max - min;
                return result;
            }
            
        }

        /// <summary>
        /// The converter works one way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
