/*
 * Registers a string attached property, GroupName, with an empty-string default and static
 * accessors for use on any UIElement.
 */
using System.Windows;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public static class AccordionStyleAttachedProperty
    {
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.RegisterAttached("GroupName", typeof(string), typeof(AccordionStyleAttachedProperty),
              new UIPropertyMetadata("", GroupNameChanged));

        /// <summary>
        /// The change callback writes the new value back to the same property on the element.
        /// </summary>
        private static void GroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetGroupName((UIElement)d, (string)e.NewValue);
        }

        public static void SetGroupName(UIElement element, string value)
        {
            element.SetValue(GroupNameProperty, value);
        }

        public static string GetGroupName(UIElement element)
        {
            return (string)element.GetValue(GroupNameProperty);
        }
    }
}
