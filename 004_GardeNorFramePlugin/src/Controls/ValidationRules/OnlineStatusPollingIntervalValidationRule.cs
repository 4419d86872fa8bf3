/*
 * Validates a polling interval typed into a WPF binding. The text must parse as an int and be at
 * least 1000. Non-numeric text, values too large for an int and values below the minimum each get
 * their own localised message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.ValidationRules
{
    public class OnlineStatusPollingIntervalValidationRule : ValidationRule
    {
        /// <summary>
        /// Each key is resolved through Localisation.Loc, and its Text becomes the error content
        /// shown to the user.
        /// </summary>
        private const string MinPollingIntervalKey = "Commissioning:Value_At_Least_1000_Validation";
        private const string WrongValueKey = "Commissioning:Value_Must_Be_Number_Validation";
        private const string WrongValueGreaterThanMaxIntKey = "Commissioning:Value_Between_1000_And_Max_Validation";

        public override ValidationResult Validate( object value, CultureInfo cultureInfo )
        {
            string stringPollingInterval = value.ToString();
            int result;

            // Checks the pollingInterval is a valid integer
            bool isValid = int.TryParse( stringPollingInterval, out result );

            // When TryParse fails, int.Parse is run on the same text only to learn why:
            // "3000000000" throws OverflowException, while "abc" throws FormatException and falls
            // through to the generic message.
            if( !isValid )
            {
                try
                {
                    // Distinguishes an out of range integer from a non-numeric value
                    int.Parse( stringPollingInterval );
                }
                catch( System.OverflowException )
                {
                    // The localised text is used as a format string, with int.MaxValue passed as
                    // its first argument.
                    return new ValidationResult( false, string.Format( new Localisation.Loc( WrongValueGreaterThanMaxIntKey ).Text, int.MaxValue ) );
                }
                catch( System.FormatException )
                {
                }
                return new ValidationResult( false, new Localisation.Loc( WrongValueKey ).Text );
            }
            else
            {
                try
                {
                    // Checks if the pollingInterval is less than the minimum value (1000) required
                    if( result < 1000 )
                    {
                        // For example, "999" parses but is rejected here, while "1000" passes.
                        return new ValidationResult( false, new Localisation.Loc( MinPollingIntervalKey ).Text );
                    }
                }
                catch( System.OverflowException )
                {
                    return new ValidationResult( false, string.Format( new Localisation.Loc( WrongValueGreaterThanMaxIntKey ).Text, int.MaxValue ) );
                }
            }

            return new ValidationResult( true, null );
        }
    }
}
