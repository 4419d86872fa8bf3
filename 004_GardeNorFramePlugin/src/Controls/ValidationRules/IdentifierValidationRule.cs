/*
 * WPF validation rule that accepts a value only when its string form passes
 * DeviceObjectHelper.IsIdentifier, and otherwise reports a localised error text.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using GardeNor.Frame.Plugin.CoDeSys;
using Loc = GardeNor.Frame.Plugin.Localisation.Loc;

namespace GardeNor.Frame.Plugin.Controls.ValidationRules
{
    /// <summary>
    /// Check if a string is a valid IDentifier
    /// </summary>
    class IdentifierValidationRule : ValidationRule
    {
        public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            String name = value.ToString();
            bool bIsIdentifier = DeviceObjectHelper.IsIdentifier(name);
            // The message is attached even to a valid result; WPF shows error content only when
            // the result is invalid.
            var valRule = new ValidationResult(bIsIdentifier, new Loc("Project:InvalidIdentifier_ErrorMsg_txt").Text);

            return valRule;
        }
    }
}
