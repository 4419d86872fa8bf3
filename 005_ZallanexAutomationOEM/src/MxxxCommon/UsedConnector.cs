// Part of the maker's library MxxxCommon, used by
// the serial line check of part 001.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace MxxxCommon
{
    public static class Tools
    {
        /// <summary>
        /// The child connector by which a device is plugged in, and (out) the connector it is plugged
        /// into: the explicit connector above it, or a parent connector of the device above it, whose
        /// interface starts the child connector's. Null (and null out) when the device is not plugged.
        /// </summary>
        public static IConnector7 GetUsedConnector(IDeviceObject device, out IConnector7 parentConnector)
        {
            parentConnector = null;
            IMetaObject parent = device.MetaObject == null ? null
                : SystemInstances.ObjectMgr.GetObjectToRead(device.MetaObject.ProjectHandle, device.MetaObject.ParentObjectGuid);
            if (parent == null)
                return null;
            var candidates = new List<IConnector>();
            if (parent.Object is IExplicitConnector)
                candidates.Add((IConnector)parent.Object);
            else if (parent.Object is IDeviceObject)
                foreach (IConnector connector in ((IDeviceObject)parent.Object).Connectors)
                    if (connector.ConnectorRole == ConnectorRole.Parent)
                        candidates.Add(connector);
            foreach (IConnector child in device.Connectors)
            {
                if (child.ConnectorRole != ConnectorRole.Child)
                    continue;
                foreach (IConnector candidate in candidates)
                    if (child.Interface.StartsWith(candidate.Interface, StringComparison.Ordinal))
                    {
                        parentConnector = candidate as IConnector7;
                        return child as IConnector7;
                    }
            }
            return null;
        }
    }
}
