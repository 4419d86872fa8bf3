using System;
using System.Globalization;
using System.Windows.Data;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    /// <summary>
    /// Passes a <see cref="DeviceTypes"/> value on, mapping non-positive values to NonCoDeSys_Device
    /// </summary>
    class DeviceTypeConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // check if the value is an Enum DeviceTypes
            if (value is DeviceTypes)
            {
                int numericAlue = (int)((DeviceTypes)value);
                // Zero and negative values are all shown as NonCoDeSys_Device.
                if (numericAlue <= 0)
                {
                    return DeviceTypes.NonCoDeSys_Device;
                }
                return (DeviceTypes)value;
            }
            // Values that are not DeviceTypes give null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back is not supported; it always returns null.
            return null;
        }

        #endregion
    }
}
