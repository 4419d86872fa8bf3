/*
 * Turns a device type into a bool for WPF bindings. It gives true for PLC, SoftMotionPLC and HMI,
 * and false for every other type, for null and for any value that is not a DeviceTypes. Converting
 * back always yields null, so only one-way bindings work.
 */
#region Using directives

using System;
using System.Globalization;
using System.Windows.Data;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

#endregion
 
namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    public class DeviceTypeIsPLCOrSoftMotionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
		    if (value is DeviceTypes)
            {
                DeviceTypes deviceType = (DeviceTypes)value;
                return deviceType == DeviceTypes.PLC || deviceType == DeviceTypes.SoftMotionPLC || deviceType == DeviceTypes.HMI;
            }
            else
            {
                return false;
            }
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
