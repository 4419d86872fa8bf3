// Part of the maker's library Zallanex.Automation.OEM.M258Common (absent from the first commit),
// written from its callers: the TM5 module rules and I/O mappers of this part.
using System;
using System.Globalization;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.M258Common
{
    /// <summary>
    /// Shared helpers of the module rules. An I/O-mapping entry of a module is a channel parameter
    /// of its connector: removing the entry removes the parameter, adding it puts the parameter of
    /// the device description back. Both are safe to repeat.
    /// </summary>
    public static class Tools
    {
        private const long NodeNumberId = 0x02FF0001;
        private const long BusModuleId = 0x90000000;

        #region I/O mapping

        public static void RemoveIOMappingParameter(IDeviceObject module, int connectorId, long parameterId)
        {
            RemoveIOMappingParameter(FindConnector(module, connectorId), parameterId);
        }

        public static void RemoveIOMappingParameter(IConnectorEditorFrame connectorEditorFrame, int connectorId, long parameterId)
        {
            RemoveIOMappingParameter(connectorEditorFrame.GetConnector(connectorId, true), parameterId);
        }

        public static void AddIOMappingParameter(IDeviceObject module, int connectorId, long parameterId)
        {
            AddIOMappingParameter(FindConnector(module, connectorId), parameterId);
        }

        public static void AddIOMappingParameter(IConnectorEditorFrame connectorEditorFrame, int connectorId, long parameterId)
        {
            AddIOMappingParameter(connectorEditorFrame.GetConnector(connectorId, true), parameterId);
        }

        /// <summary>Sets the IEC type the entry is mapped with; adds the entry first if it is missing.</summary>
        public static void ReplaceIOMappingParameter(IDeviceObject module, int connectorId, long parameterId, string iecType)
        {
            ReplaceIOMappingParameter(FindConnector(module, connectorId), parameterId, iecType);
        }

        public static void ReplaceIOMappingParameter(IConnectorEditorFrame connectorEditorFrame, int connectorId, long parameterId, string iecType)
        {
            ReplaceIOMappingParameter(connectorEditorFrame.GetConnector(connectorId, true), parameterId, iecType);
        }

        private static void RemoveIOMappingParameter(IConnector connector, long parameterId)
        {
            if (connector != null && connector.HostParameterSet.GetParameter(parameterId) != null)
                connector.HostParameterSet.RemoveParameter(parameterId);
        }

        private static void AddIOMappingParameter(IConnector connector, long parameterId)
        {
            if (connector == null || connector.HostParameterSet.GetParameter(parameterId) != null)
                return;
            IParameter described = DescribedParameter(connector, parameterId);
            if (described != null)
                CopyInto(connector.HostParameterSet, described, described.BaseType);
        }

        private static void ReplaceIOMappingParameter(IConnector connector, long parameterId, string iecType)
        {
            if (connector == null)
                return;
            AddIOMappingParameter(connector, parameterId);
            IParameter current = connector.HostParameterSet.GetParameter(parameterId);
            if (current == null || current.BaseType == iecType)
                return;
            connector.HostParameterSet.RemoveParameter(parameterId);
            CopyInto(connector.HostParameterSet, current, iecType);
        }

        private static void CopyInto(IParameterSet parameterSet, IParameter from, string iecType)
        {
            IParameter added = parameterSet.AddParameter(from.Id, from.VisibleName, from.GetAccessRight(true), from.GetAccessRight(false), from.ChannelType, iecType);
            added.Value = from.Value;
        }

        /// <summary>The parameter as the module's device description defines it, or null.</summary>
        private static IParameter DescribedParameter(IConnector connector, long parameterId)
        {
            IDeviceObject device = connector.GetDeviceObject();
            var repository = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IDeviceRepository).FullName) as IDeviceRepository;
            IDeviceDescription description = repository == null || device == null ? null : repository.GetDevice(device.DeviceIdentification);
            if (description == null)
                return null;
            foreach (IConnector described in description.Connectors)
                if (described.ConnectorId == connector.ConnectorId)
                    return described.HostParameterSet.GetParameter(parameterId);
            return null;
        }

        private static IConnector FindConnector(IDeviceObject module, int connectorId)
        {
            if (module == null)
                return null;
            foreach (IConnector connector in module.Connectors)
                if (connector.ConnectorId == connectorId)
                    return connector;
            return null;
        }

        #endregion

        #region Configuration words

        /// <summary>
        /// Writes type into bits bitBegin..bitEnd (inclusive) of the parameter's numeric value and
        /// keeps the other bits. The value may be decimal or IEC hex ("16#xx"); the text keeps its form.
        /// </summary>
        public static void WriteConfigurationOutputValue(IParameter parameter, ushort bitBegin, ushort bitEnd, ushort type)
        {
            string text = parameter.Value ?? "0";
            bool iecHex = text.StartsWith("16#", StringComparison.Ordinal);
            long current = iecHex
                ? long.Parse(text.Substring(3).Replace("_", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
            long mask = ((1L << (bitEnd - bitBegin + 1)) - 1) << bitBegin;
            long value = (current & ~mask) | (((long)type << bitBegin) & mask);
            parameter.Value = iecHex
                ? "16#" + value.ToString("X" + (text.Length - 3), CultureInfo.InvariantCulture)
                : value.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Node number and bus module

        /// <summary>
        /// A node number is valid inside the bounds of the node-number parameter and when no other
        /// module on the same bus already has it (0 means none and may repeat).
        /// </summary>
        public static bool NodeNumberCheckRules(IConnectorEditorFrame connectorEditorFrame, int connectorId, long nodeNumber)
        {
            IConnector connector = connectorEditorFrame.GetConnector(connectorId);
            IParameter parameter = connector.HostParameterSet.GetParameter(NodeNumberId);
            if (parameter == null)
                return false;
            long min, max;
            if (long.TryParse(parameter.MinValue, out min) && nodeNumber < min)
                return false;
            if (long.TryParse(parameter.MaxValue, out max) && nodeNumber > max)
                return false;
            if (nodeNumber == 0)
                return true;
            foreach (IConnector sibling in SiblingConnectors(connector))
            {
                IParameter other = sibling.HostParameterSet.GetParameter(NodeNumberId);
                if (other != null && other.Value == nodeNumber.ToString(CultureInfo.InvariantCulture))
                    return false;
            }
            return true;
        }

        public static void NodeNumberSaveValue(IConnectorEditorFrame connectorEditorFrame, int connectorId, long nodeNumber)
        {
            IParameter parameter = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(NodeNumberId);
            if (parameter != null)
                parameter.Value = nodeNumber.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The node number can be set only while the module sits on a bus module ("0": none).</summary>
        public static bool NodeNumberIsEnabled(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            IParameter busModule = connectorEditorFrame.GetConnector(connectorId).HostParameterSet.GetParameter(BusModuleId);
            return busModule != null && busModule.Value != "0";
        }

        /// <summary>
        /// The node number that goes with a new bus-module choice: without a bus module ("0") the
        /// node number returns to its default; otherwise it is kept (empty result).
        /// </summary>
        public static string BusModuleSaveValue(IConnectorEditorFrame connectorEditorFrame, int connectorId, string busModule)
        {
            IParameter nodeNumber = connectorEditorFrame.GetConnector(connectorId).HostParameterSet.GetParameter(NodeNumberId);
            if (busModule != "0" || nodeNumber == null)
                return string.Empty;
            return nodeNumber.DefaultValue ?? "0";
        }

        /// <summary>The connectors of the other modules under the same parent, on the same interface.</summary>
        private static System.Collections.Generic.IEnumerable<IConnector> SiblingConnectors(IConnector connector)
        {
            IDeviceObject device = connector.GetDeviceObject();
            if (device == null || device.MetaObject == null)
                yield break;
            var objectManager = _3S.CoDeSys.Core.SystemInstances.ObjectMgr;
            var parent = objectManager.GetObjectToRead(device.MetaObject.ProjectHandle, device.MetaObject.ParentObjectGuid);
            if (parent == null)
                yield break;
            foreach (Guid guid in parent.SubObjectGuids)
            {
                if (guid == device.MetaObject.ObjectGuid)
                    continue;
                var sibling = objectManager.GetObjectToRead(parent.ProjectHandle, guid).Object as IDeviceObject;
                if (sibling == null)
                    continue;
                foreach (IConnector other in sibling.Connectors)
                    if (other.Interface == connector.Interface && other.ConnectorRole == connector.ConnectorRole)
                        yield return other;
            }
        }

        #endregion
    }
}
