// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using _3S.CoDeSys.DeviceEditor;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Rules of a connector (expansion module); the editor calls Initialize first.</summary>
    public interface IExpansionParameterRules : IBaseDeviceParameterRules
    {
        void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId);
    }
}
