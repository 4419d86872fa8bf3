/*
 * XAML markup extension that turns a localization key into a KeyGesture. The key is set through
 * the write-only LocKey property. ProvideValue looks the text up with the culture forced to
 * English and parses the result with KeyGestureConverter.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    internal class LocalizedInputGestureMarkup : MarkupExtension
    {
        #region Fields
        private string locKey = string.Empty;
        #endregion

        #region Properties

        // Use a String property to use the default markup extension string type converter:
        public string LocKey
        {
            set { locKey = value; }
        }

        #endregion

        #region Overrides
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Get the resource string:
            var locText = new Loc(locKey)
            {
                ForceCulture = "en" //always use en because LocalizedInputGestureMarkup will automatically trigger load of resourses for any culture which is passed
            };
            string locString = locText.Text;

            // Return the keyGesture instance for the given key:
            var keyGestureConverter = new KeyGestureConverter();
            // KeyGestureConverter throws if the text is not a valid gesture, so the resource text
            // must use its format, for example "Ctrl+S".
            return keyGestureConverter.ConvertFromString(locString);
        }

        #endregion
    }
}
