/*
 * Picks an image pack URI for a tree header. Strings containing a backslash get the disk drive
 * image, and all other values, including null and non-strings, get the folder image. Only one-way
 * conversion is supported.
 */
using System;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    [ValueConversion(typeof (string), typeof (bool))]
    public class HeaderToImageConverter : IValueConverter
    {
        public static HeaderToImageConverter Instance = new HeaderToImageConverter();

        #region IValueConverter Members

        private const string BASE_PATH = "pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Images/";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, "C:\" yields BASE_PATH plus diskdrive.png, while "Documents" yields
            // BASE_PATH plus folder.png.
            if (value is string && (value as string).Contains(@"\"))
            {
                return BASE_PATH + @"diskdrive.png";
            }
            return BASE_PATH + @"folder.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Throws on any back-conversion, so only one-way bindings can use this converter.
            throw new NotSupportedException("Cannot convert back");
        }

        #endregion
    }
}
