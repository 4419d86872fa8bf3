/*
 * Builds an InformationControl backed by an InformationModel and shows it on the right side of the
 * main frame. It subscribes the model's Delegate to the machine selection control's
 * MachineSelected event. Show can be called after construction. Dispose removes that subscription
 * and then disposes the model.
 */
using System;
using System.Windows;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Controls.Properties;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.Properties;

namespace GardeNor.Frame.Plugin.Workflow
{
    class Information : IDisposable
    {
        private readonly InformationControl informationControl;
        private readonly IMainFrame mainFrame;
        private readonly MachineSelectionControl control;
        private readonly InformationModel informationModel;

        public Information(IMainFrame mainFrame, MachineSelectionControl control,
            IProjectService projectService, 
            IHandleProjectSelection handleProjectSelection)
        {
            this.mainFrame = mainFrame;
            this.control = control; 
            informationModel = new InformationModel(projectService, new ProjectInformationService(), handleProjectSelection);
            // A NaN width and height leave the control with no fixed size, so it takes its size
            // from the layout it is placed in.
            informationControl = new InformationControl {Model = informationModel, Height = Double.NaN, Width = Double.NaN};
            control.MachineSelected += informationModel.Delegate;
        }

        public void Show()
        {
             mainFrame.ShowRight(informationControl);
        }

        public void Dispose()
        {
            // The handler is removed before the model is disposed, so the selection control no
            // longer calls into the disposed model or keeps it reachable.
            control.MachineSelected -= informationModel.Delegate;
            informationModel.Dispose();
        }
    }
}
