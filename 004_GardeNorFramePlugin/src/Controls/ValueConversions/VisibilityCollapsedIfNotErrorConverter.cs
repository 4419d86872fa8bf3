/*
 * Turns an online state into visibility for bindings: visible only when the value is an
 * OnlineState whose IsWarningState is true, and collapsed for any other value, including null.
 * Conversion runs one way only; ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using Binding = System.Windows.Data.Binding;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    [ValueConversion(typeof(OnlineState), typeof(Visibility))]
    public class VisibilityCollapsedIfNotErrorConverter : IValueConverter
    {
        /// <summary>
        /// A shared instance, so callers need not create their own.
        /// </summary>
        public static VisibilityCollapsedIfNotErrorConverter Instance = new VisibilityCollapsedIfNotErrorConverter();
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value as OnlineState;
            if( state == null )
                return Visibility.Collapsed;

            return state.IsWarningState ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
