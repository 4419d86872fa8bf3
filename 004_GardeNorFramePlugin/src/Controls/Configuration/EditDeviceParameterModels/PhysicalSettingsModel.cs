/*
 * Leaf selectable node for a connection port's physical settings: it has no children, reports the
 * id it was given, and exposes a command that opens the connection dialog for its port.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    class PhysicalSettingsModel : Selectable
    {
        private readonly string id;
        private readonly IPLCParameterControl plcParameterControl;
        private readonly IConnectionPort port;

        public PhysicalSettingsModel(string id, IPLCParameterControl plcParameterControl, IConnectionPort port)
        {
            this.id = id;
            this.plcParameterControl = plcParameterControl;
            this.port = port;
        }

        #region Overrides

        public override ICollection<ISelectable> AllMyChildren()
        {
            return new Collection<ISelectable>();
        }

        #endregion

        #region Properties

        override public string Id { get { return id; } }

        /// <summary>
        /// Builds a new Command on each read; running it calls ShowConnectionDialog with the port
        /// passed to the constructor.
        /// </summary>
        public ICommand Command { get { return new Command(() => plcParameterControl.ShowConnectionDialog(port)); } }

        #endregion
    }
}
