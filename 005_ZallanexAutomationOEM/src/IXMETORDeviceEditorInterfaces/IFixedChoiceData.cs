// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>One entry of a fixed-choice cell: the text shown and the value stored.</summary>
    public interface IFixedChoiceData
    {
        string VisibleName { get; }

        string Value { get; }
    }
}
