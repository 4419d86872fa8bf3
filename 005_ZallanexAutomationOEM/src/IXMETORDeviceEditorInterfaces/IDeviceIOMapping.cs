// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Sets the I/O mapping of a module from its stored settings when the module is added or loaded.</summary>
    public interface IDeviceIOMapping
    {
        void SetInitialState(IDeviceObject module, int connectorId);
    }
}
