/*
 * WPF value converter that yields true only when the bound value is a non-generic ICollection with
 * at least one element, and false otherwise. Null also yields false, and converting back always
 * yields null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    class CollectionNotEmptyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is only an IEnumerable, or a generic collection type that does not also
            // implement ICollection, fails this test and gives false.
            if (value is ICollection)
            {
                if (((ICollection)value).Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
