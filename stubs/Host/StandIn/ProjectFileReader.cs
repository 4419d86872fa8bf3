// Stand-in for the host's API: reads the stand-in's own project file format (the host's real
// project format is not to be had). The open-project call uses it; ProjectFileWriter writes it back.
//
// Format (plain XML):
//   <Project>
//     <Catalogue>                     installed device descriptions (for plugging and updating);
//       <Device .../>                 same form as a device below, without child objects
//     </Catalogue>
//     <Device name="PLC" guid="{...}" type="4096" id="101A 0001" version="1.0.0.0" [moduleId="..."]
//             deviceName="M258" [vendor="..."] [orderNumber="..."] [description="..."] [disable="true"]>
//       <String table="localStrings" id="...">text</String>       string table of the description
//       <CustomItem name="se:...">data</CustomItem>
//       <Attribute name="...">value</Attribute>                    attributes of the description
//       (device attributes also: [defaultInstanceName="..."] [allowTopLevel="false"] [hideInCatalogue="true"])
//       <Parameter .../>                                          the device's own parameter set
//       <Connector id="1" interface="Zallanex.Mxxx.PCI" role="Parent|Child" [moduleType="0"]
//                  [explicit="true"] [visibleName="..."]>
//         <Adapter modules="1" [maxDevices="4"]/>                      slots of the connector
//         <CustomItem .../>
//         <Parameter id="1879048193" name="Slot" type="INT" [value="0"] [default="0"] [min="0"] [max="1"]
//                    [access="readwrite|read|write|none"] [onlineAccess="..."] [channel="None|Input|Output"]
//                    [section="Outer/Inner"] [unit="..."] [description="..."]>
//           <Enum id="Off" name="Off" value="0"/>                  enumeration values
//           <Element id="Bit0" name="..." type="BOOL" value="..." .../>  sub-elements, same attributes, nested
//         </Parameter>
//       </Connector>
//       <Device .../>                  child devices (any element kind of Kinds nests the same way)
//     </Device>
//     (a <Task> lists the POUs it calls as <Pou name="..."/>; a <POU> keeps its declaration text in
//      <Declaration>; see ProjectObjects.cs for <Folder>, <ExternalFile> and <ProjectInformation>)
//     <Auxiliary name="...">base64</Auxiliary>   files kept with the project (layout, pictures, ...)
//   </Project>
// The <Catalogue> also holds <Vendor id="..." name="..."/>, <Family key="..." name="..." [parent="..."]/>
// and <Library company="..." title="..." version="..."/> (the library repository).
// An explicit connector (explicit="true") is an object of its own under its device: give it a guid
// and nest the devices plugged into it inside the <Connector> element. A channel parameter's I/O mapping: address="%IX0.2" [variable="x"].
// The PLC logic of a device: <PlcLogic><Application name="Application"><TaskConfiguration>
//   <Task name="MAST" kind="Cyclic|Freewheeling|External" priority="1" [event="..."]> <Pou name="..."/>... </Task>
// </TaskConfiguration><POU name="PLC_PRG">body (see ParseTreeReader)</POU></Application></PlcLogic>.
// A <HardwareObject> of variables (another plug-in's counters or axes): see HardwareObject.cs.
// Any object: excludeFromBuild="true".
// An object of a plug-in, created by the class of that [TypeGuid]: <Object type="{...}" name="..."/>
// (e.g. an HMI application of the HMI designer under an HMI device, type="4101").
// Ids may be decimal or hex with "0x". A missing value takes the default. Other object kinds
// (applications, tasks, POUs, ...) are added by putting a reader into Kinds and a writer into
// ProjectFileWriter.Kinds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;

namespace _3S.CoDeSys.StandIn
{
    public static class ProjectFileReader
    {
        /// <summary>Element name → reader of the object it stands for; its child elements of these kinds become child objects.</summary>
        public static readonly Dictionary<string, Func<XElement, IObject>> Kinds = new Dictionary<string, Func<XElement, IObject>>
        {
            { "Device", e => ReadDevice(e) },
            { "PlcLogic", e => new PlcLogic() },
            { "Application", e => new PlcApplication() },
            { "TaskConfiguration", e => new TaskConfiguration() },
            { "Task", e => ReadTask(e) },
            { "Folder", e => new Folder() },
            { "LibraryReference", e => new LibraryReference() },
            { "ExternalFile", e => ReadExternalFile(e) },
            { "ProjectInformation", e => ReadProjectInfo(e) },
            { "POU", e => new Pou(e) },
            { "Object", e => (IObject)ComponentManager.Singleton.CreateInstance(new Guid((string)e.Attribute("type"))) },
            { "HardwareObject", e => ReadHardwareObject(e) },
        };

        public static void Read(string path, int projectHandle)
        {
            XElement root = XDocument.Load(path).Root;
            foreach (XElement description in root.Elements("Catalogue").Elements("Device"))
                Services.DeviceRepository.Install(description);
            foreach (XElement library in root.Elements("Catalogue").Elements("Library"))
                if (!LibraryManager.Installed.Any(l => l.Title == (string)library.Attribute("title") && l.Version == new Version((string)library.Attribute("version"))))
                    LibraryManager.Installed.Add(new ManagedLibrary((string)library.Attribute("company"), (string)library.Attribute("title"), new Version((string)library.Attribute("version"))));
            foreach (XElement vendor in root.Elements("Catalogue").Elements("Vendor"))
                Services.DeviceRepository.Vendors[(int)Number(vendor, "id", 0)] = (string)vendor.Attribute("name");
            foreach (XElement family in root.Elements("Catalogue").Elements("Family"))
                Services.DeviceRepository.Families[(string)family.Attribute("key")] = new DeviceFamily((string)family.Attribute("name"), (string)family.Attribute("parent"));
            ReadChildren(root, projectHandle, Guid.Empty);
            foreach (XElement file in root.Elements("Auxiliary"))
                Services.ObjectManager.AuxiliaryFiles(projectHandle)[(string)file.Attribute("name")] = Convert.FromBase64String(file.Value);
        }

        public static void ReadChildren(XElement element, int projectHandle, Guid parentGuid)
        {
            foreach (XElement child in element.Elements())
            {
                Func<XElement, IObject> read;
                if (!Kinds.TryGetValue(child.Name.LocalName, out read))
                    continue;
                string guid = (string)child.Attribute("guid");
                Guid objectGuid = Services.ObjectManager.AddObject(projectHandle, parentGuid,
                    guid != null ? new Guid(guid) : Guid.NewGuid(), read(child), (string)child.Attribute("name") ?? child.Name.LocalName, -1);
                ReadObjectChildren(child, projectHandle, objectGuid);
            }
        }

        /// <summary>The build property, the explicit connectors of a device and the child objects.</summary>
        private static void ReadObjectChildren(XElement e, int projectHandle, Guid objectGuid)
        {
            IMetaObject meta = Services.ObjectManager.GetObjectToRead(projectHandle, objectGuid);
            if ((bool?)e.Attribute("excludeFromBuild") == true)
                meta.AddProperty(new BuildProperty { ExcludeFromBuild = true });
            Device device = meta.Object as Device;
            if (device != null)
                foreach (XElement c in e.Elements("Connector").Where(c => (bool?)c.Attribute("explicit") == true))
                {
                    var connector = (ExplicitConnector)device.GetConnector((int)Number(c, "id", 0));
                    string guid = (string)c.Attribute("guid");
                    Guid connectorGuid = Services.ObjectManager.AddObject(projectHandle, objectGuid,
                        guid != null ? new Guid(guid) : Guid.NewGuid(), connector, connector.VisibleInterfaceName, -1);
                    ReadObjectChildren(c, projectHandle, connectorGuid);
                }
            ReadChildren(e, projectHandle, objectGuid);
        }

        private static ExternalFile ReadExternalFile(XElement e)
        {
            string data = (string)e.Attribute("data");
            return new ExternalFile
            {
                RelativePath = (string)e.Attribute("path"),
                FileId = (string)e.Attribute("id") ?? Guid.NewGuid().ToString(),
                Embedded = (bool?)e.Attribute("embedded") ?? false,
                Data = data == null ? null : Convert.FromBase64String(data),
            };
        }

        private static ProjectInfo ReadProjectInfo(XElement e)
        {
            var info = new ProjectInfo();
            foreach (XElement value in e.Elements("Value"))
                info.Values[(string)value.Attribute("key")] = value.Value;
            return info;
        }

        private static HardwareObject ReadHardwareObject(XElement e)
        {
            var hardwareObject = new HardwareObject();
            foreach (XElement v in e.Elements("Variable"))
                hardwareObject.Variables.Add(new HardwareVariable
                {
                    Name = (string)v.Attribute("name") ?? "",
                    NameParameter = v.Element("Name") == null ? null : ReadParameter(v.Element("Name")),
                    Parameter = ReadParameter(v.Element("Parameter")),
                });
            return hardwareObject;
        }

        private static PlcTask ReadTask(XElement e)
        {
            var task = new PlcTask
            {
                KindOf = (KindOfTask)Enum.Parse(typeof(KindOfTask), (string)e.Attribute("kind") ?? "Cyclic", true),
                ExternalEvent = (string)e.Attribute("event") ?? "",
                Priority = (string)e.Attribute("priority") ?? "1",
            };
            foreach (XElement pou in e.Elements("Pou"))
                task.POUs.Add(task.CreatePOU((string)pou.Attribute("name")));
            return task;
        }

        public static Device ReadDevice(XElement e)
        {
            int type = (int)Number(e, "type", 0);
            string moduleId = (string)e.Attribute("moduleId");
            var identification = moduleId != null
                ? new ModuleIdentification(type, (string)e.Attribute("id"), (string)e.Attribute("version"), moduleId)
                : new DeviceIdentification(type, (string)e.Attribute("id"), (string)e.Attribute("version"));
            var info = new DeviceInfo
            {
                Name = (string)e.Attribute("deviceName"),
                Vendor = (string)e.Attribute("vendor"),
                OrderNumber = (string)e.Attribute("orderNumber"),
                Description = (string)e.Attribute("description"),
                DefaultInstanceName = (string)e.Attribute("defaultInstanceName"),
            };
            var device = new Device(identification, info) { Disable = (bool?)e.Attribute("disable") ?? false };
            foreach (XElement s in e.Elements("String"))
                device.StringTable.Add((string)s.Attribute("table"), (string)s.Attribute("id"), s.Value);
            foreach (XElement d in e.Elements("DriverInfo"))
                ReadDriverInfo(d, device.DriverInfo);
            foreach (XElement t in e.Elements("TargetSetting"))
                Services.TargetSettingsManager.Set(identification, (string)t.Attribute("path"), (string)t.Attribute("value"));
            foreach (XElement c in e.Elements("CustomItem"))
                device.CustomItems.Add(new CustomItem((string)c.Attribute("name"), c.Value));
            foreach (XElement a in e.Elements("Attribute"))
                device.Attributes[(string)a.Attribute("name")] = a.Value;
            device.AllowTopLevel = (bool?)e.Attribute("allowTopLevel") ?? true;
            device.HideInCatalogue = (bool?)e.Attribute("hideInCatalogue") ?? false;
            foreach (XElement p in e.Elements("Parameter"))
                device.DeviceParameterSet.Add(ReadParameter(p));
            foreach (XElement c in e.Elements("Connector"))
            {
                Connector connector = device.AddConnector((int)Number(c, "id", 0), (string)c.Attribute("interface"),
                    (string)c.Attribute("role") == "Parent" ? ConnectorRole.Parent : ConnectorRole.Child, (bool?)c.Attribute("explicit") == true);
                connector.ModuleType = (int)Number(c, "moduleType", 0);
                connector.IsExplicit = (bool?)c.Attribute("explicit") ?? false;
                connector.VisibleInterfaceName = (string)c.Attribute("visibleName") ?? connector.Interface;
                foreach (XElement a in c.Elements("Adapter"))
                    connector.Adapters.Add(new Adapter((int)Number(a, "modules", 0), a.Attribute("maxDevices") == null ? (int?)null : (int)Number(a, "maxDevices", 0)));
                foreach (XElement ci in c.Elements("CustomItem"))
                    connector.CustomItems.Add(new CustomItem((string)ci.Attribute("name"), ci.Value));
                foreach (XElement p in c.Elements("Parameter"))
                    connector.HostParameterSet.Add(ReadParameter(p));
            }
            return device;
        }

        //   <DriverInfo canSetIoApplication="true" ioApplication="{guid}" updateIOsInStop="false"
        //               stopResetBehaviour="Normal|KeepBusRunning|UserProgram" userProgram="..."
        //               busCycleTask="MAST" busCycleTaskGuid="{guid}" plcAlwaysMapping="false" createForceVariables="false"/>
        //   <TargetSetting path="deviceconfiguration\enableAdditionalSettings" value="true"/>
        private static void ReadDriverInfo(XElement e, DriverInfo info)
        {
            info.CanSetIoApplication = (bool?)e.Attribute("canSetIoApplication") ?? false;
            info.IoApplication = (Guid?)e.Attribute("ioApplication") ?? Guid.Empty;
            info.UpdateIOsInStop = (bool?)e.Attribute("updateIOsInStop") ?? false;
            string behaviour = (string)e.Attribute("stopResetBehaviour");
            info.StopResetBehaviourSetting = behaviour == null ? StopResetBehaviour.Normal : (StopResetBehaviour)Enum.Parse(typeof(StopResetBehaviour), behaviour, true);
            info.StopResetBehaviourUserProgram = (string)e.Attribute("userProgram") ?? "";
            info.BusCycleTask = (string)e.Attribute("busCycleTask") ?? "";
            info.BusCycleTaskGuid = (Guid?)e.Attribute("busCycleTaskGuid") ?? Guid.Empty;
            info.PlcAlwaysMapping = (bool?)e.Attribute("plcAlwaysMapping") ?? false;
            info.CreateForceVariables = (bool?)e.Attribute("createForceVariables") ?? false;
        }

        private static Parameter ReadParameter(XElement e)
        {
            var parameter = new Parameter(Number(e, "id", 0), (string)e.Attribute("name"), (string)e.Attribute("type"));
            ReadElement(e, parameter);
            string channel = (string)e.Attribute("channel");
            parameter.ChannelType = channel == null ? ChannelType.None : (ChannelType)Enum.Parse(typeof(ChannelType), channel, true);
            parameter.DiagType = (bool?)e.Attribute("diag") == true ? DiagType.Diagnostic : DiagType.None;
            if (e.Attribute("address") != null)
                parameter.IoMapping = new IoMapping((string)e.Attribute("address"), (string)e.Attribute("variable"));
            string section = (string)e.Attribute("section");
            if (section != null)
                foreach (string name in section.Split('/'))
                    parameter.Section = new ParameterSection(name, parameter.Section);
            return parameter;
        }

        private static void ReadElement(XElement e, DataElement element)
        {
            element.DefaultValue = (string)e.Attribute("default");
            element.Value = (string)e.Attribute("value") ?? element.DefaultValue;
            element.MinValue = (string)e.Attribute("min");
            element.MaxValue = (string)e.Attribute("max");
            element.Unit = (string)e.Attribute("unit");
            element.Description = (string)e.Attribute("description");
            element.OfflineAccess = Access((string)e.Attribute("access"));
            element.OnlineAccess = Access((string)e.Attribute("onlineAccess") ?? (string)e.Attribute("access"));
            foreach (XElement c in e.Elements("CustomItem"))
                element.CustomItems.Add(new CustomItem((string)c.Attribute("name"), c.Value));
            foreach (XElement v in e.Elements("Enum"))
                element.Enumeration.Add(new EnumerationValue((string)v.Attribute("id"), (string)v.Attribute("name"), (string)v.Attribute("value")));
            foreach (XElement s in e.Elements("Element"))
            {
                var sub = new DataElement((string)s.Attribute("id"), (string)s.Attribute("name"), (string)s.Attribute("type"));
                ReadElement(s, sub);
                element.SubElements.Add(sub);
            }
        }

        private static AccessRight Access(string text)
        {
            return text == null ? AccessRight.ReadWrite : (AccessRight)Enum.Parse(typeof(AccessRight), text, true);
        }

        internal static long Number(XElement e, string attribute, long fallback)
        {
            string text = (string)e.Attribute(attribute);
            if (text == null)
                return fallback;
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
