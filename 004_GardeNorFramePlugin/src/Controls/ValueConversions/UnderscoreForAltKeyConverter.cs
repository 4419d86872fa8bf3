/*
 * One-way WPF converter that doubles every underscore, so the text shows underscores instead of
 * having WPF take them as access-key markers.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    /// <summary>
    /// Replaces every underscore with duble underscore, e.g. 123_456 becomes 123__456.
    /// This is needed whan string are send to controls in the user interface. 
    /// In popup menues single underscore is used to indicate the alt sequence.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class UnderscoreForAltKeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws on a non-string value, and a null value is returned as null.
            string returnText = (string)value;
            if (returnText == null)
                return null;
            returnText = returnText.Replace("_", "__");
            return returnText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No reverse conversion is done, so this always returns null.
            return null;
        }
    }
}
