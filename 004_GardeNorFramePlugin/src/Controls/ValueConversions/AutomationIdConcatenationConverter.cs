/*
 * One-way converter that appends AppendString to the bound value's string form; for example, 5
 * with "_Btn" gives "5_Btn". ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    public class AutomationIdConcatenationConverter : IValueConverter
    {
        public string AppendString {get; set;}

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null AppendString concatenates as empty, leaving just the value's text.
            return value.ToString() + AppendString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
