/*
 * WPF validation rule that checks an entered parameter value against the integer minimum and
 * maximum of the parameter its helper object supplies. Without a helper or a parameter, every
 * input passes. Otherwise the result depends on whether the input and both bounds parse as
 * integers.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Domain.Configuration.ValidationRules 
{
	
	public class ParameterValueValidationRule : ValidationRule
	{
		
		private ParameterValueValidationRuleDependencyObjectHelper parameterValueValidationRuleDependencyObjectHelper;

		public ParameterValueValidationRuleDependencyObjectHelper ParameterValueValidationRuleDependencyObjectHelper
		{
			get { return parameterValueValidationRuleDependencyObjectHelper; }
            set { parameterValueValidationRuleDependencyObjectHelper = value; }
		}
		
		public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
		{
			if (parameterValueValidationRuleDependencyObjectHelper != null)
			{
				IParameterValueObject parameterValueObj = parameterValueValidationRuleDependencyObjectHelper.ParameterToValidate;
				if (parameterValueObj != null)
				{
					string userParameterValueStr = (string)value;
				
					int userParameterValue;
					// The input is parsed with the invariant culture and the Number style, so
					// group separators and surrounding spaces are accepted, e.g. "1,000" gives
					// 1000. The bounds are parsed with the current culture.
					bool isNumber = Int32.TryParse(userParameterValueStr, NumberStyles.Number, CultureInfo.InvariantCulture, out userParameterValue);
				
				    int minValue;
				    bool hasMinValue = Int32.TryParse(parameterValueObj.MinValue, out minValue);
				    int maxValue;
				    bool hasMaxValue = Int32.TryParse(parameterValueObj.MaxValue, out maxValue);
				
				    // When either bound is missing, any integer passes; the result is still valid
				    // and only carries a note that the range is unknown.
				    if (!(hasMinValue && hasMaxValue) && isNumber)
				    {
				        return new ValidationResult(true, new Loc("Configuration:Parameter_Value_Range_Undetermined").Text);
				    }
				    
				    if (!isNumber)
					{
						// not a valid number - a user cannot input something like that
						return 
						    !(hasMinValue && hasMaxValue) ? 
						    new ValidationResult(false, new Loc("Configuration:Parameter_Value_Must_Be_Number").Text) 
						    : new ValidationResult(false, string.Format(new Loc("Configuration:Parameter_Value_Invalid").Text, parameterValueObj.MinValue, parameterValueObj.MaxValue));
					}
				
				    // Both bounds are inclusive: with minimum 1 and maximum 247, the values 1 and
				    // 247 pass while 0 and 248 fail.
				    if (userParameterValue < minValue || userParameterValue > maxValue)
					{
						// outside the valid range
						return new ValidationResult(false, string.Format(new Loc("Configuration:Parameter_Value_Out_Of_Range").Text, parameterValueObj.MinValue, parameterValueObj.MaxValue));
					}
				}
			}
			
			return ValidationResult.ValidResult;
		}
	}
}
