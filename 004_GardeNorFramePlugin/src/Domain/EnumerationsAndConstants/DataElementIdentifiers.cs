/*
 * Holds the string identifier of the Modbus address data element.
 */
namespace GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants
{
    public class DataElementIdentifiers
    {
        // SECTION_DataElement_Modbus
        public const string MODBUS_ADDRESS = "Address";
    }
}
