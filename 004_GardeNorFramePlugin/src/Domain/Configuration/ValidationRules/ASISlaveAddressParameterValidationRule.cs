/*
 * Checks text typed for an ASI slave address parameter in a WPF binding. The helper supplies the
 * parameter; with no helper or no parameter, every value passes. Otherwise the text is converted
 * from ASI address notation, parsed as an invariant-culture integer, and must lie between 0 and 63
 * inclusive; either failure returns a localized message.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Domain.Configuration.ValidationRules
{
    public class ASISlaveAddressParameterValidationRule : ValidationRule
    {
        /// <summary>
        /// Settable through the public property; while it is null, Validate skips all checks.
        /// </summary>
        private ParameterValueValidationRuleDependencyObjectHelper parameterValueValidationRuleDependencyObjectHelper;
        private const Int32 addressParameterMinValue = 0;
        private const Int32 addressParameterMaxValue = 31;
        /// <summary>
        /// Upper bound used by the range check, so values 32 to 63 are accepted.
        /// </summary>
        private const Int32 addressParameterExtendedMaxValue = 63;

        public ParameterValueValidationRuleDependencyObjectHelper ParameterValueValidationRuleDependencyObjectHelper
        {
            get { return this.parameterValueValidationRuleDependencyObjectHelper; }
            set { this.parameterValueValidationRuleDependencyObjectHelper = value; }
        }

        /// <summary>
        /// Implementation of the ValidationRule.Validate method
        /// </summary>
        /// <param name="value">The value to validate</param>
        /// <param name="cultureInfo">The culture information</param>
        /// <returns>Validation result</returns>
        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (parameterValueValidationRuleDependencyObjectHelper != null)
            {
                IParameterValueObject parameter = parameterValueValidationRuleDependencyObjectHelper.ParameterToValidate;

                if (parameter != null)
                {
                    // The value is cast to String, so a non-string input throws instead of
                    // returning a failed result.
                    String resultToEvaluate = ASIAddressConversion.ConvertFromASIAddressFormat((String)value);

                    Int32 addressParameter;
                    // NumberStyles.Number allows surrounding whitespace, a sign and a zero
                    // fraction, so " 12.0" parses as 12 while "12.5" fails.
                    bool canConvert = Int32.TryParse(resultToEvaluate, NumberStyles.Number, CultureInfo.InvariantCulture, out addressParameter);
                    if (!canConvert)
                    {
                        return new ValidationResult(false, string.Format(new Localisation.Loc("Configuration:Parameter_Value_Invalid").Text, addressParameterMinValue, addressParameterMaxValue));
                    }

                    // For example, 63 passes, while -1 and 64 are rejected as out of range.
                    if (addressParameter < addressParameterMinValue || addressParameter > addressParameterExtendedMaxValue)
                    {
                        return new ValidationResult(false, string.Format(new Localisation.Loc("Configuration:Parameter_Value_Out_Of_Range").Text, addressParameterMinValue, addressParameterMaxValue));
                    }
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
