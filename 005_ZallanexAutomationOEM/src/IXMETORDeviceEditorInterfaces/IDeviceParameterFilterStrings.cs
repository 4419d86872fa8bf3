// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Lets a rule change the type text ("TYPE(min..max)") shown for a parameter.</summary>
    public interface IDeviceParameterFilterStrings
    {
        string FilterTypeString(long parameterId, string fieldName, string type);
    }
}
