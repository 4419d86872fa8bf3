using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// Wraps a parameter of a connector's parameter set and records which connector interface it
    /// belongs to; its sub-elements are wrapped as ParameterDataElements.
    /// </summary>
    public class ParameterElement : IParameterElement
    {
        private readonly IParameter parameter;
        private readonly string connectorInterfaceNameThisParameterBelongsTo;

        public ParameterElement(IParameter parameter, string connectorInterfaceNameThisParameterBelongsTo)
        {
            this.parameter = parameter;
            this.connectorInterfaceNameThisParameterBelongsTo = connectorInterfaceNameThisParameterBelongsTo;
        }

        public ICollection<IParameterDataElement> SubElements
        {
            get
            {
                return parameter.SubElements.Cast<IDataElement>()
                                .Select(element => (IParameterDataElement)new ParameterDataElement(element, connectorInterfaceNameThisParameterBelongsTo, parameter.Identifier))
                                .ToList();
            }
        }

        public ParameterIDs ID
        {
            get { return (ParameterIDs)parameter.Id; }
        }

        public string Value
        {
            get { return parameter.Value; }
        }

        public string Name
        {
            get { return parameter.VisibleName; }
        }

        /// <summary>
        /// The parameter throws InvalidOperationException when it has no limit; that case is
        /// logged and returned as null.
        /// </summary>
        public string MaxValue
        {
            get
            {
                try
                {
                    return parameter.MaxValue;
                }
                catch (InvalidOperationException e)
                {
                    Log.Error(e);
                    return null;
                }
            }
        }

        public string MinValue
        {
            get
            {
                try
                {
                    return parameter.MinValue;
                }
                catch (InvalidOperationException e)
                {
                    Log.Error(e);
                    return null;
                }
            }
        }

        public string Identifier
        {
            get { return parameter.Identifier; }
        }

        public string ConnectorInterfaceNameThisParameterBelongsTo
        {
            get { return connectorInterfaceNameThisParameterBelongsTo; }
        }

        public IDataElement CoDeSysElement
        {
            get { return parameter; }
        }
    }
}
