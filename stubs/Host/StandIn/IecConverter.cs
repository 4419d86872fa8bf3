// Stand-in for the host's API: IEC integer literals such as 42, 16#FF, 2#1010_0000, UDINT#16#80.
using System;
using System.Globalization;
using _3S.CoDeSys.Core.LanguageModel;

namespace _3S.CoDeSys.StandIn
{
    public class IecConverter : IConverterFromIEC, IConverterToIEC
    {
        private readonly bool bUpperCase;
        private readonly bool bRadixPrefix;
        private readonly DisplayMode mode;

        public IecConverter() : this(true, true, DisplayMode.Decimal) { }

        public IecConverter(bool bUpperCase, bool bRadixPrefix, DisplayMode mode)
        {
            this.bUpperCase = bUpperCase;
            this.bRadixPrefix = bRadixPrefix;
            this.mode = mode;
        }

        public void GetInteger(string stLiteral, out object value, out TypeClass typeClass)
        {
            string text = stLiteral.Trim().Replace("_", "");
            typeClass = TypeClass.DInt;
            bool typed = false;
            int hash = text.IndexOf('#');
            if (hash > 0 && !char.IsDigit(text[0]))
            {
                typeClass = (TypeClass)Enum.Parse(typeof(TypeClass), text.Substring(0, hash), true);
                typed = true;
                text = text.Substring(hash + 1);
            }
            int radix = 10;
            hash = text.IndexOf('#');
            if (hash > 0)
            {
                radix = int.Parse(text.Substring(0, hash), CultureInfo.InvariantCulture);
                text = text.Substring(hash + 1);
            }
            bool negative = text.StartsWith("-");
            ulong magnitude = Convert.ToUInt64(negative || text.StartsWith("+") ? text.Substring(1) : text, radix);
            if (negative)
            {
                value = -(long)magnitude;
                if (!typed)
                    typeClass = (long)value >= int.MinValue ? TypeClass.DInt : TypeClass.LInt;
            }
            else
            {
                value = magnitude;
                if (!typed)
                    typeClass = magnitude <= int.MaxValue ? TypeClass.DInt : magnitude <= uint.MaxValue ? TypeClass.UDInt : TypeClass.ULInt;
            }
        }

        public string GetInteger(object value, TypeClass typeClass)
        {
            ulong bits = value is ulong || value is uint || value is ushort || value is byte
                ? Convert.ToUInt64(value)
                : unchecked((ulong)Convert.ToInt64(value));
            switch (mode)
            {
                case DisplayMode.Hexadecimal:
                    string hex = bits.ToString(bUpperCase ? "X" : "x");
                    return bRadixPrefix ? "16#" + hex : hex;
                case DisplayMode.Binary:
                    return (bRadixPrefix ? "2#" : "") + Convert.ToString(unchecked((long)bits), 2);
                case DisplayMode.Octal:
                    return (bRadixPrefix ? "8#" : "") + Convert.ToString(unchecked((long)bits), 8);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
