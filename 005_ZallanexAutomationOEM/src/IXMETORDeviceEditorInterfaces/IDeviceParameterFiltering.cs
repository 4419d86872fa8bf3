// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using System.Collections.Generic;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Lets a rule trim the choices of a fixed-choice parameter.</summary>
    public interface IDeviceParameterFiltering
    {
        IList<IFixedChoiceData> FilterChoiceData(long parameterId, string fieldName, IList<IFixedChoiceData> initialList);

        int FilterChoiceIndex(long parameterId, string fieldName, int index);
    }
}
