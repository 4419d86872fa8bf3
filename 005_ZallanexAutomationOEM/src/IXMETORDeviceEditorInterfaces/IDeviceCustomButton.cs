// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>A button a rule may add to the parameter editor.</summary>
    public interface IDeviceCustomButton
    {
        void OnClick();

        string Text();

        bool Visible();
    }
}
