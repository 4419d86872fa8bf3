/*
 * Validates an HMI device name in WPF bindings: names longer than 32 characters fail with a length
 * message, and shorter ones pass or fail by DeviceObjectHelper.IsIdentifier.
 */
namespace GardeNor.Frame.Plugin.Controls.ValidationRules
{
	#region USING STATEMENTS

	using System.Windows;
	using System.Windows.Controls;
	using GardeNor.Frame.Plugin.CoDeSys;
	using GardeNor.Frame.Plugin.Localisation;

	#endregion

	class HMIDeviceNameValidationRule : ValidationRule
	{
		public override ValidationResult Validate( object value, System.Globalization.CultureInfo cultureInfo )
		{
			string names = value.ToString();
			// A 33-character name fails here without the identifier check.
			if ( names != null && names.Length <= 32 )
			{
				bool check = DeviceObjectHelper.IsIdentifier( names );
				return new ValidationResult( check, new Loc( "Project:InvalidIdentifier_ErrorMsg_txt" ).Text );
			}
			else
			{
				return new ValidationResult( false, new Loc( "Project:HMIDeviceIdentifierTooLong_ErrorMsg_txt" ).Text );
			}
		}
	}
}
