using System;
using System.Collections.Generic;
using System.Xml.Linq;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Tests.Support
{
    /// <summary>Stand-in devices with one child connector (id 1) holding the given parameters.</summary>
    public static class StandInModules
    {
        public static string Xml(string name, string version, string iface, string parameters)
        {
            return "<Device type='41000' id='" + name + "' version='" + version + "' deviceName='" + name + "'>"
                + "<Connector id='1' interface='" + iface + "' role='Child'>" + parameters + "</Connector></Device>";
        }

        public static Device Module(string name, string parameters, string version = "3.1.1.0", string iface = "Zallanex.Mxxx.Xbus")
        {
            return ProjectFileReader.ReadDevice(XElement.Parse(Xml(name, version, iface, parameters)));
        }

        /// <summary>Installs the module's description in the host's device repository.</summary>
        public static void Describe(string name, string parameters, string version = "3.1.1.0")
        {
            Services.DeviceRepository.Install(XElement.Parse(Xml(name, version, "Zallanex.Mxxx.Xbus", parameters)));
        }

        /// <summary>A &lt;Parameter&gt; element whose default is its value.</summary>
        public static string P(long id, string value, string more = "")
        {
            // For example, P(5, "7") yields <Parameter id='5' type='INT' value='7' default='7' />.
            // The more text is inserted as extra attributes before the closing slash.
            return "<Parameter id='" + id + "' type='INT' value='" + value + "' default='" + value + "' " + more + "/>";
        }

        public static string Value(Device device, long id)
        {
            IParameter parameter = device.GetConnector(1).HostParameterSet.GetParameter(id);
            // Returns null when the lookup finds no parameter with that id on connector 1.
            return parameter == null ? null : parameter.Value;
        }
    }

    /// <summary>A rule class created by its type GUID and driven as the device editor drives it.</summary>
    public class EditedRules
    {
        public readonly IBaseDeviceParameterRules Rules;
        /// <summary>
        /// Ids in the order parameterModified was raised, with repeats kept.
        /// </summary>
        public readonly List<long> Modified = new List<long>();

        public EditedRules(string typeGuid, Device device)
        {
            object instance = ComponentManager.Singleton.CreateInstance(new Guid(typeGuid));
            ((IExpansionParameterRules)instance).Initialize(new ConnectorEditorFrame(device), 1);
            Rules = (IBaseDeviceParameterRules)instance;
            Rules.parameterModified += (p, field) => Modified.Add(p.Id);
        }

        public T As<T>() where T : class
        {
            // Null when the rules don't implement T.
            return Rules as T;
        }

        public void Choose(long id, string value)
        {
            // The choice's visible name is its value.
            Rules.SaveValue(id, "", new Choice(value));
        }

        public void Enter(long id, string value)
        {
            Rules.SaveValue(id, "", Number(value));
        }

        public static Range32CellTreeTableViewCellData Number(string value)
        {
            // The bounds span the whole int range.
            return new Range32CellTreeTableViewCellData(value, int.MinValue, int.MaxValue, true, null);
        }

        private class Choice : IFixedChoiceData
        {
            public Choice(string value)
            {
                Value = value;
            }

            public string VisibleName
            {
                get { return Value; }
            }

            public string Value { get; private set; }
        }
    }
}
