// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces (absent from the first commit), written from its callers.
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
