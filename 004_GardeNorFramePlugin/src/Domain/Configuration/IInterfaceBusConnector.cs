/*
 * Bus connector exposing its name, guid, project handle and a settable, observable collection of
 * the device models in its slots.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public interface IInterfaceBusConnector
    {
        ObservableCollection<IDeviceModel> SlotDevices { get; set; }
        string Name { get; }
        Guid ConnectorGuid { get; }
        int ProjectHandle { get; }
    }
}
