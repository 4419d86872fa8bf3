/*
 * Picks the icon brush for a start-menu expander from the expander's name and whether it is open,
 * so the icon can switch to a selected variant while the section is expanded. The eight brushes
 * are assigned from outside through the properties, and the converter only hands back one of them.
 * Converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Resources.Designer.ValueConverters
{
    public class StartMenuImageValueConverter : IValueConverter
    {
        public DrawingBrush Browser_CreateIconBrush { get; set; }
        public DrawingBrush Browser_CreateIconSelectedBrush { get; set; }
        public DrawingBrush Browser_OpenIconBrush { get; set; }
        public DrawingBrush Browser_OpenIconSelectedBrush { get; set; }
        public DrawingBrush Browser_MachineIconBrush { get; set; }
        public DrawingBrush Browser_MachineIconSelectedBrush { get; set; }
        public DrawingBrush Browser_HelpIconBrush { get; set; }
        public DrawingBrush Browser_HelpIconSelectedBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The key is the name with the boolean's text appended, e.g. an expanded expander
            // named OpenExpander gives OpenExpanderTrue. A value that is not an Expander fails the
            // cast with InvalidCastException, and a null value throws NullReferenceException on
            // Name.
            string expanderName = ((Expander) value).Name + ((Expander) value).IsExpanded;

            switch (expanderName)
            {
                case "CreateExpanderFalse":
                    return Browser_CreateIconBrush;
                case "CreateExpanderTrue":
                    return Browser_CreateIconSelectedBrush;
                case "OpenExpanderFalse":
                    return Browser_OpenIconBrush;
                case "OpenExpanderTrue":
                    return Browser_OpenIconSelectedBrush;
                case "MachineExpanderFalse":
                    return Browser_MachineIconBrush;
                case "MachineExpanderTrue":
                    return Browser_MachineIconSelectedBrush;
                case "HelpExpanderFalse":
                    return Browser_HelpIconBrush;
                case "HelpExpanderTrue":
                    return Browser_HelpIconSelectedBrush;
                // Any other name, including a renamed expander, throws rather than returning null.
                // A brush property that was never set returns null for a known name.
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
