/*
 * Shrinks a grid column to a narrow fixed width when an expander collapses, and gives it back its
 * earlier width when the expander expands again. The width seen at collapse is kept in
 * restoreWidth, so expanding only restores a width after a collapse has happened.
 */
using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public class ExpandableColumnResizer
    {
        private const double RESTORE_WIDTH_VALUE = 15;
        private readonly ColumnDefinition column;
        /// <summary>
        /// Starts at 0, so an expand before any collapse leaves the column width unchanged.
        /// </summary>
        private double restoreWidth;

        public ExpandableColumnResizer(Expander expander, ColumnDefinition column)
        {
            this.column = column;
            expander.Collapsed += expander_Collapsed;
            expander.Expanded += expander_Expanded;
        }

        void expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded and Collapsed are routed events, so the events of nested expanders bubble
            // up to here; only the subscribed expander's own events are handled.
            if (e.Source != sender)
                return;

            var expander = sender as Expander;
            if (expander != null)
            {
                // restore old width
                if (restoreWidth > 0.0)
                    column.Width = new GridLength(restoreWidth);
            }
        }

        void expander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (e.Source != sender)
                return;

            var expander = sender as Expander;
            if (expander != null)
            {
                // old width
                restoreWidth = column.ActualWidth;

                // set to a small default width
                column.Width = new GridLength(RESTORE_WIDTH_VALUE);
            }
        }
    }
}
