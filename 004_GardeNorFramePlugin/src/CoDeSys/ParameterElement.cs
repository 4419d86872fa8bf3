/*
 * Serves one device parameter to the plugin: the name, value, range, identifier and connector come
 * from a ParameterDataElement built over the same parameter, while the numeric ID and the
 * sub-elements come from the parameter itself. Each sub-element is handed out with this
 * parameter's identifier as its parent, which lets CoDeSysService find it below that parameter
 * when a value is written.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// Wraps a parameter of a connector's parameter set and records which connector interface it
    /// belongs to; its values are read as a ParameterDataElement's, and its sub-elements are
    /// wrapped as ParameterDataElements.
    /// </summary>
    public class ParameterElement : IParameterElement
    {
        private readonly IParameter parameter;
        private readonly ParameterDataElement element;

        public ParameterElement(IParameter parameter, string connectorInterfaceNameThisParameterBelongsTo)
        {
            this.parameter = parameter;
            // A null parent marks this as a parameter of the set itself, so a write looks it up by
            // its own identifier.
            element = new ParameterDataElement(parameter, connectorInterfaceNameThisParameterBelongsTo, null);
        }

        public ICollection<IParameterDataElement> SubElements
        {
            get
            {
                // Builds a new list on each read, so adding to or removing from the returned
                // collection leaves the parameter unchanged.
                return parameter.SubElements.Cast<IDataElement>()
                                .Select(sub => (IParameterDataElement)new ParameterDataElement(sub, ConnectorInterfaceNameThisParameterBelongsTo, parameter.Identifier))
                                .ToList();
            }
        }

        public ParameterIDs ID
        {
            // The cast does not check the Id, so an Id with no named ParameterIDs member still
            // comes back as that number.
            get { return (ParameterIDs)parameter.Id; }
        }

        public string Value
        {
            get { return element.Value; }
        }

        public string Name
        {
            get { return element.Name; }
        }

        public string MaxValue
        {
            get { return element.MaxValue; }
        }

        public string MinValue
        {
            get { return element.MinValue; }
        }

        public string Identifier
        {
            get { return element.Identifier; }
        }

        public string ConnectorInterfaceNameThisParameterBelongsTo
        {
            get { return element.ConnectorInterfaceNameThisParameterBelongsTo; }
        }

        public IDataElement CoDeSysElement
        {
            get { return parameter; }
        }
    }
}
