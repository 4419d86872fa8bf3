/*
 * Drives the application-wide mouse cursor from an attached boolean: whenever the value changes on
 * any element, the wait-cursor override is set or cleared, so the last change on any element wins.
 */
using System.Windows;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public static class WaitCursorBehaviour
    {
        public static readonly DependencyProperty ShowWaitCursorProperty =
            DependencyProperty.RegisterAttached("ShowWaitCursor", typeof(bool), typeof(WaitCursorBehaviour),
                new UIPropertyMetadata(false, new PropertyChangedCallback(ShowWaitCursorChanged)));

        private static void ShowWaitCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A non-bool or false value sets the override to null, which restores normal cursors.
            Mouse.OverrideCursor = e.NewValue is bool && (bool)e.NewValue ? Cursors.Wait : null;
        }

        public static void SetShowWaitCursor(UIElement element, bool value)
        {
            element.SetValue(ShowWaitCursorProperty, value);
        }

        public static bool GetShowWaitCursor(UIElement element)
        {
            return (bool)element.GetValue(ShowWaitCursorProperty);
        }
    }
}
