// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Rules a parameter editor asks before and while a value is edited.</summary>
    public interface IBaseDeviceParameterRules
    {
        /// <summary>True when the value may be stored.</summary>
        bool CheckRules(long parameterId, string fieldName, object value);

        bool IsEnabled(long parameterId, string fieldName);

        void SaveValue(long parameterId, string fieldName, object value);

        event ParameterModified parameterModified;
    }
}
