// Stand-in for the host's API: an integer cell value with its allowed range.
using System.Globalization;

namespace _3S.CoDeSys.Controls.Controls
{
    public class Range32CellTreeTableViewCellData : GenericCellTreeTableViewCellData
    {
        public Range32CellTreeTableViewCellData(string value, long min, long max, bool signed, object format)
            : base(GenericCellDataType.Range32)
        {
            Value = value;
            Min = min;
            Max = max;
            Signed = signed;
        }

        public string Value { get; set; }
        public long Min { get; private set; }
        public long Max { get; private set; }
        public bool Signed { get; private set; }

        /// <summary>The same range holding the given text, or null when the text is no integer inside the range.</summary>
        public Range32CellTreeTableViewCellData WithValue(string text)
        {
            long number;
            if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) || number < Min || number > Max)
                return null;
            return new Range32CellTreeTableViewCellData(number.ToString(CultureInfo.InvariantCulture), Min, Max, Signed, null);
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
