/*
 * WPF markup extension that returns localised strings in upper case, using the forced culture or
 * the default and turning ß into SS. HandleNewValue fetches the value from the localisation
 * dictionary and passes it through FormatOutput. ProvideValue accepts only a null,
 * LocalizeExtension or string result.
 */
using System;
using System.Windows.Markup;

namespace GardeNor.Frame.Plugin.Localisation
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocTextUpper : Loc
    {
        public LocTextUpper()
        {
        }

        public LocTextUpper(string key)
            : base(key){}

        protected override string FormatText(string target)
        {
            // The ß replacement runs after culture-aware upper-casing and catches any ß that
            // ToUpper left unchanged.
            return target.ToUpper(GetForcedCultureOrDefault()).Replace("ß", "SS");
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            object output = base.ProvideValue(serviceProvider);

            if (output == null)
                return null;

            if (output is LocalizeExtension)
                return output;

            if (output.GetType().Equals(typeof(string)))
            {
                return output;
            }

            throw new NotSupportedException(string.Format("ResourceKey '{0}' returns '{1}' which is not type of System.String", Key,
                                                          output.GetType().FullName));
        }

        protected override void HandleNewValue()
        {
            var ob = LocalizeDictionary.Instance.GetLocizedObject<object>(Assembly, Dict, Key, GetForcedCultureOrDefault());
            SetNewValue(FormatOutput(ob));
        }
    }
}
