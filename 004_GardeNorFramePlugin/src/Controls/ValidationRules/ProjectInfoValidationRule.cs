using System;
using System.Windows.Controls;
using System.Globalization;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Controls.ValidationRules
{
    class ProjectInfoValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string input = value.ToString();
            bool isValid = (input.IndexOfAny(new char[] { '(', ')', ',' }) < 0);
            // The localised message is attached in both cases; WPF shows it only when isValid is
            // false.
            ValidationResult result = new ValidationResult(isValid, new Loc("Properties:ProjectInfo_ErrorMsg_txt").Text);
            return result;
        }
    }
}
