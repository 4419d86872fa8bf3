// Stand-in for the maker's rule plug-ins (see EditorPlugIns.csproj): how they check an edited
// value against its parameter and turn it into the text the parameter stores.
using System.Collections.Generic;
using System.Globalization;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace EditorPlugIns
{
    internal static class EditedValue
    {
        private static readonly Dictionary<string, decimal[]> IntegerRanges = new Dictionary<string, decimal[]>
        {
            { "SINT", new decimal[] { sbyte.MinValue, sbyte.MaxValue } },
            { "USINT", new decimal[] { 0, byte.MaxValue } },
            { "BYTE", new decimal[] { 0, byte.MaxValue } },
            { "INT", new decimal[] { short.MinValue, short.MaxValue } },
            { "UINT", new decimal[] { 0, ushort.MaxValue } },
            { "WORD", new decimal[] { 0, ushort.MaxValue } },
            { "DINT", new decimal[] { int.MinValue, int.MaxValue } },
            { "UDINT", new decimal[] { 0, uint.MaxValue } },
            { "DWORD", new decimal[] { 0, uint.MaxValue } },
            { "LINT", new decimal[] { long.MinValue, long.MaxValue } },
            { "ULINT", new decimal[] { 0, ulong.MaxValue } },
            { "LWORD", new decimal[] { 0, ulong.MaxValue } },
        };

        /// <summary>The parameter itself for an empty field name, else its sub-element of that identifier; null when missing.</summary>
        public static IDataElement Find(IParameter parameter, string fieldName)
        {
            if (parameter == null || string.IsNullOrEmpty(fieldName))
                return parameter;
            return parameter.SubElements[fieldName];
        }

        /// <summary>
        /// A choice is one of the element's own. A number must be of the element's IEC type (an
        /// integer within the type's range, or a real) and within the element's limits. Values of
        /// other types (strings, ...) are taken as they are.
        /// </summary>
        public static bool Check(IDataElement element, object value)
        {
            if (element == null || value == null)
                return false;
            if (value is FixedChoiceCellTreeTableViewCellData || value is IFixedChoiceData)
                return true;
            string type = element.BaseType.StartsWith("std:") ? element.BaseType.Substring(4) : element.BaseType;
            decimal[] range;
            bool integer = IntegerRanges.TryGetValue(type, out range);
            if (!integer && type != "REAL" && type != "LREAL")
                return true;
            decimal number, limit;
            if (!decimal.TryParse(value.ToString(), integer ? NumberStyles.Integer : NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            if (integer && (number < range[0] || number > range[1]))
                return false;
            if (decimal.TryParse(element.MinValue, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && number < limit)
                return false;
            return !(decimal.TryParse(element.MaxValue, NumberStyles.Float, CultureInfo.InvariantCulture, out limit) && number > limit);
        }

        /// <summary>The text stored for a value: an enumeration's value, a boolean's name (TRUE, FALSE), else the value's text.</summary>
        public static string Text(IDataElement element, object value)
        {
            IFixedChoiceData choice = value as IFixedChoiceData;
            if (choice == null)
                return value.ToString();
            return element.IsEnumeration ? choice.Value : choice.VisibleName;
        }
    }
}
