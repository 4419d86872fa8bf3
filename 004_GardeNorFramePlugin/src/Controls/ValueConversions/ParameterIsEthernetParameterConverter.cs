/*
 * Binding converter that yields true only for a ParameterElementViewModel whose
 * IsEthernetParameter is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    class ParameterIsEthernetParameterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ParameterElementViewModel)
            {
                ParameterElementViewModel p = (ParameterElementViewModel)value;
                if (p.IsEthernetParameter)
                {
                    return true;
                }
            }
            // Null, any other type, or a non-Ethernet parameter all fall through to false.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           return null;
        }
    }
}
