using System.Windows.Markup;

namespace GardeNor.Frame.Plugin.Localisation
{
    /// <summary>
    /// A localised text, named "Dict:Key" after a LanguageFiles resource; subclasses shape the text
    /// through FormatText.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class Loc : LocalizeExtension
    {
        public Loc()
        {
        }

        public Loc(string key)
            : base(key)
        {
        }

        /// <summary>
        /// The text for the current (or forced) culture; null when the resource does not exist.
        /// </summary>
        public string Text
        {
            get { return FormatOutput(LocalizeDictionary.Instance.GetLocizedObject<object>(Assembly, Dict, Key, GetForcedCultureOrDefault())) as string; }
        }

        protected virtual string FormatText(string target)
        {
            return target;
        }

        protected override object FormatOutput(object input)
        {
            var text = input as string;
            return text == null ? input : FormatText(text);
        }
    }
}
