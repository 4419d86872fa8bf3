/*
 * One-way WPF converter that turns a number into text with a " KB" suffix.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    [ValueConversion(typeof(long), typeof(String))]
    class LongToFileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The number is shown as given, so 2048 becomes "2048 KB".
            string fileSize = value.ToString();
            fileSize += " KB";
            return fileSize;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is unsupported and throws.
            throw new NotSupportedException();
        }
    }
}
