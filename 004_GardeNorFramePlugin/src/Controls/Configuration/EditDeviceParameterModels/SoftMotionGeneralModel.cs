/*
 * Represents one device as a selectable leaf item with no children. It exposes the device's id,
 * custom name and index. Its command opens the soft motion editor dialog for that device through
 * the supplied parameter control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
	internal class SoftMotionGeneralModel : Selectable
	{
        private IPLCParameterControl plcParameterControl;
        private IDeviceModel model;
    
		public SoftMotionGeneralModel(IDeviceModel deviceModel,IPLCParameterControl plcParameterControl)
		{
            this.plcParameterControl = plcParameterControl;
            this.model = deviceModel;
		}

		public override ICollection<ISelectable> AllMyChildren()
        {
            // A new, empty collection on every call, so callers always see no children.
            return new Collection<ISelectable>();
        }

        protected ICommand GetSpecializedCommand()
        {
            return new Command(() => plcParameterControl.ShowSoftMotionDeviceEditorDialog(model));
		}

		public ICommand Command
        {
			get
            {
				// Builds a new command object on every read; the dialog is opened only when that
				// command runs.
				return GetSpecializedCommand();
			}
		}

        public override string Id
        {
            get
            {
                // The id is the device model's object GUID in string form.
                return model.ObjectGuid.ToString();
            }
        }

        public string CustomName
        {
            get { return model.CustomName; }
        }

        public int Index
        {
            get
            {
                return model.Index;
            }
        }
    }
}
