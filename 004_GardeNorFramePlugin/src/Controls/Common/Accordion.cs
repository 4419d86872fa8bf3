/*
 * A WPF StackPanel that behaves as an accordion. When one direct Expander child is expanded, the
 * others collapse, and the expanded one's content is capped so the headers and the content fit the
 * panel's height. Handlers are attached in OnInitialized, only to the Expander children present at
 * that moment. Pressing Enter on an expander expands it the same way. Each measure pass and each
 * expansion recompute MaxHeight of the expanded expander's "ExpandSite" ContentPresenter from the
 * summed heights of the "HeaderSite" RadioButtons. If the template lacks these named parts, sizing
 * is skipped or that header counts as zero.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    /// <summary>
    /// Represents stackpanel of expanders.
    /// </summary>
    public class Accordion : StackPanel
    {
        #region Initialization

        /// <summary>
        /// Static constructor.
        /// </summary>
        static Accordion()
        {
            // Makes the panel look up a style keyed by the Accordion type instead of the
            // StackPanel default.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Accordion), new FrameworkPropertyMetadata(typeof(Accordion)));
        }

        /// <summary>
        /// See overriden member.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            
            // Children added after initialization get no Expanded or KeyDown handler and take no
            // part in collapsing.
            this.InitializeAccordion();            
        }

        #endregion

        #region Public methods
        protected void InitializeAccordion()
        {
            foreach (UIElement element in this.Children)
            {
                Expander expanderControl = element as Expander;
                if (expanderControl != null)
                {
                    expanderControl.Expanded += new RoutedEventHandler(this.selectedExpander_Expanded);
                    expanderControl.KeyDown += new KeyEventHandler(this.Handle_KeyDown);
                }
            }
        }

        /// <summary>
        ///Images sizes must follow parent size 
        ///It will modify MaxHeight of ExpandSite every time size is modified
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);

            // When the height constraint is unbounded, the subtraction in ResizeExpandedContent
            // stays infinite, so MaxHeight becomes infinite and the content is not capped.
            ResizeExpandedContent(constraint.Height);
            return size;
        }

        private void ResizeExpandedContent(double totalheight)
        {
            Expander expCollapsed = null;
            foreach (UIElement element in this.Children)
            {
                Expander expanderControl = element as Expander;
                if (expanderControl != null)
                {
                    // If several expanders are expanded, the loop keeps the last one, and only
                    // that one is resized.
                    if (expanderControl.IsExpanded)
                    {
                        expCollapsed = expanderControl;
                    }
                }
            }
            if (expCollapsed != null)
            {
                double collapsedHeight = GetTotalExpanderHeight();
                if (expCollapsed.IsExpanded)
                {
                    ContentPresenter myPresenter = expCollapsed.Template.FindName("ExpandSite", expCollapsed) as ContentPresenter;
                    if (myPresenter != null)
                    {
                        // The available content height is the total minus all header heights minus
                        // a fixed 40, with a floor of 50. For example, a total of 400 with three
                        // 30-pixel headers gives 400 - 90 - 40 = 270; a total of 150 gives 20, so
                        // 50 is used.
                        if (totalheight - collapsedHeight - 40 > 50)
                        {
                            myPresenter.MaxHeight = totalheight - collapsedHeight - 40;
                        }
                        else
                        {
                            myPresenter.MaxHeight = 50;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Collapse other expanders when expanded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectedExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // Don't handle event  from a nested expander
            if (e.OriginalSource is Expander)
                if ( ((Expander)e.OriginalSource).Parent != this && ((Expander)e.OriginalSource).Parent != null)
                    return;

            // Expanded is a routed event, so expanders nested inside an expander's content also
            // reach this handler; the check above ignores those, and sender is the direct child
            // that owns the handler.
            Expander selectedExpander = sender as Expander;

            if (selectedExpander != null)
            {
                CollapseOtherExpanders(selectedExpander);
                // Outside a measure pass the constraint is not available, so the current
                // ActualHeight serves as the total height.
                ResizeExpandedContent(this.ActualHeight);
            }
        }

        private double GetTotalExpanderHeight()
        {
            double collapsedHeight = 0;
            foreach (UIElement element in this.Children)
            {
                Expander expanderControl = element as Expander;
                if (expanderControl != null)
                {
                    RadioButton header = expanderControl.Template.FindName("HeaderSite", expanderControl) as RadioButton;
                    if (header != null)
                    {
                        // Before the first layout pass ActualHeight is 0, so the measured
                        // DesiredSize is used instead.
                        if (header.ActualHeight == 0)
                        {
                            collapsedHeight += header.DesiredSize.Height;
                        }
                        else
                        {
                            collapsedHeight += header.ActualHeight;
                        }
                    }
                }
            }
            return collapsedHeight;
        }

        private void CollapseOtherExpanders(Expander selectedExpander)
        {
            foreach (UIElement element in this.Children)
            {
                Expander expanderControl = element as Expander;
                // Only expanders that are direct children are affected; nested expanders keep
                // their state.
                if (expanderControl != null && expanderControl != selectedExpander)
                {
                    if (expanderControl.IsExpanded)
                    {
                        expanderControl.IsExpanded = false;
                    }
                }
            }
        }

        private void Handle_KeyDown(object sender, KeyEventArgs e)
        {
            // If the expander was collapsed, setting IsExpanded also raises Expanded, so
            // collapsing and resizing run twice; both steps give the same result when repeated.
            if (e.Key == Key.Return)
            {
                Expander selectedExpander = sender as Expander;
                if (selectedExpander != null)
                {
                    selectedExpander.IsExpanded = true;
                    CollapseOtherExpanders(selectedExpander);
                    ResizeExpandedContent(this.ActualHeight);
                }
            }
        }
        #endregion
    }
}
