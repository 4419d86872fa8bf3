using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    /// <summary>
    /// resizes a RowDefinition to small height if expander collapse
    /// and restores last defined height if expanded
    /// </summary>
    public class ExpandableRowResizer
    {
        private readonly RowDefinition row;
        private double restoreHeight;

        /// <summary>
        /// Keeps the row height in step with the expander: a small fixed height when collapsed, the
        /// last real height when expanded.
        /// </summary>
        public ExpandableRowResizer(Expander expander, RowDefinition row)
        {
            this.row = row;
            expander.Collapsed += expander_Collapsed;
            expander.Expanded += expander_Expanded;
        }

        //bugfix for expanding visual issue (height of row is stored and WON'T be changed after collapse)
        private void expander_Expanded(object sender, RoutedEventArgs e)
        {
            //work around to tunnel explicit on external expander (nested expander (RadioGroup) will trigger this routed event twice)
            if (e.Source != sender) return;
            Expander expander = sender as Expander;
            if (expander != null)
            {
                // Nothing is restored before the first collapse, because restoreHeight is still
                // zero.
                if (restoreHeight > 0) row.Height = new GridLength(restoreHeight);
            }
        }

        private void expander_Collapsed(object sender, RoutedEventArgs e)
        {
            //work around to tunnel explicit on external expander (nested expander (RadioGroup) will trigger this routed event twice)
            if (e.Source != sender) return;
            Expander expander = sender as Expander;
            if (expander != null)
            {
                // ActualHeight is taken before the row shrinks, so the height on screen is kept,
                // not the declared star or auto height.
                restoreHeight = row.ActualHeight;
                //15 = expander header height
                row.Height = new GridLength(15);
            }
        }
    }
}
