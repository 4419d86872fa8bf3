/*
 * Gives an expansion module device a specialized command that opens the expert device editor
 * dialog for the model through the plcParameterControl passed to the base class.
 */
using System.Windows.Input;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    internal class ConfigurationExpansionModuleDeviceModel : ConfigurationDeviceModel
    {
        public ConfigurationExpansionModuleDeviceModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl) : base(deviceModel, plcParameterControl)
        {
        }

        protected override ICommand GetSpecializedCommand()
        {
            // The model is read each time the command runs, not when the command is created.
            return new Command(() => plcParameterControl.ShowDeviceEditorDialogForExpertIOAndExpansionModules(model));
        }
    }
}
