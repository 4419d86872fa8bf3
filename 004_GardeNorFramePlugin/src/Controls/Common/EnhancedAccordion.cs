/*
 * StackPanel that keeps at most one registered expander open and gives it the leftover height. An
 * expander joins by executing ExpanderInitializedCommand with itself as the parameter. The command
 * routes up to the nearest accordion, which registers only AccordionExpander instances and listens
 * to their Expanded and KeyDown events. When one opens by click or Return, the others collapse.
 * The open one's content MaxHeight becomes the panel height minus all header heights and a 40
 * margin, with 50 as the floor. Measuring repeats this sizing using the measure constraint.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    /// <summary>
    /// Contains Expanders or LinkHeaders that are expandable
    /// and own the space of their expansion.
    /// </summary>
    public class EnhancedAccordion : StackPanel
    {
        private static readonly System.Windows.Input.RoutedUICommand expanderInitializedCommand
            = new System.Windows.Input.RoutedUICommand("ExpanderInitialized", "ExpanderInitialized",
                                                       typeof(EnhancedAccordion));

        public static RoutedUICommand ExpanderInitializedCommand
        {
            get
            {
                return expanderInitializedCommand;
            }
        }

        /// <summary>
        /// Registration order decides which expander FindSelectedExpander returns if several are
        /// open.
        /// </summary>
        List<Expander> registeredExpanders = new List<Expander>();

        public EnhancedAccordion()
        {
            // The binding sits on the panel, so the routed command raised by a child expander
            // reaches it as it bubbles up.
            var cb = new CommandBinding(ExpanderInitializedCommand, commandBinding_Executed, commandBinding_CanExecute);
            CommandBindings.Add(cb);
        }

        void commandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            // ContinueRouting lets the CanExecute query also travel on to ancestor elements.
            e.ContinueRouting = true;
        }

        void commandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is AccordionExpander)
            {
                registeredExpanders.Add(e.Parameter as Expander);
                RegisterForExpanderEvents(e.Parameter as Expander);
            }
            // Marking the command handled stops it routing further, so an outer accordion does not
            // also register an expander that belongs to an inner one.
            e.Handled = true;
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            System.Windows.Size result = base.MeasureOverride(constraint);
            // Runs after the base measure, so header DesiredSize values are current when they are
            // summed.
            ResizeExpandedContent(constraint.Height);
            return result;
        }

        private void ResizeExpandedContent(double totalheight)
        {
            Expander expander = FindSelectedExpander();

            if (expander != null)
            {
                // Includes the header of the open expander itself.
                double totalLinkHeaderHeight = GetTotalExpanderHeight();
                if (expander.IsExpanded)
                {
                    if (expander.Template.FindName("ExpandSite", expander) is ContentPresenter expanderContent)
                    {
                        // Example: height 400 and three 30-pixel headers give 400 - 90 - 40 = 270,
                        // which is used. Height 150 gives 20, so the floor of 50 is used instead.
                        if (totalheight - totalLinkHeaderHeight - 40 > 50)
                        {
                            expanderContent.MaxHeight = totalheight - totalLinkHeaderHeight - 40;
                        }
                        else //prevent negative heigth issues
                        {
                            expanderContent.MaxHeight = 50;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first open expander in registration order, or null if all are collapsed.
        /// </summary>
        private Expander FindSelectedExpander()
        {
            Expander selectedExpander = null;

            foreach (Expander registeredExpander in registeredExpanders)
            {
                if (registeredExpander.IsExpanded)
                {
                    selectedExpander = registeredExpander;
                    break;
                }
            }

            return selectedExpander;
        }

        private void RegisterForExpanderEvents(Expander expander)
        {
            if (expander != null)
            {
                //Listen to expanded events to get selected expander
                expander.Expanded += selectedExpander_Expanded;
                expander.KeyDown += Handle_KeyDown;
            }
        }

        private void selectedExpander_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            //This code prevents handling Expanded events issued by ancestor accordions! (We are just interested in our children)
            if (e.OriginalSource is Expander)
            {
                // Expanded bubbles, so nested expanders inside a registered one also raise it
                // here; those whose Parent is another element are ignored, while a null Parent
                // still passes.
                if (((Expander)e.OriginalSource).Parent != this && ((Expander)e.OriginalSource).Parent != null)
                    return;
            }

            if (sender is Expander selectedExpander)
            {
                CollapseOtherExpanders(selectedExpander);
                // Uses ActualHeight here, while measuring passes the measure constraint.
                ResizeExpandedContent(ActualHeight);
            }
        }

        private double GetTotalExpanderHeight()
        {
            double totalExpanderHeight = 0;

            foreach (Expander expander in registeredExpanders)
            {
                totalExpanderHeight += GetExpanderHeight(expander);
            }

            return totalExpanderHeight;
        }

        private double GetExpanderHeight(Expander expander)
        {
            double headerHeight = 0;

            if (expander != null)
            {
                // The header counts only if the template's HeaderSite part is a RadioButton;
                // otherwise it adds 0.
                if (expander.Template.FindName("HeaderSite", expander) is RadioButton linkHeader)
                {
                    // ActualHeight is 0 before the first layout pass, so the measured DesiredSize
                    // is used then.
                    if (linkHeader.ActualHeight == 0)
                    {
                        headerHeight = linkHeader.DesiredSize.Height;
                    }
                    else
                    {
                        headerHeight = linkHeader.ActualHeight;
                    }
                }
            }
            return headerHeight;
        }

        private void CollapseOtherExpanders(Expander selectedExpander)
        {
            foreach (Expander expander in registeredExpanders)
            {
                if (expander != selectedExpander)
                {
                    expander.IsExpanded = false;
                }
            }
        }

        private void Handle_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender is Expander)
                {
                    //Expand the focused linkheader
                    if (sender is Expander expander)
                    {
                        // If the expander was collapsed, this also raises Expanded, which runs the
                        // same steps; the explicit calls also cover one that was already open.
                        expander.IsExpanded = true;
                        CollapseOtherExpanders(expander);
                        ResizeExpandedContent(ActualHeight);
                    }
                }
            }
        }
    }
}
