/*
 * Builds the XML text of device-tree pieces that tests join into the device, tasks and pous
 * arguments of BuildRun.Run, which wraps them in a project under the controller PLC. Each method
 * only concatenates strings and keeps no state, so pieces nest by passing one method's result into
 * another. Channel and Function results go into IoGroup, whose result becomes the content of
 * ExpertIO, and Tm5 builds its modules with Tm5Module before handing them to Tm5Bus. E writes the
 * INT elements that Thresholds, Function and LineSettings share. The top-level connectors use
 * fixed ids: 10 for the expert I/O, 11 for CAN0, 12 for CAN1, 13 for PCI and 14 for the serial
 * line.
 */
namespace Tests.Part001
{
    /// <summary>Pieces of stand-in project files for the build rules.</summary>
    public static class Fragments
    {
        /// <summary>An unused CAN port, excluded from build, that comes before the device's other connectors.</summary>
        public const string Excluded = "<Connector id='12' interface='Common.CANbus.Zallanex' role='Parent' explicit='true' excludeFromBuild='true' visibleName='CAN1'/>";

        /// <summary>
        /// Adds the event attribute only when externalEvent is not null, so Task("Fast", "Cyclic",
        /// 2) gives &lt;Task name='Fast' kind='Cyclic' priority='2'/&gt;, which can replace Mast as
        /// the tasks argument.
        /// </summary>
        public static string Task(string name, string kind, int priority, string externalEvent = null)
        {
            return "<Task name='" + name + "' kind='" + kind + "' priority='" + priority + "'" + (externalEvent == null ? "" : " event='" + externalEvent + "'") + "/>";
        }

        /// <summary>
        /// The id doubles as the name and the type is always INT, and more is copied after a space
        /// inside the tag, so E("Mode", "2") yields &lt;Element id='Mode' name='Mode' type='INT'
        /// value='2' /&gt;.
        /// </summary>
        public static string E(string id, string value, string more = "")
        {
            return "<Element id='" + id + "' name='" + id + "' type='INT' value='" + value + "' " + more + "/>";
        }

        /// <summary>The expert I/O with a DM72F0 module holding the content.</summary>
        public static string ExpertIO(string content, string runStop = "0", string module = "")
        {
            // The Run/Stop parameter 0x3039 offers only the values 0 and 1, which runStop picks
            // between. module is written as extra attributes in the module's start tag, and
            // content follows its two connectors.
            return "<Connector id='10' interface='Zallanex.M258.ExpertIO' role='Parent' explicit='true' visibleName='Expert'>"
                + "<Parameter id='0x3039' name='Run/Stop input' type='INT' value='" + runStop + "'><Enum id='None' name='None' value='0'/><Enum id='B0_I2' name='DM72F0 input 2' value='1'/></Parameter>"
                + "<Parameter id='0x303A' name='Alarm output' type='INT' value='0'><Enum id='None' name='None' value='0'/></Parameter>"
                + "<Device name='DM72F0' type='50200' id='DM72F' moduleId='DM72F0' deviceName='DM72F0' " + module + ">"
                + "<Connector id='1' interface='Zallanex.M258.ExpertIO' role='Child'/><Connector id='2' interface='Zallanex.M258.ExpertIO' role='Parent'/>"
                + content + "</Device></Connector>";
        }

        /// <summary>The I/O of the module: channels mapped onto variables, functions below.</summary>
        public static string IoGroup(string functions, string channels = "")
        {
            // Channels become parameters of the group's child connector, while functions are
            // appended after its parent connector as devices inside the group.
            return "<Device name='IO0' type='50201' id='IO' deviceName='IO'><Connector id='1' interface='Zallanex.M258.ExpertIO' role='Child'>" + channels
                + "</Connector><Connector id='2' interface='Zallanex.M258.DM72F.IO' role='Parent'/>" + functions + "</Device>";
        }

        public static string Channel(int id, string address, string variable)
        {
            // The variable serves as both name and variable, so Channel(1, "%IX0.0", "Start") maps
            // the BOOL at that address to Start.
            return "<Parameter id='" + id + "' name='" + variable + "' type='BOOL' address='" + address + "' variable='" + variable + "'/>";
        }

        /// <summary>A function of the module using a terminal (e.g. "I0"); with a mode, an input whose mode other than "1" makes it an event.</summary>
        public static string Function(string name, string terminal, string mode = null)
        {
            // The terminal is written escaped inside the custom item, so it reads <Used>I0</Used>
            // once parsed. Without a mode, the child connector stays empty.
            return "<Device name='" + name + "' type='50202' id='F' deviceName='F'><CustomItem name='se:BlockParameterUsed'>&lt;Used&gt;" + terminal + "&lt;/Used&gt;</CustomItem>"
                + "<Connector id='1' interface='Zallanex.M258.DM72F.IO' role='Child'>"
                + (mode == null ? "" : "<Parameter id='1000' name='Input' type='CFG'>" + E("Mode", mode) + "</Parameter>") + "</Connector></Device>";
        }

        public static string Hsc(string elements)
        {
            // The elements form configuration parameter 3000 on the child connector, whose
            // moduleType repeats the device type 50222.
            return "<Device name='HSC0' type='50222' id='HSC' deviceName='HSCMain'><Connector id='1' interface='Zallanex.M258.ExpertIO' role='Child' moduleType='50222'>"
                + "<Parameter id='3000' name='HSC' type='CFG'>" + elements + "</Parameter></Connector></Device>";
        }

        public static string Thresholds(string th0, string th1)
        {
            // Each threshold's enable and event flags take the same value, and thresholds 2 and 3
            // are always off. For example, Thresholds("1", "0") turns on threshold 0 and its event
            // and nothing else.
            return E("Th0En", th0) + E("EvtTh0", th0) + E("Th1En", th1) + E("EvtTh1", th1) + E("Th2En", "0") + E("EvtTh2", "0") + E("Th3En", "0") + E("EvtTh3", "0");
        }

        public static string Can0(string modules)
        {
            return "<Connector id='11' interface='Common.CANbus.Zallanex' role='Parent' explicit='true' visibleName='CAN0'>" + modules + "</Connector>";
        }

        public static string CanMotion(string cycle, string sync)
        {
            // The cycle goes into UDINT parameter 256 and sync into BOOL parameter 257 of the
            // axis's child connector.
            return "<Device name='Axis' type='16' id='CANmotion' deviceName='CANmotion'><Connector id='1' interface='Zallanex.CANbus.Motion' role='Child'>"
                + "<Parameter id='256' name='Cycle' type='UDINT' value='" + cycle + "'/><Parameter id='257' name='Sync' type='BOOL' value='" + sync + "'/></Connector></Device>";
        }

        public static string Pci(string cards)
        {
            return "<Connector id='13' interface='Zallanex.Mxxx.PCI' role='Parent' explicit='true' visibleName='PCI'>" + cards + "</Connector>";
        }

        public static string LineSettings(string bauds, string dataBits)
        {
            // Both settings are INT elements of parameter 10000. Serial1 places this block before
            // the manager device.
            return "<Parameter id='10000' name='Serial line' type='CFG'>" + E("Bauds", bauds) + E("DataFormat", dataBits) + "</Parameter>";
        }

        /// <summary>The embedded serial line with a manager of a type, plugged by a connector with the parameters.</summary>
        public static string Serial1(string bauds, string dataBits, int managerType, string managerParameters)
        {
            // The line settings sit on connector 14 itself, while managerParameters fill the
            // manager's child connector one level below.
            return "<Connector id='14' interface='Zallanex.Mxxx.Serial1' role='Parent' explicit='true' visibleName='Serial_Line_1'>" + LineSettings(bauds, dataBits)
                + "<Device name='Manager' type='" + managerType + "' id='SL' deviceName='Manager'><Connector id='1' interface='Zallanex.Mxxx.Serial1' role='Child'>"
                + managerParameters + "</Connector></Device></Connector>";
        }

        /// <summary>A TM5 bus manager with a bus cycle time and modules on a bus that takes maxModules, each drawing its TM5 current.</summary>
        public static string Tm5(string cycle, int maxModules, params int[] draws)
        {
            string modules = "";
            // Each draw becomes a module named Module0, Module1 and so on, with that many mA on
            // the TM5 bus, no sensor draw and no 24 V supply. For example, Tm5("1000", 4, 300,
            // 800) makes two modules drawing 1100 mA against the bus's 1000.
            for (int i = 0; i < draws.Length; i++)
                modules += Tm5Module("Module" + i, draws[i], 0, 0);
            return Tm5Bus(cycle, maxModules, modules);
        }

        /// <summary>The bus provides 1000 mA on the TM5 bus and on the 24 VDC I/O supply.</summary>
        public static string Tm5Bus(string cycle, int maxModules, string modules)
        {
            // The manager holds the bus cycle time (16777218) and a bus length of 2. The modules
            // follow the bus's parent connector, whose adapter caps them at maxModules.
            return "<Device name='TM5_Manager' type='4200' id='TM5_MANAGER' deviceName='TM5 Manager'>"
                + "<Parameter id='16777218' name='Bus cycle time' type='UDINT' value='" + cycle + "'/><Parameter id='33488905' name='Bus length' type='UINT' value='2'/>"
                + "<Connector id='1' interface='Zallanex.Mxxx.XbusEmbedded' role='Child'/><Connector id='2' interface='Zallanex.M258.TM5' role='Parent'/>"
                + "<Device name='TM5_Bus' type='4201' id='TM5_BUS' deviceName='TM5 bus' orderNumber='TM5'>"
                + "<Parameter id='0x90000003' name='TM5' type='UINT' value='1000'/><Parameter id='0x90000004' name='24V' type='UINT' value='1000'/>"
                + "<Connector id='1' interface='Zallanex.M258.TM5' role='Child'/><Connector id='2' interface='Zallanex.M258.TM5.Bus' role='Parent'><Adapter modules='0' maxDevices='" + maxModules + "'/></Connector>"
                + modules + "</Device></Device>";
        }

        /// <summary>A TM5 module with its power parameters (mA).</summary>
        public static string Tm5Module(string name, int tm5, int sensors, int provides24V)
        {
            // The module's TM5 draw uses id 0x90000005, while the bus's TM5 supply uses
            // 0x90000003. The 24V id 0x90000004 is the same on both.
            return "<Device name='" + name + "' type='4210' id='M' deviceName='M'><Connector id='1' interface='Zallanex.M258.TM5.Bus' role='Child'>"
                + "<Parameter id='0x90000005' name='TM5' type='UINT' value='" + tm5 + "'/><Parameter id='0x90000002' name='Sensors' type='UINT' value='" + sensors + "'/>"
                + "<Parameter id='0x90000004' name='24V' type='UINT' value='" + provides24V + "'/></Connector></Device>";
        }
    }
}
