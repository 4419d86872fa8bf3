// Part of the maker's library Zallanex.Automation.OEM.MxxxCustomParameterValidation,
// used by the expert I/O and serial line checks of part 001.
using System;
using System.Globalization;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.MxxxCustomParameterValidation
{
    public static class CustomParameterValidation
    {
        private const long SerialLineParameterId = 10000;
        private const string Baudrate = "Bauds";
        private const int BitsPerCharacter = 11;

        /// <summary>
        /// A value is valid when it is one of its enumeration's values, or when it is a number within
        /// the element's bounds (an element without bounds takes any value). Else message says why.
        /// </summary>
        public static bool IsParameterValid(IDeviceObject device, IConnector connector, IParameter parameter, IDataElement element, out string message)
        {
            message = string.Empty;
            string value = element.Value ?? string.Empty;
            string name = "'" + parameter.VisibleName + (element == (IDataElement)parameter ? "" : "." + element.VisibleName) + "' of '" + DeviceName(device) + "'";
            if (element.IsEnumeration)
            {
                foreach (IEnumerationValue enumValue in ((IEnumerationDataElement)element).EnumerationValues)
                    if (((IEnumerationDataElement)element).GetValueForEnumeration(enumValue) == value)
                        return true;
                message = string.Format("The value '{0}' of {1} is none of its choices.", value, name);
                return false;
            }
            if (element.MinValue == null && element.MaxValue == null)
                return true;
            decimal number, min, max;
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            {
                message = string.Format("The value '{0}' of {1} is not a number.", value, name);
                return false;
            }
            if ((element.MinValue != null && decimal.TryParse(element.MinValue, NumberStyles.Number, CultureInfo.InvariantCulture, out min) && number < min)
                || (element.MaxValue != null && decimal.TryParse(element.MaxValue, NumberStyles.Number, CultureInfo.InvariantCulture, out max) && number > max))
            {
                message = string.Format("The value {0} of {1} is out of its range {2}..{3}.", value, name, element.MinValue ?? "", element.MaxValue ?? "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The interframe delay (ms) of a Modbus IO scanner must be a whole number and last at least
        /// the silence of 3.5 characters (11 bits each) at the baud rate of the serial line the scanner
        /// is plugged into. Else message says why.
        /// </summary>
        public static bool InterframeDelayValidate4IOScanner(string value, IDeviceObject device, IConnector connector, ref string message)
        {
            int delay;
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out delay) || delay < 0)
            {
                message = string.Format("The interframe delay '{0}' of '{1}' is not a whole number of milliseconds.", value, DeviceName(device));
                return false;
            }
            IConnector7 line;
            global::MxxxCommon.Tools.GetUsedConnector(device, out line);
            IParameter serialLine = line == null ? null : line.HostParameterSet.GetParameter(SerialLineParameterId);
            int baudrate;
            if (serialLine == null || serialLine[Baudrate] == null || !int.TryParse(serialLine[Baudrate].Value, out baudrate) || baudrate <= 0)
                return true;
            int minimum = (int)Math.Ceiling(3.5 * BitsPerCharacter * 1000 / baudrate);
            if (delay < minimum)
            {
                message = string.Format("The interframe delay of '{0}' must be at least {1} ms at {2} bauds.", DeviceName(device), minimum, baudrate);
                return false;
            }
            return true;
        }

        private static string DeviceName(IDeviceObject device)
        {
            return device.MetaObject != null ? device.MetaObject.Name : device.DeviceInfo.Name;
        }
    }
}
