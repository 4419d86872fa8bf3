/*
 * View model for one connection port. It forwards the port's PropertyChanged events under the same
 * property names. It exposes the port's type, display name and tooltip, and owns a
 * physical-settings child model. An optional protocols model can be attached later. Both child
 * models get this port model as their parent, and AllMyChildren returns them for selection
 * handling. The Id is the port's connector GUID, and the physical settings model's Id is derived
 * from it.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    class GenericConnectionPortModel : Selectable
    {
        private readonly IConnectionPort port;
        private readonly IPLCParameterControl plcParameterControl;
        private ProtocolsModel protocols;

        private readonly PhysicalSettingsModel physicalSettingsModel;

        public GenericConnectionPortModel(IConnectionPort port, IPLCParameterControl plcParameterControl)
        {
            // port must be assigned before Id is read two lines later, because Id reads
            // port.ConnectorGuid. Without it, the constructor would throw.
            this.port = port;
            port.PropertyChanged += (sender, args) => NotifyPropertyChanged(args.PropertyName);
            this.plcParameterControl = plcParameterControl;
            // Example: a connector GUID g gives the child Id "g.Physical".
            this.physicalSettingsModel = new PhysicalSettingsModel(Id + ".Physical", this.plcParameterControl, this.port){Parent = this};
        }
       
        public ProtocolsModel Protocols
        {
            get { return protocols; }
            set
            {
                // A null value is allowed and just removes the protocols child. A non-null value
                // is parented to this model.
                protocols = value;
                if (protocols != null)
                {
                    protocols.Parent = this;
                }
            }
        }

        public PhysicalSettingsModel PhysicalSettings
        {
            get { return this.physicalSettingsModel; }
        }

        public NetworkConnectionTypes ConnectionType
        {
            get { return port.ConnectionType; }
        }

        public string Name
        {
            get
            {
                // For a port copied from a child device that has a name, the child's name is
                // appended: port "X1" on child "Dev" gives "X1 (Dev)".
                if (port.PortIsCopiedFromChildDevice && port.ChildDeviceName != null)
                {
                    return $"{port.Name} ({port.ChildDeviceName})";
                }
                else
                {
                    return port.Name;
                }
            }
        }

        public string TooltipText
        {
            get { return this.port.TooltipText; }
        }

        /// <summary>
        /// Builds a new collection on each call, with protocols first when present and then the
        /// physical settings.
        /// </summary>
        public override ICollection<ISelectable> AllMyChildren()
        {
            if (this.protocols != null)
            {
                return new Collection<ISelectable> { this.protocols, this.physicalSettingsModel };
            }
            else
            {
                return new Collection<ISelectable> { this.physicalSettingsModel };
            }
        }

        /// <summary>
        /// Sealed, so subclasses cannot change the Id the constructor uses.
        /// </summary>
        public sealed override string Id
        {
            get { return port.ConnectorGuid.ToString(); }
        }
        
    }
}
