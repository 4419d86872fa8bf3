// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Lets a rule choose and group the sub-elements of a structured parameter.</summary>
    public interface IDeviceParameterSorting
    {
        /// <summary>The sub-elements shown, in order; null hides the whole parameter.</summary>
        List<IDataElement> FilterSubElement(long parameterId, string fieldName, IDataElementCollection subElements);

        /// <summary>The group heading of a sub-element; null or empty puts it right under the parameter.</summary>
        string SubElementGroup(long parameterId, string fieldName);
    }
}
