// Part of the maker's library Zallanex.Automation.OEM.IOSummary,
// used by the expert I/O and I/O use checks of part 001.
using System.Collections.Generic;
using System.Xml;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IOSummary
{
    /// <summary>
    /// Sums up which I/O entries the functions of the expert I/O use. A function device tells the
    /// terminal of its block it takes in its custom item "se:BlockParameterUsed" (e.g. "I2" or "Q1");
    /// the block is the number of its DM72F module (DM72F0: 0, DM72F1: 1). The entry is the area
    /// letter, block and bit: "I0.2" is input 2 of block 0.
    /// </summary>
    public class ExpertIOChecker
    {
        private const string BlockParameterUsed = "se:BlockParameterUsed";

        public ExpertIOChecker(IConnector5 expertIOConnector)
        {
            Dictionary = new Dictionary<string, ListOfEntryUsage>();
            IIoModuleIterator modules = expertIOConnector.CreateModuleIterator();
            for (bool more = modules.MoveToFirstChild(); more; more = modules.MoveToNextSibling())
            {
                IMetaObject module = SystemInstances.ObjectMgr.GetObjectToRead(modules.Current.ProjectHandle, modules.Current.ObjectGuid);
                IDeviceObject device = module.Object as IDeviceObject;
                if (device == null || device.Disable || !M258Common.Tools.IsDM72FModule(device))
                    continue;
                string name = device.DeviceInfo.Name ?? "";
                AddUses(module, name.Length > 0 ? name.Substring(name.Length - 1) : "0");
            }
        }

        /// <summary>Entry ("I0.2") → the devices that use it.</summary>
        public Dictionary<string, ListOfEntryUsage> Dictionary { get; private set; }

        private void AddUses(IMetaObject parent, string block)
        {
            foreach (System.Guid guid in parent.SubObjectGuids)
            {
                IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(parent.ProjectHandle, guid);
                IDeviceObject device = meta.Object as IDeviceObject;
                if (device == null || device.Disable)
                    continue;
                foreach (ICustomItem item in device.CustomItems)
                {
                    if (item.Name != BlockParameterUsed)
                        continue;
                    var data = new XmlDocument();
                    data.LoadXml(item.Data);
                    string terminal = data.DocumentElement.InnerText.Trim();
                    if (terminal.Length < 2)
                        continue;
                    string entry = terminal.Substring(0, 1) + block + "." + terminal.Substring(1);
                    ListOfEntryUsage usage;
                    if (!Dictionary.TryGetValue(entry, out usage))
                        Dictionary.Add(entry, usage = new ListOfEntryUsage());
                    usage.Add(meta.Name);
                }
                AddUses(meta, block);
            }
        }
    }
}
