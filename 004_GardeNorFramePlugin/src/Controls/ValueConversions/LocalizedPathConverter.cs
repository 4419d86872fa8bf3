/*
 * WPF value converter that maps strings between system paths and their localized form through
 * PathTransformer, in both binding directions. Any value that is not a string, including null,
 * converts to null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
	/// <summary>
	/// Converts between a system path and a localized path
	/// </summary>
	public class LocalizedPathConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null fails the type check, so the binding gets null and no exception.
			if ( value is String )
			{
				String sourcePath = PathTransformer.SystemPathToLocatedPath(value as String);
				return sourcePath;
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ( value is String )
			{
				String sourcePath = PathTransformer.LocatedPathToSystemPath(value as String);
				return sourcePath;
			}

			return null;
		}

		#endregion
	}
}
