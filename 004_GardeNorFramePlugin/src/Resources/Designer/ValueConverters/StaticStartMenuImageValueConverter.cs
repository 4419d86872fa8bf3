/*
 * Picks one fixed icon brush for each start-menu expander by the expander's name alone, so the
 * icon stays the same whether or not the section is expanded. The four brushes are assigned
 * through the properties, and converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Resources.Designer.ValueConverters
{
    public class StaticStartMenuImageValueConverter : IValueConverter
    {
        public DrawingBrush Browser_CreateIconBrush { get; set; }
        public DrawingBrush Browser_OpenIconBrush { get; set; }
        public DrawingBrush Browser_MachineIconBrush { get; set; }
        public DrawingBrush Browser_HelpIconBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be an Expander whose Name matches one of the four cases; any other
            // name throws InvalidOperationException that includes the name.
            string expanderName = ((Expander) value).Name;

            switch (expanderName)
            {
                case "CreateExpander":
                    return Browser_CreateIconBrush;
                case "OpenExpander":
                    return Browser_OpenIconBrush;
                case "MachineExpander":
                    return Browser_MachineIconBrush;
                case "HelpExpander":
                    return Browser_HelpIconBrush;
                default:
                    throw new InvalidOperationException("No brush could be found for " + expanderName);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
