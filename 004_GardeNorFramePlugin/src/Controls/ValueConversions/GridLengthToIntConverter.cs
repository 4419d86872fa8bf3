/*
 * Value converter that turns any number into a pixel GridLength and back. ConvertBack truncates
 * toward zero, so a length of 120.8 becomes 120.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
	[ValueConversion(typeof(GridLength), typeof(Int32))]
	public class GridLengthToIntConverter : IValueConverter
	{
	    
	    public static GridLengthToIntConverter Instance = new GridLengthToIntConverter();
	    
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			return new GridLength(System.Convert.ToDouble(value));
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			return (int) ((GridLength) value).Value;
		}
	}
}
