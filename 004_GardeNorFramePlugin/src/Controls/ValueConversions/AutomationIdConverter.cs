/*
 * Turns a bound string into an automation id through an IValueConverter. The converter parameter
 * is a '|'-separated list of "key:arg1,arg2" options. Options are parsed into a dictionary, the
 * "remove" arguments are deleted from the text, and the "append" arguments are added to the end.
 * Finally, every space is stripped. For example, "Save File" with "remove:File|append:Btn,1"
 * becomes "Save " and then "Save Btn1", which ends as "SaveBtn1".
 */
namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// We can not allow <![CDATA[<space>]]> in the automation id. TextHelper.Translation is returning string with <![CDATA[<space>]]> in it.
    /// <![CDATA[<space>]]> must not be used as value for automation id
    /// This is explained at:
    /// http://www.codeproject.com/Articles/752818/Explaining-AutomationProperties-AutomationId-AutomationId-vs-x-Name
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class AutomationIdConverter : IValueConverter
    {
        private const string REMOVE = "remove";
        private const string APPEND = "append";

        public object Convert(object value, Type targetType, object encodedOptions, System.Globalization.CultureInfo culture)
        {
            var decodedOptions = new Dictionary<string, string[]>();

            if (encodedOptions != null)
            {
                // Each key may appear only once, because extractParam uses Dictionary.Add, which
                // rejects duplicates.
                var options = encodedOptions.ToString().Split('|');
                Array.ForEach(options, op => extractParam(decodedOptions, op));
            }

            var interimValue = processOptions(value.ToString(), decodedOptions);

            // Spaces are removed after appending, so spaces inside appended arguments are also
            // stripped.
            return interimValue.Replace(" ", "");
        }

        private static void extractParam(IDictionary<string, string[]> options, string option)
        {
            var param = option.Split(':');
            var key = param[0];
            var arg = param[1].Split(',');

            options.Add(key, arg);
        }

        /// <summary>
        /// Removal always runs before appending, whatever order the options were written in.
        /// Replace is case-sensitive and removes every occurrence of each argument.
        /// </summary>
        private static string processOptions(string value, IDictionary<string, string[]> options)
        {
            var interimValue = value;

            if (options.Keys.Contains(REMOVE))
            {
                var removeParams = options[REMOVE];
                Array.ForEach(removeParams, param => interimValue = interimValue.Replace(param, ""));
            }

            if (options.Keys.Contains(APPEND))
            {
                var appendParams = options[APPEND];
                Array.ForEach(appendParams, param => interimValue += param);
            }

            return interimValue;
        }

        /// <summary>
        /// Conversion is one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
