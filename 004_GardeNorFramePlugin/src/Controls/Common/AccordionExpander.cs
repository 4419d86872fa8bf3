/*
 * Expander that, once initialized, executes the EnhancedAccordion initialization command and
 * passes itself both as parameter and as target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public class AccordionExpander : Expander
    {
        public AccordionExpander()
        {
            Initialized += AccordionExpander_Initialized;
        }

        private void AccordionExpander_Initialized(object sender, EventArgs e)
        {
            EnhancedAccordion.ExpanderInitializedCommand.Execute
                (this, this);
        }
    }
}
