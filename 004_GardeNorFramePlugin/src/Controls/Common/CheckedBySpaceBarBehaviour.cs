/*
 * Attached properties that let a UI element toggle a boolean with the space bar. Setting
 * RegisterWithSpaceBar to true hooks the element's KeyUp event. Each release of the Space key then
 * flips the element's attached IsChecked value and marks the event handled. IsChecked binds
 * two-way by default, so each flip reaches the bound source without TwoWay being written in the
 * binding.
 */
using System.Windows;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public static class CheckedBySpaceBarBehaviour
    {
        public static readonly DependencyProperty RegisterWithSpaceBarProperty
            = DependencyProperty.RegisterAttached(
                "RegisterWithSpaceBar",
                typeof(bool),
                typeof(CheckedBySpaceBarBehaviour),
                new UIPropertyMetadata(
                    false,
                    RegisterWithSpaceBarChanged)
            );

        public static readonly DependencyProperty IsCheckedProperty
            = DependencyProperty.RegisterAttached(
                "IsChecked",
                typeof(bool),
                typeof(CheckedBySpaceBarBehaviour),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Runs whenever the attached value changes, including a change back to false, and each run
        /// removes the KeyUp handler and attaches it again only when the new value is true.
        /// </summary>
        private static void RegisterWithSpaceBarChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var element = d as IInputElement;
            // Objects that are not an IInputElement are ignored, so setting the property on them
            // has no effect.
            if (element != null)
            {
                // Removing first means repeated true assignments never subscribe the handler
                // twice, and removing a handler that was never added does nothing.
                element.KeyUp -= element_KeyUp;
                if ((bool)e.NewValue)
                {
                    element.KeyUp += element_KeyUp;
                }
            }
        }

        public static void SetRegisterWithSpaceBar(UIElement element, bool value)
        {
        }

        private static void element_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                var element = (UIElement)sender;

                // Reads the current attached value and writes its inverse; for example, false
                // becomes true, and a second Space release turns it back to false.
                SetIsChecked(element, !GetIsChecked(element));
                // Marking the event handled stops the KeyUp from being treated as unhandled by
                // handlers further along the route.
                e.Handled = true;
            }
        }

        public static void SetIsChecked(UIElement element, bool value)
        {
            element.SetValue(IsCheckedProperty, value);
        }

        public static bool GetIsChecked(UIElement element)
        {
            return (bool)element.GetValue(IsCheckedProperty);
        }
    }
}
