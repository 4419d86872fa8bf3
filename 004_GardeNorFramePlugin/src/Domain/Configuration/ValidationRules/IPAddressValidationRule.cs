/*
 * WPF validation rule for IP address text entered as a parameter value. It checks only when a
 * helper is attached and that helper holds a parameter to validate; otherwise every input passes.
 * When it checks, IPAddress.TryParse must succeed, and an IPv4 result must also have been typed as
 * four dot-separated parts.
 */
using System.Globalization;

using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

using GardeNor.Frame.Plugin.CoDeSys;

using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Domain.Configuration.ValidationRules
{
    public class IPAddressValidationRule : ValidationRule
    {
        private ParameterValueValidationRuleDependencyObjectHelper parameterValueValidationRuleDependencyObjectHelper;

        public ParameterValueValidationRuleDependencyObjectHelper ParameterValueValidationRuleDependencyObjectHelper
        {
            get
            {
                return parameterValueValidationRuleDependencyObjectHelper;
            }

            set
            {
                parameterValueValidationRuleDependencyObjectHelper = value;
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (this.parameterValueValidationRuleDependencyObjectHelper != null)
            {
                IParameterValueObject currentValue = this.parameterValueValidationRuleDependencyObjectHelper.ParameterToValidate;

                if (currentValue != null)
                {
                    // check if ip address is valid
                    IPAddress ipAddress;

                    bool ipAddressIsValid =
                        IPAddress.TryParse(value.ToString(), out ipAddress)
                        && (ipAddress.AddressFamily != AddressFamily.InterNetwork || value.ToString().Split('.').Length == 4);

                    if (ipAddressIsValid)
                        return ValidationResult.ValidResult;
                    else
                        return new ValidationResult(false, new Loc("Configuration:Parameter_Value_IsNotValidIPAddress_txt").Text);
                }

            }

            return ValidationResult.ValidResult;
        }
    }
}
