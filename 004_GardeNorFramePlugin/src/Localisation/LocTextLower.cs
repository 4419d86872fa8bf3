/*
 * Markup extension that supplies localized text in lower case, using the forced culture, or the
 * default one, for the casing rules. ProvideValue passes through a null or LocalizeExtension
 * result from the base and otherwise accepts only a string.
 */
using System;
using System.Windows.Markup;
using System.Reflection;

namespace GardeNor.Frame.Plugin.Localisation
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocTextLower : Loc
    {
        #region Ctor.

        public LocTextLower()
        {
        }

        public LocTextLower(string key)
            : base(key)
        {
        }

        #endregion

        #region Overridings

        protected override string FormatText(string target)
        {
            return target.ToLower(GetForcedCultureOrDefault());
        }

        /// <summary>
        /// Any other result type raises NotSupportedException naming the resource key and the
        /// actual type, so a key bound to a non-text resource fails at load time.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var retVal = base.ProvideValue(serviceProvider);

            if (retVal == null) return null;
            if (retVal is LocalizeExtension) return retVal;

            if (retVal.GetType().Equals(typeof(string)))
            {
                return retVal;
            }
            else
            {
                throw new NotSupportedException(string.Format("ResourceKey '{0}' returns '{1}' which is not type of System.String"
                                                              , Key, retVal.GetType().FullName));
            }
        }

        /// <summary>
        /// When the value changes, it is looked up again with the same assembly, dictionary, key
        /// and culture, and passed through FormatOutput before being set.
        /// </summary>
        protected override void HandleNewValue()
        {
            // look up the object
            var retVal = LocalizeDictionary.Instance.GetLocizedObject<object>(Assembly, Dict, Key, GetForcedCultureOrDefault());

            // provice the new value
            SetNewValue(FormatOutput(retVal));
        }

        #endregion
    }
}
