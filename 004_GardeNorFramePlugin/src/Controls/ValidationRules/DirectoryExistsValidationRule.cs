/*
 * Checks that a bound value's string form names an existing directory, returning a localised error
 * message when it does not.
 */
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Controls.ValidationRules
{
    public class DirectoryExistsValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var directory = value.ToString();
            // Directory.Exists returns false for empty or malformed paths, so these fail
            // validation without throwing.
            if (!Directory.Exists(directory))
            {
                return new ValidationResult(false, new Loc("Default:Not_Valid_Directory_Msg").Text);
            }

            return new ValidationResult(true, null);
        }
    }
}
