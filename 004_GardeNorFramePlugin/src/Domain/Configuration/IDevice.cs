/*
 * Contract for a device object in a project. It adds to IDeviceInformation the parent and child
 * guids, the project handle, the type, the implicit connectors and the device families. Two
 * actions each have a matching flag a caller can read first: IsVersionUpdateable for UpdateVersion
 * and IsDeviceChangeable for ChangeDevice.
 */
using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public interface IDevice : IDeviceInformation
    {
        Guid ParentGuid { get; }

        /// <summary>
        /// Type is a plain int, so it is compared with DeviceTypes members by casting.
        /// </summary>
        int Type { get; }

        Guid[] ChildGuids { get; }

        int ProjectHandle { get; }

        Collection<IExplicitAndImplicitConnector> ImplicitConnectors { get; }

        List<string> DeviceFamilies { get; }

        bool CheckNameIsValid(string name);

        bool IsVersionUpdateable { get; }

        void UpdateVersion();

        bool IsDeviceChangeable { get; }

        void ChangeDevice();

        bool IsOldVersion { get; }

        string DeviceId { get; }

        int Index { get; }

        bool IsDTMDevice { get; }

        bool IsInSimulationMode { get; }

        bool IsHiddenDevice { get; }

        bool SupportsFurtherExpansionModules(Guid guid);

        Guid AddNewPOU(string pouName, Guid guidImplementationLanguage);

        Guid ApplicationObjectGuid { get; }
    }
}
