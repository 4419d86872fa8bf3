/*
 * Returns DoubleManagerTemplate for EthernetConnectionPort items and their subclasses, and
 * DefaultTemplate for every other item, null included; either result is null if that property was
 * never set.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.Controls.DataTemplateSelectors
{
    public class ConnectorControlDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate DoubleManagerTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EthernetConnectionPort)
            {
                return DoubleManagerTemplate;
            }
            
            return DefaultTemplate;
        }
    }
}
