/*
 * Turns an integer count into a boolean for bindings: any positive value gives true, and zero or a
 * negative value gives false. Converting back yields 1 or 0; Instance is a shared ready-made
 * converter.
 */
namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
	#region USING STATEMENTS

	using System;
	using System.Globalization;
	using System.Windows.Data;

	#endregion

	[ValueConversion( typeof( Int32 ), typeof( Boolean ) )]
	public class ApplicationExistingConverter : IValueConverter
	{
		#region PROPERTIES

		public static ApplicationExistingConverter Instance = new ApplicationExistingConverter();

		#endregion

		#region INTERFACE IMPLEMENTATION

		#region IValueConverter

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// The value must be a boxed int, or the unboxing cast throws.
			return ( ( int ) value >0 ) ? true : false;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return ( bool ) value ? 1 : 0;
		}

		#endregion

		#endregion
	}
}
