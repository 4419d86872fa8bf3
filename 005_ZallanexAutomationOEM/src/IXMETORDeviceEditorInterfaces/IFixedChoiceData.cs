// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces (absent from the first commit), written from its callers.
namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>One entry of a fixed-choice cell: the text shown and the value stored.</summary>
    public interface IFixedChoiceData
    {
        string VisibleName { get; }

        string Value { get; }
    }
}
