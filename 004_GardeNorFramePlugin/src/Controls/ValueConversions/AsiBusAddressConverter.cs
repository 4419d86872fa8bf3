using GardeNor.Frame.Plugin.Domain.Configuration;
using System;
using System.Windows.Data;


namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    /// <summary>
    /// Converts ASI bus addresses to and from their display format.
    /// </summary>
    [ValueConversion(typeof(int), typeof(bool))]
    public class AsiBusAddressConverter : IValueConverter
    {
        /// <summary>
        /// Shared instance so bindings can reference one converter; the class keeps no state, so
        /// sharing it is harmless.
        /// </summary>
        public static AsiBusAddressConverter Instance = new AsiBusAddressConverter();

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a string, including null, is shown as an empty string rather
            // than passed to the conversion.
            string retVal = "";
            if (value != null && value is string)
            {
                retVal = ASIAddressConversion.ConvertToASIAddressFormat(value as string);
            }

            return retVal;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Edited text goes through the reverse conversion; non-string or null input yields an
            // empty string, never null.
            string retVal = "";
            if (value != null && value is string)
            {
                retVal = ASIAddressConversion.ConvertFromASIAddressFormat(value as string);
            }

            return retVal;
        }
    }
}
