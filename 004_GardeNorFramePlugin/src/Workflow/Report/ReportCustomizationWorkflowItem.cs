using GardeNor.Frame.Plugin.Controls.Report;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Report;
using GardeNor.Frame.Plugin.ViewModel.Report;

namespace GardeNor.Frame.Plugin.Workflow.Report
{
    /// <summary>
    /// Report Customization Worflow item
    /// </summary>
    public class ReportCustomizationWorkflowItem : IWorkflowItem, IWorflowItemCleanup
    {
        /// <summary>
        /// GardeNor Project
        /// </summary>
        private readonly IProject project;
        /// <summary>
        /// WPF control for ReportCustomizationControl
        /// </summary>
        private ReportCustomizationControl customizationControl;
        /// <summary>
        /// Gui for Report Customization
        /// </summary>
        private IMainFrame mainFrame;

        /// <summary>
        /// Initializes a new instance of the ReportCustomizationWorkflowItem class
        /// </summary>
        /// <param name="project">GardeNor Project</param>
        public ReportCustomizationWorkflowItem(IProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Shows the report customization control in the main frame
        /// </summary>
        public void Show()
        {
            this.Initialize();

            this.MainFrame.IsRightHandPanelVisible = false;
            this.MainFrame.ShowCenter(this.customizationControl);
        }

        /// <summary>
        /// Gets or sets the main frame
        /// </summary>
        public IMainFrame MainFrame { get => this.mainFrame; set => this.mainFrame = value; }

        /// <summary>
        /// initializes the controls that are used in this workflow
        /// </summary>
        private void Initialize()
        {
            // A single file-handling instance is shared by the properties store and the picture
            // service, so both work on the same auxiliary files.
            AuxiliaryFileHandling auxiliaryFileHandling = new AuxiliaryFileHandling();
            PreviewPagePrinter pagePrinter = new PreviewPagePrinter(this.project, new PageSettingsService());

            ReportCustomizationModel customizationModel = new ReportCustomizationModel(this.project, new AuxiliaryProperties(auxiliaryFileHandling, ReportCustomizationModel.KEY_FOR_AUXILIARY_PROPERTIES), new AuxiliaryPictureService(auxiliaryFileHandling, new FileSelectorDialog()), pagePrinter);
            this.customizationControl = new ReportCustomizationControl() { DataContext = customizationModel };
        }

        /// <summary>
        /// Cleanup the customization control
        /// </summary>
        public void Cleanup()
        {
            if (this.customizationControl != null)
            {
                this.customizationControl.Dispose();
            }
        }
    }
}
