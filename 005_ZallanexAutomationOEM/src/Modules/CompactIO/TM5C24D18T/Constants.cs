/*
 * Groups fixed parameter identifiers for the TM5C24D18T module by slot, next to a shared "0" value
 * for an off setting. Slots 0 and 1 each carry only a filter identifier. Slots 2 to 4 each carry a
 * status-information identifier and a dynamic-parameter identifier.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Controls.Controls;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C24D18T
{
    internal static class Constants
    {
        /// <summary>
        /// String form of the off choice, kept as a string so it can be compared with parameter
        /// values that are held as text.
        /// </summary>
        public const string Off = "0";

        public class Slot0
        {
            public const long FilterId = 50659346;
        }
        public class Slot1
        {
            public const long FilterId = 50659378;
        }
        public class Slot2
        {
            public const long StatusInfoId = 2147483724;
            public const long DynamicParameterId = 50331742;
        }
        public class Slot3
        {
            public const long StatusInfoId = 2147483749;
            public const long DynamicParameterId = 50331774;
        }
        public class Slot4
        {
            public const long StatusInfoId = 2147483774;
            public const long DynamicParameterId = 50331806;
        }
    }

}
