/*
 * Shows and edits information about the primary project. The constructor captures the primary
 * project and builds one InformationModel, which every control uses as its DataContext or Model.
 * Show places the selection list on the left and the information panel on the right, fills the
 * centre according to the view the selection reports, and reloads the configuration image. It also
 * subscribes to project close so the start workflow returns. Cleanup undoes that subscription and
 * closes the text editor, while Dispose releases the model.
 */
using System;
using log4net;
using GardeNor.Frame.Plugin.Controls.Properties;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.ViewModel.Properties;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.Properties
{
    public class ProjectProperties : IWorkflowItem, IProjectPropertiesSelection, IWorflowItemCleanup, IDisposable
    {
        private readonly IProjectService projectService;

        private IMainFrame mainFrame;

        /// <summary>
        /// Captured once in the constructor; a different primary project opened later is not picked
        /// up by this instance.
        /// </summary>
        private readonly IProject project;

        private readonly InformationModel informationModel;

        private readonly MachinePropertiesSelectionControl machinePropertiesSelectionControl;
        private readonly ProjectInfoControl projectInfoControl;
        private readonly InformationControl informationControl;
        private readonly CustomerImageControl customerImageControl;
        private readonly IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen;
        private readonly CustomerInformationControl customerInformationControl;
        private IMachinePropertiesSelection propertiesSelection;

        public ProjectProperties(IProjectService projectService, IProjectInformationService projectInformationService, IWorkflowBeforeProjectIsOpen workflowBeforeProjectIsOpen)
        {
            this.projectService = projectService;
            project = projectService.PrimaryProject;
            this.workflowBeforeProjectIsOpen = workflowBeforeProjectIsOpen;

            informationModel = new InformationModel(projectService, projectInformationService);
            informationModel.SetProjectInformation(new ProjectInformation(project, projectInformationService), project.Name);

            // The control receives this instance so its choices can call ShowGeneral,
            // ShowDescription or ShowCustomInformation. It is then also registered as the source
            // of the selected view.
            machinePropertiesSelectionControl = new MachinePropertiesSelectionControl(this){DataContext = informationModel};
            SetMachinePropertiesSelection(machinePropertiesSelectionControl);
            projectInfoControl = new ProjectInfoControl();
            projectInfoControl.DataContext = informationModel;

            // NaN width and height let WPF size the control to its content.
            customerImageControl = new CustomerImageControl(){Width = double.NaN, Height = double.NaN};
            customerImageControl.DataContext = informationModel;

            customerInformationControl = new CustomerInformationControl(){Width = double.NaN, Height = double.NaN};
            customerInformationControl.DataContext = informationModel;

            informationControl = new InformationControl();
            informationControl.Model = informationModel;
        }

        public void Show()
        {
            mainFrame.ShowLeft(machinePropertiesSelectionControl);
            mainFrame.ShowRight(informationControl);
            // The default branch covers General and any other value, so the centre panel is never
            // left empty.
            switch (propertiesSelection.SelectedView())
            {
                case MachinePropertiesSelected.Description:
                    ShowDescription();
                    break;
                case MachinePropertiesSelected.CustomInformation:
                    ShowCustomInformation();
                    break;
                default:
                    ShowGeneral();
                    break;
            }

            informationModel.ReloadConfigurationImage();
            // Every Show adds another handler and Cleanup removes only one, so Show and Cleanup
            // must be paired; otherwise ShowStart runs once for each unmatched Show.
            projectService.AfterPrimaryProjectClosed += projectService_AfterPrimaryProjectClosed;
        }

        private void projectService_AfterPrimaryProjectClosed()
        {
            workflowBeforeProjectIsOpen.ShowStart();
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        public void ShowGeneral()
        {
            mainFrame.ShowCenter(projectInfoControl);
        }

        public void ShowDescription()
        {
            mainFrame.ShowCenter(customerImageControl);
        }

        public void ShowCustomInformation()
        {
            mainFrame.ShowCenter(customerInformationControl);
        }

        public void Cleanup()
        {
            projectService.AfterPrimaryProjectClosed -= projectService_AfterPrimaryProjectClosed;
            // Close editor for Textual Editor
            projectInfoControl.CloseEditor();
        }

        /// <summary>
        /// Public so that another selection source can replace the control set in the constructor;
        /// Show reads whichever was set last.
        /// </summary>
        public void SetMachinePropertiesSelection(IMachinePropertiesSelection propertiesSelection)
        {
            this.propertiesSelection = propertiesSelection;
        }
        
        public void Dispose()
        {
            if (informationModel != null)
                informationModel.Dispose();
        }
    }
}
