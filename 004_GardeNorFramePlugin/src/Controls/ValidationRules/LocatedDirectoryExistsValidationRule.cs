/*
 * WPF validation rule that fails unless the entered located path maps to an existing directory.
 */
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Controls.ValidationRules
{
    public class LocatedDirectoryExistsValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value is first turned into a system path by PathTransformer. The failure text is
            // a localised resource looked up by key.
            string path = PathTransformer.LocatedPathToSystemPath(value.ToString());
            if (!Directory.Exists(path))
            {
                return new ValidationResult(false, new Localisation.Loc("Default:Not_Valid_Directory_Msg").Text);
            }
            return new ValidationResult(true, null);
        }
    }
}
