/*
 * View model for the machine tab strip, linking a selected tab index to workflow switches. When
 * the UI sets SelectedIndex, the workflow chain switches to the matching workflow inside
 * busy.BeBusyWhile. When the chain raises WorkflowItemChanged, the index is updated and
 * PropertyChanged is raised without asking the chain to switch again. Show builds the TabControl
 * once, needs MainFrame to be assigned first, and then opens the properties workflow.
 */
using System.ComponentModel;
using GardeNor.Frame.Plugin.Controls;
using GardeNor.Frame.Plugin.Workflow;

namespace GardeNor.Frame.Plugin.ViewModel
{
    public class MachineTabModel : IWorkflowItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Positions 0 to 4 tie each tab index to one workflow, and both SelectedIndex and
        /// HighlightButtonAsSelected use the same mapping.
        /// </summary>
        private const int PropertiesButtonIndex = 0;
        private const int ConfigurationButtonIndex = 1;
        private const int ProgramButtonIndex = 2;
        private const int CommissioningButtonIndex = 3;
        private const int ReportButtonIndex = 4;

        public CanBeBusy Busy
        {
            get { return busy; }
        }

        private readonly CanBeBusy busy = new CanBeBusy();
        private readonly IWorkflowChain workflows;
        private IMainFrame mainFrame;
        private int selectedIndex;
        private TabControl tabControl;

        public MachineTabModel(IWorkflowChain workflows)
        {
            this.workflows = workflows;
            // Subscribing here keeps the selected tab in step with workflow switches made anywhere
            // in the chain, not only from this tab strip.
            workflows.WorkflowItemChanged += HighlightButtonAsSelected;
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }

            set
            {
                // The value is stored before switching; an index outside 0 to 4 is kept but
                // triggers no switch, and this setter raises no PropertyChanged.
                selectedIndex = value;

                switch( selectedIndex )
                {
                    case PropertiesButtonIndex:
                        MoveToProperties();
                        break;
					case ConfigurationButtonIndex:
                        MoveToConfiguration();
                        break;
                    case ProgramButtonIndex:
                        MoveToProgram();
                        break;
                    case CommissioningButtonIndex:
                        MoveToCommissioning();
                        break;
                    case ReportButtonIndex:
                        MoveToReport();
                        break;                    
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shows the workflow.
        /// </summary>
        public void Show()
        {
            SetupControls();
            // mainFrame is used here without a null check, so MainFrame must be assigned before
            // Show is called.
            mainFrame.ShowTopCenter(tabControl);
            // selectedIndex is not set here; it changes only if the chain raises
            // WorkflowItemChanged for this switch.
            MoveToProperties();
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        private void HighlightButtonAsSelected(AllWorkflows workflow)
        {
            switch( workflow )
            {
                case AllWorkflows.ProjectProperties:
                    SetIndexWithoutSwitching(PropertiesButtonIndex);
                    break;                
				case AllWorkflows.MachineConfigurationWorkflow:
                    SetIndexWithoutSwitching(ConfigurationButtonIndex);
                    break;
                case AllWorkflows.Programming:
                    SetIndexWithoutSwitching(ProgramButtonIndex);
                    break;
                case AllWorkflows.Commissioning:
                    SetIndexWithoutSwitching(CommissioningButtonIndex);
                    break;
                case AllWorkflows.Report:
                    SetIndexWithoutSwitching(ReportButtonIndex);
                    break;
                // These three workflows have no tab of their own, so the selected index stays on
                // whatever tab was last highlighted.
                case AllWorkflows.MachineConfiguration:
                    break;
                case AllWorkflows.DeviceParameterSetupScreen:
                    break;
                case AllWorkflows.NetworkParameterSetupScreen:
                    break;
            }
        }

        private void SetIndexWithoutSwitching(int index)
        {
            // Writing the field directly bypasses the SelectedIndex setter, so no SwitchTo call is
            // repeated for a workflow the chain is already on.
            selectedIndex = index;
			
			if(PropertyChanged != null)
			{
            	PropertyChanged(this, new PropertyChangedEventArgs("SelectedIndex"));
			}
        }

		private void SetupControls()
        {
            // The control is built only once and reused on later Show calls, with this model as
            // the data context of both the control and its MachineTabs.
            if( tabControl == null )
            {
                tabControl = new TabControl
                {
                    DataContext = this,
                    MachineTabs =
                    {
                        DataContext = this
                    }
                };
            }
        }

        private void MoveToReport()
        {
            // Each move runs SwitchTo inside busy.BeBusyWhile, and the Busy property exposes that
            // same CanBeBusy instance to the view.
            busy.BeBusyWhile(() => workflows.SwitchTo(AllWorkflows.Report));
        }

        private void MoveToCommissioning()
        {
            busy.BeBusyWhile(() => workflows.SwitchTo(AllWorkflows.Commissioning));
        }

        private void MoveToProgram()
        {
			busy.BeBusyWhile(() => workflows.SwitchTo(AllWorkflows.Programming));
        }

        public void MoveToProperties()
        {
			busy.BeBusyWhile(() => workflows.SwitchTo(AllWorkflows.ProjectProperties));
        }
	    
        private void MoveToConfiguration()
        {
			busy.BeBusyWhile(() => workflows.SwitchTo(AllWorkflows.MachineConfigurationWorkflow));
        }
    }
}
