// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces (absent from the first commit), written from its callers.
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Raised by a rule that changed a parameter as a side effect; fieldName "" means the parameter itself.</summary>
    public delegate void ParameterModified(IParameter parameter, string fieldName);
}
