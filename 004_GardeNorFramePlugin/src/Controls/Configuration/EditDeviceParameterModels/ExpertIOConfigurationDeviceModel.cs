/*
 * Gives expert I/O and expansion modules their own parameter editor by overriding the one command
 * the base configuration model asks for. Both constructors hand their arguments straight to
 * ConfigurationDeviceModel and add no state of their own. The override builds a command that, when
 * run, passes the current device model to the PLC parameter control's editor for expert I/O and
 * expansion modules.
 */
using GardeNor.Frame.Plugin.Resources;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    /// <summary>
    /// Representation of a configuration model for Expert IO and expansion modules.
    /// </summary>
    class ExpertIOConfigurationDeviceModel : ConfigurationDeviceModel
    {
        /// <summary>
        /// CTR.
        /// </summary>
        public ExpertIOConfigurationDeviceModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl)
            : base(deviceModel, plcParameterControl)
        {
        }

        /// <summary>
        /// CTR.
        /// </summary>
        public ExpertIOConfigurationDeviceModel(IDeviceModel deviceModel, IPLCParameterControl plcParameterControl, ISelectable parent)
            : base(deviceModel, plcParameterControl, parent)
        {
        }

        /// <summary>
        /// Oveeride the methode. It returns the command used to call the Expert/Expansion editor.
        /// </summary>
        protected override ICommand GetSpecializedCommand()
        {
            // The lambda reads plcParameterControl and model only when the command runs, so the
            // editor opens for whatever those members hold at that moment, not when the command
            // was built.
            return new Command(() => plcParameterControl.ShowDeviceEditorDialogForExpertIOAndExpansionModules(model));
        }
    }
}
