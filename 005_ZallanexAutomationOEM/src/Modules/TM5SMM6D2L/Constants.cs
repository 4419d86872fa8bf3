/*
 * Holds the parameter ids and enumeration values used by this module's rules. Each option set
 * appears twice: as the string that a choice parameter stores ("str"), and as the ushort code
 * written into configuration output ("conf").
 */
namespace Zallanex.Automation.OEM.Modules.TM5SMM6D2L
{
    /// <summary>
    /// This class lists all the constants used in the module.
    /// </summary>
    public static class Constants
    {
        // Common
        public const long DiInputFilterId = 50659340;
        /// <summary>
        /// DiInputLatchId and DoOutputStatusInfosId have the same numeric values as ids in other
        /// modules' constants, so an id only has meaning within this module's parameter set.
        /// </summary>
        public const long DiInputLatchId = 2147483675;
        public const long DoOutputStatusInfosId = 2147483749;

        // Analog input
        public const long AiChannelTypeId = 2147483774;
        public const long AiInputFilterId = 2147483775;
        public const long AiInputLimitationId = 2147483776;
        public const long AiUpperLimitId = 50659356;
        public const long AiLowerLimitId = 50659354;

        // Analog output
        public const long AoChannelTypeId = 2147483799;

        // Discret I/O
        public const long DigitalInputsId = 50331648;
        public const long DigitalInputLatchId = 50331664;
        public const long DigitalInputLatchQuitId = 50397202;

        // Config output
        public const long ConfigOutput01Id = 50659350;
        public const long ConfigOutput02Id = 50659352;

        // Enum values (str)
        public const string EnumInputLatchOff = "0";

        /// <summary>
        /// Filter strings run from "0" to "7", and each one matches its conf code below; for
        /// example, "3" corresponds to 0x03.
        /// </summary>
        public const string EnumInputLevelFilterOff = "0";
        public const string EnumInputLevelFilterLevel2 = "1";
        public const string EnumInputLevelFilterLevel4 = "2";
        public const string EnumInputLevelFilterLevel8 = "3";
        public const string EnumInputLevelFilterLevel16 = "4";
        public const string EnumInputLevelFilterLevel32 = "5";
        public const string EnumInputLevelFilterLevel64 = "6";
        public const string EnumInputLevelFilterLevel128 = "7";

        // Enum values (conf)
        public const ushort ConfInputLevelFilterOff = 0x00;
        public const ushort ConfInputLevelFilterLevel2 = 0x01;
        public const ushort ConfInputLevelFilterLevel4 = 0x02;
        public const ushort ConfInputLevelFilterLevel8 = 0x03;
        public const ushort ConfInputLevelFilterLevel16 = 0x04;
        public const ushort ConfInputLevelFilterLevel32 = 0x05;
        public const ushort ConfInputLevelFilterLevel64 = 0x06;
        public const ushort ConfInputLevelFilterLevel128 = 0x07;

        // Enum values (str)
        public const string EnumInputLimitationOff = "0";
        /// <summary>
        /// Limitation strings likewise map one to one onto the conf codes 0x00 to 0x07.
        /// </summary>
        public const string EnumInputLimitation16383 = "1";
        public const string EnumInputLimitation8191 = "2";
        public const string EnumInputLimitation4095 = "3";
        public const string EnumInputLimitation2047 = "4";
        public const string EnumInputLimitation1023 = "5";
        public const string EnumInputLimitation511 = "6";
        public const string EnumInputLimitation255 = "7";

        // Enum values (conf)
        public const ushort ConfInputLimitationOff = 0x00;
        public const ushort ConfInputLimitation16383 = 0x01;
        public const ushort ConfInputLimitation8191 = 0x02;
        public const ushort ConfInputLimitation4095 = 0x03;
        public const ushort ConfInputLimitation2047 = 0x04;
        public const ushort ConfInputLimitation1023 = 0x05;
        public const ushort ConfInputLimitation511 = 0x06;
        public const ushort ConfInputLimitation255 = 0x07;

        // Enum values (str)
        public const string EnumAnalogInput10V = "0";
        public const string EnumAnalogInput020mA = "1";
        public const string EnumAnalogInput420mA = "2";

        // Enum values (conf)
        public const ushort ConfAnalogInput10V = 0x00;
        public const ushort ConfAnalogInput020mA = 0x01;
        /// <summary>
        /// This pair breaks the pattern: EnumAnalogInput420mA is "2" but ConfAnalogInput420mA is
        /// 0x03, so the conf code for the analog input type must be looked up, not parsed from the
        /// stored string.
        /// </summary>
        public const ushort ConfAnalogInput420mA = 0x03;

        // Enum values (str)
        public const string EnumAnalogOutput10V = "0";
        public const string EnumAnalogOutput20mA = "1";

        // Enum values (conf)
        public const ushort ConfAnalogOutput10V = 0x00;
        /// <summary>
        /// Output codes match their strings: "0" maps to 0x00 and "1" maps to 0x01.
        /// </summary>
        public const ushort ConfAnalogOutput20mA = 0x01;

        /// <summary>
        /// Two type names for the digital inputs. Both are prefixed with localTypes: and the module
        /// name, and they differ only in their v15 and v63 suffixes.
        /// </summary>
        public const string DigitalInputsTypev15 = "localTypes:TM5SMM6D2L.BitfieldDigitalInputsv15";
        public const string DigitalInputsTypev63 = "localTypes:TM5SMM6D2L.BitfieldDigitalInputsv63";
    }
}
