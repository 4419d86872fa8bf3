using System.Windows;
using System.Windows.Controls;
using _3S.CoDeSys.Core.Commands;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.CoDeSys;
using _3S.CoDeSys;


namespace GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject
{
    /// <summary>
    /// Runs as a workflow step that shows the start control on the left, with its
    /// create-new-machine button highlighted. The centre shows a standard project wizard bound to
    /// the given CreateStandardProject model. The main frame arrives through the write-only
    /// MainFrame property and must be set before Show. Cleanup drops the wizard, and the next Show
    /// builds a new one.
    /// </summary>
    public class CreateStandardMachine : IWorkflowItem, IWorflowItemCleanup
    {
        #region Fields

        private readonly StartControl startControl;
        private StandardProjectWizard standardProjectWizard;
        readonly CreateStandardProject createStandardMachine;
        private IMainFrame mainFrameView;
        #endregion

        public CreateStandardMachine(StartControl startControl, CreateStandardProject createStandardProject)
        {
            this.startControl = startControl;
            this.createStandardMachine = createStandardProject;
        }

        #region Methods

        private void CreateControls()
        {
            // A new wizard on every Show, but its DataContext is the same project model, so
            // entered state stays with that model between shows.
            standardProjectWizard = new StandardProjectWizard { DataContext = createStandardMachine };
        }

        public void Show()
        {
            CreateControls();
            startControl.HighlightCreateNewMachineButton();
            // mainFrameView is null until MainFrame has been set, so calling Show earlier fails
            // here.
            mainFrameView.ShowLeft(startControl);
            mainFrameView.ShowCenter(standardProjectWizard);
        }

        #endregion

        #region IWorkflowItem Members

        public IMainFrame MainFrame
        {
            set { mainFrameView = value; }
        }

        #endregion

        #region IWorflowItemCleanup Members

        public void Cleanup()
        {
            // Only the wizard reference is released; the start control, project model and main
            // frame stay for a later Show.
            standardProjectWizard = null;
        }

        #endregion
    }
}
