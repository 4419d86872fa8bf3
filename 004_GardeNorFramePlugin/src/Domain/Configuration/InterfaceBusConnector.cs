/*
 * Wraps an explicit-and-implicit connector and reads its name, GUID and project handle through on
 * each access, so those values always come from the wrapped object. The only state it keeps itself
 * is the SlotDevices collection. That collection starts empty and can be replaced as a whole
 * through its setter.
 */
using System;
using System.Collections.ObjectModel;

using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Controls;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class InterfaceBusConnector : IInterfaceBusConnector
    {
        private readonly IExplicitAndImplicitConnector explicitConnector;

        private ObservableCollection<IDeviceModel> slotDevices;

        public InterfaceBusConnector(IExplicitAndImplicitConnector explicitConnector)
        {
            this.explicitConnector = explicitConnector;

            // Starting with an empty collection keeps SlotDevices non-null until a caller assigns
            // something else.
            this.slotDevices = new ObservableCollection<IDeviceModel>();
        }

        public string Name
        {
            get
            {
                return this.explicitConnector.Name;
            }
        }

        public Guid ConnectorGuid
        {
            get
            {
                return this.explicitConnector.ConnectorGuid;
            }
        }

        public int ProjectHandle
        {
            get
            {
                return this.explicitConnector.ProjectHandle;
            }
        }

        public ObservableCollection<IDeviceModel> SlotDevices
        {
            get
            {
                return this.slotDevices;
            }
            set
            {
                // The setter only swaps the reference and raises no change notification itself, so
                // holders of the previous collection keep that instance.
                this.slotDevices = value;
            }
        }
    }
}
