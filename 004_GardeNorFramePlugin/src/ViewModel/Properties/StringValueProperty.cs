/*
 * Holds one editable string value for the properties screen.
 */
namespace GardeNor.Frame.Plugin.ViewModel.Properties
{
    public class StringValueProperty
    {
        public string StringValue { get; set; }
    }
}
