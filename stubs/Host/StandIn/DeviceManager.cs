// Stand-in for the host's API: the device manager. Plugging a device puts it under its parent and
// raises DevicePlugging (which plug-ins may cancel) and DevicePlugged; updating a device runs the
// IUpdateDeviceParametersFactory plug-ins over its connectors.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceManager : IDeviceManager
    {
        public event DeviceCancelEventHandler DevicePlugging;

        public event DeviceEventHandler DevicePlugged;

        /// <summary>Stand-in's own: plugs the device under the parent; throws the exception a plug-in cancelled with.</summary>
        public Guid PlugDevice(int projectHandle, Guid parentGuid, Device device, string name)
        {
            ObjectManager objectManager = Services.ObjectManager;
            Guid guid = objectManager.AddObject(projectHandle, parentGuid, Guid.NewGuid(), device, name, -1);
            var plugging = new DeviceCancelEventArgs(projectHandle, guid, device.DeviceIdentification);
            if (DevicePlugging != null)
                DevicePlugging(this, plugging);
            if (plugging.CancelException != null)
            {
                objectManager.RemoveObject(projectHandle, guid);
                throw plugging.CancelException;
            }
            if (DevicePlugged != null)
                DevicePlugged(this, new DeviceEventArgs(projectHandle, guid, device.DeviceIdentification));
            return guid;
        }

        /// <summary>
        /// Stand-in's own: updates the device to a new description. For each connector the matching
        /// factories are started; parameters of both versions keep their setting unless a factory
        /// merges them, read-only ones take the new description's value; parameters only in the new
        /// version are added unless factories match and none asks for it; then the factories end.
        /// </summary>
        public void UpdateDevice(int projectHandle, Guid deviceGuid, Device newDescription)
        {
            IMetaObject meta = Services.ObjectManager.GetObjectToModify(projectHandle, deviceGuid);
            var device = (Device)meta.Object;
            var factories = ComponentManager.Singleton.FindTypeGuids(typeof(IUpdateDeviceParametersFactory))
                .Select(g => (IUpdateDeviceParametersFactory)ComponentManager.Singleton.CreateInstance(g)).ToList();
            device.DeviceIdentification = newDescription.DeviceIdentification;
            device.StringTable.AddFrom(newDescription.StringTable);
            foreach (Connector connector in device.Connectors)
            {
                var newConnector = newDescription.GetConnector(connector.ConnectorId);
                if (newConnector == null)
                    continue;
                var matching = factories.Where(f => f.GetMatch(device, connector)).ToList();
                matching.ForEach(f => f.StartUpdateParameters(device, connector));
                ParameterSet oldSet = connector.HostParameterSet;
                var updated = new ParameterSet(device.StringTable);
                foreach (Parameter newParam in newConnector.HostParameterSet)
                {
                    var oldParam = (Parameter)oldSet.GetParameter(newParam.Id);
                    if (oldParam == null)
                    {
                        if (matching.Count == 0 || matching.Any(f => f.AddParameter(oldSet, newParam)))
                            updated.Add((Parameter)newParam.Clone());
                    }
                    else if (matching.Any(f => f.MergeParameter(oldSet, oldParam, newParam)))
                        updated.Add(oldParam);
                    else
                    {
                        var param = (Parameter)newParam.Clone();
                        if ((oldParam.GetAccessRight(false) & AccessRight.Write) != 0)
                            CopyValues(oldParam, param);
                        updated.Add(param);
                    }
                }
                connector.HostParameterSet = updated;
                matching.ForEach(f => f.EndUpdateParameters(device, connector));
            }
            Services.ObjectManager.SetObject(meta, true, null);
        }

        private static void CopyValues(DataElement from, DataElement to)
        {
            to.Value = from.Value;
            foreach (DataElement sub in to.SubElements)
            {
                var old = from.SubElements[sub.Identifier] as DataElement;
                if (old != null)
                    CopyValues(old, sub);
            }
        }
    }
}
