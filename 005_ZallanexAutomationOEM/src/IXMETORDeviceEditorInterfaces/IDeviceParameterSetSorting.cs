// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Lets a rule choose which parameters are shown and in which order.</summary>
    public interface IDeviceParameterSetSorting
    {
        List<IParameter> FilterParameters(IParameterSet parameterSet);
    }
}
