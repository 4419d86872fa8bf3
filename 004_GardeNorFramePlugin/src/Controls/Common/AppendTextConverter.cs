/*
 * One-way WPF converter that adds AppendThis after a string value, e.g. "12" with " mm" gives "12
 * mm". Null and empty strings are returned as they are, and non-string values become null through
 * the as cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    class AppendTextConverter : IValueConverter
    {
        private string appendThis = string.Empty;

        public string AppendThis
        {
            get { return appendThis; }
            set { appendThis = value; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string rawString = value as string;

            if (string.IsNullOrEmpty(rawString))
                return rawString;
            else
                return rawString + appendThis;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter; writing back from the target throws.
            throw new NotImplementedException();
        }
    }
}
