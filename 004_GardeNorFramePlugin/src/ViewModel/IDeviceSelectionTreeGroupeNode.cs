/*
 * Group node of the device selection tree. It keeps sub groups and devices in two separate
 * observable collections, each with matching Has and Clear members. AddChild accepts any base
 * node. The copy methods flatten devices into a list the caller supplies, in three collection
 * types, or copy only their names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using _3S.CoDeSys.Core.Device;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.ViewModel
{
    public interface IDeviceSelectionTreeGroupeNode : IDeviceSelectionTreeBaseNode
    {
        ObservableCollection<IDeviceSelectionTreeBaseNode> SubGroups { get; }

        ObservableCollection<IDeviceSelectionTreeBaseNode> Devices { get; }

        bool HasSubGroups { get; }

        bool HasDevices { get; }

        void ClearSubGroups();

        void ClearDevices();

        void AddChild(IDeviceSelectionTreeBaseNode child);

        IList<IDeviceSelectionTreeBaseNode> CopyToList();

        void CopyDevicesToList(IList<IMetaDevice> devicesList);
        void CopyDevicesToList(ObservableCollection<IMetaDevice> devicesList);
        void CopyDevicesToList(ObservableCollection<IDeviceSelectionTreeBaseNode> devicesList);

        void CopyDeviceNamesToList(ObservableCollection<String> deviceNamesList);

        /// <summary>
        /// The search takes both a string device id and an int type, and returns a base node.
        /// </summary>
        IDeviceSelectionTreeBaseNode SearchDevice(string deviceID, int deviceType);

        void MoveUngroupedDevicesToDefaultGroupe(string defaultGroupeName);
    }
}
