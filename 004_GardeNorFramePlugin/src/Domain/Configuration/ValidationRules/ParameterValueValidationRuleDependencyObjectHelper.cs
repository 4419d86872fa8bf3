/*
 * Carries an IParameterValueObject as a dependency property, so the value can be set through WPF
 * binding. Registered without metadata, it defaults to null and has no change callback.
 */
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.ValidationRules
{
	public class ParameterValueValidationRuleDependencyObjectHelper : FrameworkElement
	{
		public static readonly DependencyProperty ParameterToValidateProperty = System.Windows.DependencyProperty.Register("ParameterToValidate", typeof(GardeNor.Frame.Plugin.CoDeSys.IParameterValueObject), typeof(ParameterValueValidationRuleDependencyObjectHelper));
		
		public GardeNor.Frame.Plugin.CoDeSys.IParameterValueObject ParameterToValidate
		{
			get
			{
				return (GardeNor.Frame.Plugin.CoDeSys.IParameterValueObject)GetValue(ParameterToValidateProperty);
			}
			set
			{
				SetValue(ParameterToValidateProperty, value);
			}
		}
	}
}
