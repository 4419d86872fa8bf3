/*
 * Converts a DateTime to text for one-way WPF bindings with the parameterless DateTime.ToString(),
 * so the current thread culture sets the format; converting back throws.
 */
using System;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    [ValueConversion(typeof(DateTime), typeof(String))]
    public class DateConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is not a DateTime.
            return ((DateTime)value).ToString();
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
