/*
 * Exposes the device's embedded analog I/O as a selectable entry with no children. Its command
 * opens the object editor dialog for that object in the device's project.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;


namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    class AnalogIOModel : Selectable
    {
        private readonly IDeviceModel model;
        private readonly IPLCParameterControl plcParameterControl;

        public AnalogIOModel(IDeviceModel model, IPLCParameterControl plcParameterControl)
        {
            this.model = model;
            this.plcParameterControl = plcParameterControl;
        }

        public override ICollection<ISelectable> AllMyChildren()
        {
            return new Collection<ISelectable>();
        }

        public override string Id
        {
            get { return "AnalogIOModel"; }
        }

        public bool IsAvailable
        {
            // An empty Guid means the device has no embedded analog I/O object, so there is
            // nothing to edit.
            get { return model.EmbeddedAnalogIOGuid != System.Guid.Empty; }
        }

        public ICommand Command
        {
            get
            {
                // A new Command is returned on each read, and DoEdit reads the Guid when it runs,
                // not when the command was created.
                return new Command(DoEdit);
            }
        }

        private void DoEdit()
        {
            plcParameterControl.ShowObjectEditorDialog(model.ProjectHandle, model.EmbeddedAnalogIOGuid);
        }
    }
}
