// Part of the maker's library Zallanex.Automation.OEM.M258PowerConsumption,
// used by the power consumption check of part 001. It reads the power
// parameters the TM5 module rules of this part keep on each module.
using System;
using System.Collections.Generic;
using System.Globalization;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.M258PowerConsumption
{
    /// <summary>The two supplies of the I/O bus: the TM5 bus itself and the 24 VDC I/O supply.</summary>
    public enum Rail
    {
        Tm5Bus,
        Io24V
    }

    /// <summary>
    /// Reads the power budget of the I/O bus from the modules' power parameters (mA): the bus
    /// device and each module that provides current on a rail feed the modules after them on that
    /// rail, until the next one that provides. On the TM5 bus a module draws its internal TM5
    /// current; on the 24 VDC I/O supply its internal 24 VDC current plus its sensors and actuators.
    /// Disabled modules draw nothing.
    /// </summary>
    public class M258PowerConsumptionClass
    {
        public const long SensorActuatorConsumptionId = 0x90000002;
        public const long ProvidedTM5Id = 0x90000003;
        public const long Provided24VIOId = 0x90000004;
        public const long InternalTM5Id = 0x90000005;
        public const long Internal24VIOId = 0x90000006;

        /// <summary>The supply segments of the bus device's modules, in bus order; none for no device.</summary>
        public SupplyConsumptions ParseDeviceObject(IDeviceObject bus)
        {
            var segments = new SupplyConsumptions();
            if (bus == null || bus.MetaObject == null)
                return segments;
            var tm5 = new SupplyConsumption(Rail.Tm5Bus, bus.MetaObject.Name, Current(bus, ProvidedTM5Id));
            var io = new SupplyConsumption(Rail.Io24V, bus.MetaObject.Name, Current(bus, Provided24VIOId));
            segments.Add(tm5);
            segments.Add(io);
            foreach (Guid guid in bus.MetaObject.SubObjectGuids)
            {
                IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(bus.MetaObject.ProjectHandle, guid);
                IDeviceObject module = meta.Object as IDeviceObject;
                if (module == null || module.Disable)
                    continue;
                if (Current(module, ProvidedTM5Id) > 0)
                    segments.Add(tm5 = new SupplyConsumption(Rail.Tm5Bus, meta.Name, Current(module, ProvidedTM5Id)));
                if (Current(module, Provided24VIOId) > 0)
                    segments.Add(io = new SupplyConsumption(Rail.Io24V, meta.Name, Current(module, Provided24VIOId)));
                tm5.Add(meta, Current(module, InternalTM5Id));
                io.Add(meta, Current(module, Internal24VIOId) + Current(module, SensorActuatorConsumptionId));
            }
            return segments;
        }

        /// <summary>The value of the parameter on the device or one of its connectors; 0 when it has none.</summary>
        private static int Current(IDeviceObject device, long id)
        {
            IParameter parameter = device.DeviceParameterSet.GetParameter(id);
            foreach (IConnector connector in device.Connectors)
                if (parameter == null)
                    parameter = connector.HostParameterSet.GetParameter(id);
            int value;
            return parameter != null && int.TryParse(parameter.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }

    /// <summary>One supplier on a rail and the modules it feeds, in bus order.</summary>
    public class SupplyConsumption
    {
        public SupplyConsumption(Rail rail, string supplier, int supply)
        {
            Rail = rail;
            Supplier = supplier;
            Supply = supply;
        }

        public Rail Rail { get; private set; }

        public string Supplier { get; private set; }

        public int Supply { get; private set; }

        public List<IMetaObject> Consumers { get; } = new List<IMetaObject>();

        public List<int> Draws { get; } = new List<int>();

        public void Add(IMetaObject consumer, int draw)
        {
            Consumers.Add(consumer);
            Draws.Add(draw);
        }
    }

    public class SupplyConsumptions : List<SupplyConsumption>
    {
    }

    public enum MessageType
    {
        /// <summary>The modules on a stretch of the TM5 bus draw more than it supplies.</summary>
        deviceMessage,
        /// <summary>The modules on a stretch of the 24 VDC I/O supply (expansion supply) draw more than it supplies.</summary>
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
        /// <summary>One message per segment whose draw passes its supply, on the first module past it.</summary>
        public Messages GetMessages(SupplyConsumptions segments)
        {
            var messages = new Messages();
            foreach (SupplyConsumption segment in segments)
            {
                int usage = 0, total = 0;
                segment.Draws.ForEach(d => total += d);
                for (int i = 0; i < segment.Consumers.Count; i++)
                {
                    usage += segment.Draws[i];
                    if (usage <= segment.Supply)
                        continue;
                    messages.Add(new Message(segment.Rail == Rail.Tm5Bus ? MessageType.deviceMessage : MessageType.esmMessage, segment.Consumers[i].ObjectGuid,
                        string.Format("The modules fed by '{0}' draw {1} mA on the {2}, more than its {3} mA, from '{4}' on.",
                            segment.Supplier, total, segment.Rail == Rail.Tm5Bus ? "TM5 bus" : "24 VDC I/O supply", segment.Supply, segment.Consumers[i].Name)));
                    break;
                }
            }
            return messages;
        }
    }
}
