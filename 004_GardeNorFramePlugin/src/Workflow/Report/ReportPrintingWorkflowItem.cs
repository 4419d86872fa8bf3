/*
 * Workflow step that shows a printable report for a project. Each Show rebuilds the whole report:
 * a fresh ReportProject with reloaded children, a content control bound to it, and an information
 * panel. Changes in the content control's selection are routed to the information model. Dispose
 * removes that handler and needs Show to have run first. MainFrame must be set before Show.
 */
using System;
using GardeNor.Frame.Plugin.Controls.Report;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Report;
using GardeNor.Frame.Plugin.ViewModel.Report;

namespace GardeNor.Frame.Plugin.Workflow.Report
{
    public class ReportPrintingWorkflowItem : IWorkflowItem, IDisposable
    {
        private readonly IProject project;
        private ReportContentControl reportContentControl;
        private ReportInformationControl reportInformationControl;
        private ReportInformationModel reportInformationModel;
        private IMainFrame mv;

        public ReportPrintingWorkflowItem(IProject project)
        {
            this.project = project;
        }

        public void Show()
        {
            Initialize();
            MainFrame.IsRightHandPanelVisible = true;
            MainFrame.ShowCenter(reportContentControl);
            MainFrame.ShowRight(reportInformationControl);
        }

        private void Initialize()
        {
            var reportProject = new ReportProject(project);
            // Children are reloaded here so the report reflects the project's current state each
            // time it is shown.
            reportProject.ReloadChildren();

            reportContentControl = new ReportContentControl();
            ReportContentModel reportContentModel = new ReportContentModel(reportProject, reportContentControl);

            reportInformationModel = new ReportInformationModel();
            reportInformationControl = new ReportInformationControl { DataContext = reportInformationModel };

            // The handler links the two panels: selecting an item in the content view updates the
            // information panel on the right.
            reportContentControl.SelectionChanged += reportInformationModel.SelectedObject;
        }

        public void Dispose()
        {
            // Unsubscribes only the handler from the latest Show. Calling Dispose before Show
            // throws because both fields are null.
            reportContentControl.SelectionChanged -= reportInformationModel.SelectedObject;
        }

        public IMainFrame MainFrame
        {
            get { return mv; }
            set { mv = value; }
        }
    }
}
