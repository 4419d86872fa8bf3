// Part of the maker's library Zallanex.Automation.OEM.M258Common,
// used by the TM5 module rules and I/O mappers of this part, and the build rules
// of part 001.
using System;
using System.Collections.Generic;
using System.Globalization;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;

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
                connector.HostParameterSet.AddParameter(described, described.BaseType);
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
            connector.HostParameterSet.AddParameter(current, iecType);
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

        #region Build checks

        private const string ExpertIOInterface = "Zallanex.M258.ExpertIO";
        private const string PCIInterface = "Zallanex.Mxxx.PCI";
        private const int PCISerialLineType = 41000;

        /// <summary>The object's build property decides (the first one found); none: not excluded.</summary>
        public static bool IsExcludeFromBuild(IMetaObject metaObject)
        {
            foreach (object property in metaObject.Properties)
            {
                IBuildProperty buildProperty = property as IBuildProperty;
                if (buildProperty != null)
                    return buildProperty.ExcludeFromBuild;
            }
            return false;
        }

        /// <summary>The explicit expert I/O connector of the controller, or null.</summary>
        public static IExplicitConnector GetExpertIOConnector(IDeviceObject plc)
        {
            foreach (IMetaObject child in Children(plc.MetaObject))
            {
                IExplicitConnector connector = child.Object as IExplicitConnector;
                if (connector != null && connector.Interface == ExpertIOInterface)
                    return connector;
            }
            return null;
        }

        /// <summary>A DM72F module: its module id starts with "DM72F" (DM72F0, DM72F1).</summary>
        public static bool IsDM72FModule(IDeviceObject device)
        {
            IModuleIdentification module = device == null ? null : device.DeviceIdentification as IModuleIdentification;
            return module != null && module.ModuleId != null && module.ModuleId.StartsWith("DM72F", StringComparison.Ordinal);
        }

        /// <summary>The DM72F modules plugged into the controller's expert I/O.</summary>
        public static IDeviceObject[] GetDM72FModules(IDeviceObject plc)
        {
            var modules = new List<IDeviceObject>();
            IExplicitConnector expertIO = GetExpertIOConnector(plc);
            if (expertIO != null)
                foreach (IMetaObject child in Children(expertIO.MetaObject))
                    if (IsDM72FModule(child.Object as IDeviceObject))
                        modules.Add((IDeviceObject)child.Object);
            return modules.ToArray();
        }

        /// <summary>
        /// The variables mapped onto the channels of the expert I/O (the devices below it), each with
        /// the address of its channel.
        /// </summary>
        public static Dictionary<string, string> GetVariableAndAddressesExpertIO(IMetaObject plc)
        {
            var variables = new Dictionary<string, string>();
            IExplicitConnector expertIO = GetExpertIOConnector(plc.Object as IDeviceObject);
            if (expertIO != null)
                AddMappedVariables(expertIO.MetaObject, variables);
            return variables;
        }

        private static void AddMappedVariables(IMetaObject parent, Dictionary<string, string> variables)
        {
            foreach (IMetaObject child in Children(parent))
            {
                IDeviceObject device = child.Object as IDeviceObject;
                if (device == null)
                    continue;
                foreach (IConnector connector in device.Connectors)
                    foreach (IParameter parameter in connector.HostParameterSet)
                        if (parameter.IoMapping != null)
                            foreach (IVariableMapping mapping in parameter.IoMapping.VariableMappings)
                                variables[mapping.Variable] = parameter.IoMapping.IecAddress;
                AddMappedVariables(child, variables);
            }
        }

        /// <summary>
        /// Looks through the controller's devices for a parent connector with more modules plugged
        /// in than its adapter takes. On the first one found it gives the limit, the count, the object to show
        /// the error on (the device of the connector) and the position (0), and returns true.
        /// </summary>
        public static bool IsExceededCountModuleMax(IMetaObject plc, ref int max, ref int found, ref Guid objectGuid, ref long position)
        {
            IDeviceObject device = plc.Object as IDeviceObject;
            if (device != null && !device.Disable)
                foreach (IConnector connector in device.Connectors)
                {
                    IConnector5 connector5 = connector as IConnector5;
                    if (connector5 == null || connector.ConnectorRole != ConnectorRole.Parent)
                        continue;
                    int plugged = 0;
                    IIoModuleIterator modules = connector5.CreateModuleIterator();
                    for (bool more = modules.MoveToFirstChild(); more; more = modules.MoveToNextSibling())
                        plugged++;
                    foreach (IAdapter adapter in connector5.Adapters)
                    {
                        IVarAdapter varAdapter = adapter as IVarAdapter;
                        if (varAdapter != null && varAdapter.MaxDevices.HasValue && plugged > varAdapter.MaxDevices.Value)
                        {
                            max = varAdapter.MaxDevices.Value;
                            found = plugged;
                            objectGuid = plc.ObjectGuid;
                            position = 0;
                            return true;
                        }
                    }
                }
            foreach (IMetaObject child in Children(plc))
                if (IsExceededCountModuleMax(child, ref max, ref found, ref objectGuid, ref position))
                    return true;
            return false;
        }

        /// <summary>The serial line cards (PCI modules of type 41000) fitted on the controller.</summary>
        public static int GetCountSerialLineDevice(IMetaObject plc)
        {
            int count = 0;
            foreach (IMetaObject child in Children(plc))
            {
                IExplicitConnector pci = child.Object as IExplicitConnector;
                if (pci == null || pci.Interface != PCIInterface)
                    continue;
                foreach (IMetaObject card in Children(child))
                {
                    IDeviceObject device = card.Object as IDeviceObject;
                    if (device != null && !device.Disable && device.DeviceIdentification.Type == PCISerialLineType)
                        count++;
                }
            }
            return count;
        }

        /// <summary>The task configuration of an application, or null.</summary>
        public static IMetaObjectStub GetTaskConfigObject(IMetaObject application)
        {
            foreach (IMetaObject child in Children(application))
                if (child.Object is ITaskConfigObject)
                    return SystemInstances.ObjectMgr.GetMetaObjectStub(child.ProjectHandle, child.ObjectGuid);
            return null;
        }

        private static IEnumerable<IMetaObject> Children(IMetaObject parent)
        {
            if (parent == null)
                yield break;
            foreach (Guid guid in parent.SubObjectGuids)
            {
                IMetaObject child = SystemInstances.ObjectMgr.GetObjectToRead(parent.ProjectHandle, guid);
                if (child != null)
                    yield return child;
            }
        }

        #endregion
    }
}
