// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Raised by a rule that changed a parameter as a side effect; fieldName "" means the parameter itself.</summary>
    public delegate void ParameterModified(IParameter parameter, string fieldName);
}
