// Part of the maker's library Zallanex.Automation.OEM.BusCycleTime,
// used by the bus cycle time check of part 001.
using System;
using System.Globalization;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.BusCycleTime
{
    /// <summary>The manager of a controller's I/O bus (ToX bus), as the inspector sees it.</summary>
    public interface IToXManagerDevice
    {
        string Name { get; }

        /// <summary>The bus cycle time set on the manager (µs); null when it has none.</summary>
        int? BusCycleTime { get; }

        /// <summary>The length of the bus (m).</summary>
        int BusLength { get; }

        /// <summary>The modules on the bus (the devices below the manager).</summary>
        int ModuleCount { get; }
    }

    /// <summary>
    /// Checks that the bus cycle time set on the I/O bus manager leaves the bus time for one
    /// exchange with every module: the time a cycle needs is a base time, plus a slice per module,
    /// plus the signal's travel per meter of bus.
    /// </summary>
    public static class BusCycleTimeInspector
    {
        private const long BusCycleTimeParameterId = 16777218;
        private const long BusLengthParameterId = 33488905;
        private const string ToXbusConnector = "Zallanex.Mxxx.Xbus";
        private const string ToXbusEmbeddedConnector = "Zallanex.Mxxx.XbusEmbedded";
        private const int BaseTime = 100;
        private const int TimePerModule = 25;
        private const int TimePerMeter = 1;

        /// <summary>Why the last analysis failed.</summary>
        public static string LastError { get; private set; }

        /// <summary>The manager of the controller's bus (the device on its ToX bus connector), or null.</summary>
        public static IToXManagerDevice CreateToXManagerDeviceFromPLC(IMetaObject plc)
        {
            IDeviceObject device = plc == null ? null : plc.Object as IDeviceObject;
            if (device == null)
                return null;
            foreach (Guid guid in plc.SubObjectGuids)
            {
                IMetaObject child = SystemInstances.ObjectMgr.GetObjectToRead(plc.ProjectHandle, guid);
                IDeviceObject manager = child.Object as IDeviceObject;
                if (manager == null)
                    continue;
                foreach (IConnector connector in manager.Connectors)
                    if (connector.ConnectorRole == ConnectorRole.Child
                        && (connector.Interface == ToXbusConnector || connector.Interface == ToXbusEmbeddedConnector))
                        return new ToXManagerDevice(child, manager);
            }
            return null;
        }

        /// <summary>True when the bus cycle time suffices (or there is no bus); else LastError says why.</summary>
        public static bool Analyse(IToXManagerDevice device)
        {
            LastError = string.Empty;
            if (device == null || device.BusCycleTime == null)
                return true;
            int needed = BaseTime + TimePerModule * device.ModuleCount + TimePerMeter * device.BusLength;
            if (device.BusCycleTime.Value >= needed)
                return true;
            LastError = string.Format("The bus cycle time of '{0}' ({1} µs) is shorter than its {2} modules and {3} m of bus need ({4} µs).",
                device.Name, device.BusCycleTime.Value, device.ModuleCount, device.BusLength, needed);
            return false;
        }

        private class ToXManagerDevice : IToXManagerDevice
        {
            public ToXManagerDevice(IMetaObject meta, IDeviceObject manager)
            {
                Name = meta.Name;
                BusCycleTime = Number(manager, BusCycleTimeParameterId);
                BusLength = Number(manager, BusLengthParameterId) ?? 0;
                ModuleCount = CountModules(meta);
            }

            public string Name { get; private set; }

            public int? BusCycleTime { get; private set; }

            public int BusLength { get; private set; }

            public int ModuleCount { get; private set; }

            /// <summary>The enabled devices below the manager, at any depth.</summary>
            private static int CountModules(IMetaObject parent)
            {
                int count = 0;
                foreach (Guid guid in parent.SubObjectGuids)
                {
                    IMetaObject child = SystemInstances.ObjectMgr.GetObjectToRead(parent.ProjectHandle, guid);
                    IDeviceObject device = child.Object as IDeviceObject;
                    if (device != null && !device.Disable)
                        count++;
                    count += CountModules(child);
                }
                return count;
            }

            private static int? Number(IDeviceObject device, long id)
            {
                IParameter parameter = device.DeviceParameterSet.GetParameter(id);
                int value;
                return parameter != null && int.TryParse(parameter.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (int?)null;
            }
        }
    }
}
