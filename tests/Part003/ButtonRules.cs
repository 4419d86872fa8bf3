/*
 * Gives a connector editor a rule set that accepts every value and enables every parameter, along
 * with an always visible custom button labelled Scan. Each click adds one to the static Clicks,
 * which all instances share, so a test compares it before and after clicking. The type is found
 * through the GUID in its TypeGuid attribute.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Tests.Part003
{
    /// <summary>The rules of a module of another plug-in that offers a custom button.</summary>
    [TypeGuid(Guid)]
    public class ButtonRules : IExpansionParameterRules, IDeviceCustomButton
    {
        public const string Guid = "{3C5B4E8A-7F0D-4B8E-9F6B-2D1E0A9C7B11}";
        public static int Clicks;

        public event ParameterModified parameterModified;
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId) { }
        public bool CheckRules(long parameterId, string fieldName, object value) { return true; }
        public bool IsEnabled(long parameterId, string fieldName) { return true; }
        public void SaveValue(long parameterId, string fieldName, object value) { }
        public void OnClick() { Clicks++; }
        public string Text() { return "Scan"; }
        public bool Visible() { return true; }
    }
}
