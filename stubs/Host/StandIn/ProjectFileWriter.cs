// Stand-in for the host's API: writes a project back in the stand-in's own XML format (described
// at the top of ProjectFileReader.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>
    /// Walks the project's object tree from its top-level objects and writes each object as an
    /// element, with its sub-objects nested inside. The element's writer is the first entry in
    /// Kinds whose type matches the object, or else a generic writer built from the object's
    /// TypeGuid attribute. A child that is an explicit connector is folded into the parent's
    /// still-unclaimed Connector element with the same id, and the modules plugged into it are
    /// nested there. Before the objects, a Catalogue of the device repository and the installed
    /// libraries is written when any of them exist; after the objects, each auxiliary file is
    /// written as base64.
    /// </summary>
    public static class ProjectFileWriter
    {
        /// <summary>Object type → writer of its element (without child objects, which are added after).</summary>
        public static readonly List<KeyValuePair<Type, Func<IObject, XElement>>> Kinds = new List<KeyValuePair<Type, Func<IObject, XElement>>>
        {
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(Device), o => WriteDevice((Device)o)),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(PlcLogic), o => new XElement("PlcLogic")),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(PlcApplication), o => new XElement("Application")),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(TaskConfiguration), o => new XElement("TaskConfiguration")),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(Folder), o => new XElement("Folder")),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(LibraryReference), o => new XElement("LibraryReference")),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(ExternalFile), o => WriteExternalFile((ExternalFile)o)),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(ProjectInfo), o => new XElement("ProjectInformation",
                ((ProjectInfo)o).Values.Select(v => new XElement("Value", new XAttribute("key", v.Key), Convert.ToString(v.Value))))),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(PlcTask), o => new XElement("Task", new XAttribute("kind", ((PlcTask)o).KindOf), new XAttribute("priority", ((PlcTask)o).Priority), ((PlcTask)o).ExternalEvent == "" ? null : new XAttribute("event", ((PlcTask)o).ExternalEvent), ((PlcTask)o).POUs.Cast<IPou>().Select(p => new XElement("Pou", new XAttribute("name", p.Name))))),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(Pou), o => new XElement("POU", ((Pou)o).Body.Elements())),
            new KeyValuePair<Type, Func<IObject, XElement>>(typeof(HardwareObject), o => new XElement("HardwareObject", ((HardwareObject)o).Variables.Select(v =>
                new XElement("Variable", new XAttribute("name", v.Name), v.NameParameter == null ? null : new XElement("Name", WriteParameter(v.NameParameter).Attributes()), WriteParameter(v.Parameter))))),
        };

        public static void Write(int projectHandle, string path)
        {
            var root = new XElement("Project");
            var repository = Services.DeviceRepository;
            if (repository.Descriptions.Any() || repository.Vendors.Count > 0 || repository.Families.Count > 0 || LibraryManager.Installed.Count > 0)
                root.Add(new XElement("Catalogue", repository.Descriptions,
                    LibraryManager.Installed.Select(l => new XElement("Library", new XAttribute("company", l.Company ?? ""), new XAttribute("title", l.Title), new XAttribute("version", l.Version))),
                    repository.Vendors.Select(v => new XElement("Vendor", new XAttribute("id", v.Key), new XAttribute("name", v.Value))),
                    repository.Families.Select(f => new XElement("Family", new XAttribute("key", f.Key), new XAttribute("name", f.Value.Name),
                        f.Value.ParentFamily == null ? null : new XAttribute("parent", f.Value.ParentFamily)))));
            foreach (Guid guid in Services.ObjectManager.GetTopLevelObjects(projectHandle))
                WriteObject(root, projectHandle, guid);
            foreach (var file in Services.ObjectManager.AuxiliaryFiles(projectHandle))
                root.Add(new XElement("Auxiliary", new XAttribute("name", file.Key), Convert.ToBase64String(file.Value)));
            new XDocument(root).Save(path);
        }

        private static void WriteObject(XElement parent, int projectHandle, Guid guid)
        {
            IMetaObject meta = Services.ObjectManager.GetObjectToRead(projectHandle, guid);
            var writer = Kinds.FirstOrDefault(k => k.Key.IsInstanceOfType(meta.Object)).Value ?? PlugInObjectWriter(meta.Object);
            // An object whose type matches no entry in Kinds and has no TypeGuid attribute is left
            // out of the file, together with all of its sub-objects, whereas the host's own
            // project save keeps every object.
            if (writer == null)
                return;
            XElement element = writer(meta.Object);
            element.ReplaceAttributes(new XAttribute("name", meta.Name), new XAttribute("guid", guid.ToString("B")), element.Attributes().ToArray());
            if (meta.Properties.OfType<IBuildProperty>().Any(p => p.ExcludeFromBuild))
                element.Add(new XAttribute("excludeFromBuild", "true"));
            foreach (Guid child in meta.SubObjectGuids)
            {
                IMetaObject childMeta = Services.ObjectManager.GetObjectToRead(projectHandle, child);
                var connector = childMeta.Object as ExplicitConnector;
                XElement connectorElement = connector == null ? null : element.Elements("Connector")
                    .FirstOrDefault(c => (int)c.Attribute("id") == connector.ConnectorId && c.Attribute("guid") == null);
                if (connectorElement == null)
                {
                    WriteObject(element, projectHandle, child);
                    continue;
                }
                connectorElement.Add(new XAttribute("guid", child.ToString("B")));
                if (childMeta.Properties.OfType<IBuildProperty>().Any(p => p.ExcludeFromBuild))
                    connectorElement.Add(new XAttribute("excludeFromBuild", "true"));
                foreach (Guid plugged in childMeta.SubObjectGuids)
                    WriteObject(connectorElement, projectHandle, plugged);
            }
            parent.Add(element);
        }

        /// <summary>An object of a plug-in's [TypeGuid] class is written by its type guid; other objects are not written.</summary>
        private static Func<IObject, XElement> PlugInObjectWriter(IObject obj)
        {
            var typeGuid = (TypeGuidAttribute)Attribute.GetCustomAttribute(obj.GetType(), typeof(TypeGuidAttribute));
            if (typeGuid == null)
                return null;
            return o => new XElement("Object", new XAttribute("type", typeGuid.Guid.ToString("B")));
        }

        private static XElement WriteExternalFile(ExternalFile file)
        {
            return new XElement("ExternalFile", Optional("path", file.RelativePath), new XAttribute("id", file.FileId),
                file.Embedded ? new XAttribute("embedded", "true") : null,
                file.Data == null ? null : new XAttribute("data", Convert.ToBase64String(file.Data)));
        }

        public static XElement WriteDevice(Device device)
        {
            var id = device.DeviceIdentification;
            var e = new XElement("Device",
                new XAttribute("type", id.Type), new XAttribute("id", id.Id ?? ""), Optional("version", id.Version),
                Optional("moduleId", id is ModuleIdentification ? ((ModuleIdentification)id).ModuleId : null),
                Optional("deviceName", device.DeviceInfo.Name), Optional("vendor", device.DeviceInfo.Vendor),
                Optional("orderNumber", device.DeviceInfo.OrderNumber), Optional("description", device.DeviceInfo.Description),
                Optional("defaultInstanceName", ((DeviceInfo)device.DeviceInfo).DefaultInstanceName),
                device.AllowTopLevel ? null : new XAttribute("allowTopLevel", "false"),
                device.HideInCatalogue ? new XAttribute("hideInCatalogue", "true") : null,
                device.Disable ? new XAttribute("disable", "true") : null);
            foreach (var entry in device.StringTable.Entries)
            {
                string[] key = entry.Key.Split('\n');
                e.Add(new XElement("String", new XAttribute("table", key[0]), new XAttribute("id", key[1]), entry.Value));
            }
            DriverInfo d = device.DriverInfo;
            e.Add(new XElement("DriverInfo", new XAttribute("canSetIoApplication", d.CanSetIoApplication),
                new XAttribute("ioApplication", d.IoApplication.ToString("B")), new XAttribute("updateIOsInStop", d.UpdateIOsInStop),
                new XAttribute("stopResetBehaviour", d.StopResetBehaviourSetting), Optional("userProgram", d.StopResetBehaviourUserProgram),
                Optional("busCycleTask", d.BusCycleTask), new XAttribute("busCycleTaskGuid", d.BusCycleTaskGuid.ToString("B")),
                new XAttribute("plcAlwaysMapping", d.PlcAlwaysMapping), new XAttribute("createForceVariables", d.CreateForceVariables)));
            e.Add(Services.TargetSettingsManager.Get(id).Select(t => new XElement("TargetSetting", new XAttribute("path", t.Key), new XAttribute("value", t.Value))));
            e.Add(device.CustomItems.Select(c => new XElement("CustomItem", new XAttribute("name", c.Name), c.Data)));
            foreach (string key in device.Attributes.Keys)
                e.Add(new XElement("Attribute", new XAttribute("name", key), device.Attributes[key]));
            e.Add(device.DeviceParameterSet.Cast<Parameter>().Select(WriteParameter));
            foreach (Connector c in device.Connectors)
                e.Add(new XElement("Connector",
                    new XAttribute("id", c.ConnectorId), new XAttribute("interface", c.Interface), new XAttribute("role", c.ConnectorRole),
                    c.ModuleType != 0 ? new XAttribute("moduleType", c.ModuleType) : null,
                    c.IsExplicit ? new XAttribute("explicit", "true") : null,
                    c.VisibleInterfaceName != c.Interface ? new XAttribute("visibleName", c.VisibleInterfaceName) : null,
                    c.Adapters.Cast<Adapter>().Select(a => new XElement("Adapter", new XAttribute("modules", a.ModulesCount), a.MaxDevices == null ? null : new XAttribute("maxDevices", a.MaxDevices))),
                    c.CustomItems.Select(ci => new XElement("CustomItem", new XAttribute("name", ci.Name), ci.Data)),
                    c.HostParameterSet.Cast<Parameter>().Select(WriteParameter)));
            return e;
        }

        private static XElement WriteParameter(Parameter p)
        {
            XElement e = WriteElement("Parameter", p);
            e.ReplaceAttributes(new XAttribute("id", p.Id), e.Attributes().ToArray());
            if (p.ChannelType != ChannelType.None)
                e.Add(new XAttribute("channel", p.ChannelType));
            if (p.IoMapping != null)
                e.Add(new XAttribute("address", p.IoMapping.IecAddress), Optional("variable", p.IoMapping.Variable));
            if (p.DiagType != DiagType.None)
                e.Add(new XAttribute("diag", "true"));
            var sections = new List<string>();
            for (IParameterSection s = p.Section; s != null; s = s.Section)
                sections.Insert(0, s.Name);
            if (sections.Count > 0)
                e.Add(new XAttribute("section", string.Join("/", sections)));
            return e;
        }

        private static XElement WriteElement(string name, DataElement d)
        {
            return new XElement(name,
                name == "Element" ? new XAttribute("id", d.Identifier) : null,
                Optional("name", d.VisibleName), Optional("type", d.BaseType), Optional("value", d.Value),
                Optional("default", d.DefaultValue), Optional("min", d.MinValue), Optional("max", d.MaxValue),
                Optional("unit", d.Unit == "" ? null : d.Unit), Optional("description", d.Description == "" ? null : d.Description),
                d.OfflineAccess != AccessRight.ReadWrite ? new XAttribute("access", d.OfflineAccess) : null,
                d.OnlineAccess != d.OfflineAccess ? new XAttribute("onlineAccess", d.OnlineAccess) : null,
                d.CustomItems.Select(c => new XElement("CustomItem", new XAttribute("name", c.Name), c.Data)),
                d.Enumeration.Select(v => new XElement("Enum", new XAttribute("id", v.Identifier ?? ""), Optional("name", v.VisibleName), Optional("value", v.Value))),
                d.SubElements.Select(s => WriteElement("Element", s)));
        }

        private static XAttribute Optional(string name, string value)
        {
            return value == null ? null : new XAttribute(name, value);
        }
    }
}
