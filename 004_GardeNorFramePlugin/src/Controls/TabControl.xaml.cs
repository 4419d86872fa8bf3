/*
 * Wraps a WPF tab control and, on each tab switch, hands the newly selected tab item to the help
 * provider so the context help topic follows the visible page.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain.Help;

namespace GardeNor.Frame.Plugin.Controls
{
    /// <summary>
    /// Interaction logic for TabControl.xaml
    /// </summary>
    public partial class TabControl : UserControl
    {
        public TabControl()
        {
            InitializeComponent();
        }
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selections that add several items or a non-DependencyObject, such as items
            // bubbling up from nested selectors.
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is DependencyObject)
            {
                OnlineHelpProvider.SetTopParentHelpTopic(e.AddedItems[0] as DependencyObject);
            }
        }
    }
}
