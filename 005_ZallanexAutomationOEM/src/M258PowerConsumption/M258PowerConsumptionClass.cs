// Part of the maker's library Zallanex.Automation.OEM.M258PowerConsumption (absent from the first
// commit), written from its caller: the power consumption check of part 001.
using System;
using System.Collections.Generic;
using System.Globalization;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.M258PowerConsumption
{
    /// <summary>
    /// Reads the power budget of the I/O bus: the bus device and each supply module feed the
    /// modules after them (custom item "se:PowerSupply", mA) until the next supply module; each
    /// module draws its custom item "se:PowerConsumption" (mA). Disabled modules draw nothing.
    /// </summary>
    public class M258PowerConsumptionClass
    {
        public const string PowerSupplyItem = "se:PowerSupply";
        public const string PowerConsumptionItem = "se:PowerConsumption";

        /// <summary>The supply segments of the bus device's modules, in bus order; none for no device.</summary>
        public SupplyConsumptions ParseDeviceObject(IDeviceObject bus)
        {
            var segments = new SupplyConsumptions();
            if (bus == null || bus.MetaObject == null)
                return segments;
            var segment = new SupplyConsumption(bus.MetaObject.Name, Guid.Empty, Current(bus, PowerSupplyItem) ?? 0);
            segments.Add(segment);
            foreach (Guid guid in bus.MetaObject.SubObjectGuids)
            {
                IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(bus.MetaObject.ProjectHandle, guid);
                IDeviceObject module = meta.Object as IDeviceObject;
                if (module == null || module.Disable)
                    continue;
                int? supply = Current(module, PowerSupplyItem);
                if (supply.HasValue)
                {
                    segment = new SupplyConsumption(meta.Name, meta.ObjectGuid, supply.Value);
                    segments.Add(segment);
                    continue;
                }
                segment.Consumers.Add(new KeyValuePair<Guid, int>(meta.ObjectGuid, Current(module, PowerConsumptionItem) ?? 0));
                segment.ConsumerNames.Add(meta.Name);
            }
            return segments;
        }

        private static int? Current(IDeviceObject device, string item)
        {
            foreach (ICustomItem customItem in device.CustomItems)
            {
                int value;
                if (customItem.Name == item && int.TryParse(customItem.Data, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    return value;
            }
            return null;
        }
    }

    /// <summary>One supplier of the bus and the modules it feeds, in bus order.</summary>
    public class SupplyConsumption
    {
        public SupplyConsumption(string supplier, Guid supplierGuid, int supply)
        {
            Supplier = supplier;
            SupplierGuid = supplierGuid;
            Supply = supply;
        }

        public string Supplier { get; private set; }

        /// <summary>Guid.Empty for the bus device's own supply.</summary>
        public Guid SupplierGuid { get; private set; }

        public int Supply { get; private set; }

        public List<KeyValuePair<Guid, int>> Consumers { get; } = new List<KeyValuePair<Guid, int>>();

        public List<string> ConsumerNames { get; } = new List<string>();
    }

    public class SupplyConsumptions : List<SupplyConsumption>
    {
    }

    public enum MessageType
    {
        /// <summary>A module draws more than its supply has left.</summary>
        deviceMessage,
        /// <summary>A supply module (expansion supply module) feeds nothing.</summary>
        esmMessage
    }

    public class Message
    {
        private readonly string _text;

        public Message(MessageType type, Guid objectGuid, string text)
        {
            Type = type;
            ObjectGuid = objectGuid;
            _text = text;
        }

        public MessageType Type { get; private set; }

        public Guid ObjectGuid { get; private set; }

        public string GetMessage()
        {
            return _text;
        }
    }

    public class Messages : List<Message>
    {
        public Message[] GetMessages(MessageType type)
        {
            return FindAll(m => m.Type == type).ToArray();
        }
    }

    public class Analyses
    {
        /// <summary>
        /// A device message on the first module of a segment whose running draw passes the supply;
        /// an ESM message for each supply module that feeds no module.
        /// </summary>
        public Messages GetMessages(SupplyConsumptions segments)
        {
            var messages = new Messages();
            foreach (SupplyConsumption segment in segments)
            {
                if (segment.SupplierGuid != Guid.Empty && segment.Consumers.Count == 0)
                    messages.Add(new Message(MessageType.esmMessage, segment.SupplierGuid,
                        string.Format("The supply module '{0}' feeds no module.", segment.Supplier)));
                int usage = 0;
                for (int i = 0; i < segment.Consumers.Count; i++)
                {
                    usage += segment.Consumers[i].Value;
                    if (usage > segment.Supply)
                    {
                        int total = 0;
                        segment.Consumers.ForEach(c => total += c.Value);
                        messages.Add(new Message(MessageType.deviceMessage, segment.Consumers[i].Key,
                            string.Format("The modules fed by '{0}' draw {1} mA, more than its {2} mA, from '{3}' on.",
                                segment.Supplier, total, segment.Supply, segment.ConsumerNames[i])));
                        break;
                    }
                }
            }
            return messages;
        }
    }
}
