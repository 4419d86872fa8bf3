/*
 * Wraps one device model as a childless selectable tree entry whose command opens the supplied
 * control's device editor dialog for that model.
 */
namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
    using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

    internal class ParametersModel : Selectable
    {
        private readonly IDeviceModel model;

        private readonly IPLCParameterControl plcParameterControl;

        public ParametersModel(IDeviceModel model, IPLCParameterControl plcParameterControl)
        {
            this.model = model;
            this.plcParameterControl = plcParameterControl;
        }

        /// <summary>
        /// A new empty collection is returned on each call, so this entry never has children.
        /// </summary>
        public override ICollection<ISelectable> AllMyChildren()
        {
            // ReSharper disable once RedundantTypeArgumentsOfMethod -> Readability
            return new Collection<ISelectable>();
        }

        public override string Id
        {
            get
            {
                // The id is a constant, shared by every instance.
                return "ParametersModel";
            }
        }

        public ICommand Command
        {
            get
            {
                // Each read creates a new Command bound to DoEdit, and nothing is cached.
                return new Command(DoEdit);
            }
        }

        private void DoEdit()
        {
            plcParameterControl.ShowDeviceEditorDialog(model);
        }
    }
}
