/*
 * Adapts a device data element to IParameterDataElement. It adds the connector interface name and
 * parent parameter identifier given at construction. Most properties read straight through.
 * MinValue and MaxValue turn an InvalidOperationException into a logged error and a null result.
 */
using System;
using GardeNor.Frame.Plugin.CoDeSys;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class ParameterDataElement : IParameterDataElement
    {
        private readonly IDataElement coDeSysDataElement;
        private readonly string connectorInterfaceNameThisParameterBelongsTo;
        private readonly string parentParameterIdentifier;

        public ParameterDataElement(IDataElement dataElement, string connectorInterfaceNameThisParameterBelongsTo, string parentParameterIdentifier)
        {
            coDeSysDataElement = dataElement;
            this.connectorInterfaceNameThisParameterBelongsTo = connectorInterfaceNameThisParameterBelongsTo;
            this.parentParameterIdentifier = parentParameterIdentifier;
        }

        public string MaxValue
        {
            get
            {
                // Only InvalidOperationException is caught; any other exception from the element
                // still propagates. A missing or unreadable range thus reads as null and must be
                // handled by callers.
                try
                {
                    return coDeSysDataElement.MaxValue;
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
                    return coDeSysDataElement.MinValue;
                }
                catch (InvalidOperationException e)
                {
                    Log.Error(e);
                    return null;
                }
            }
        }

        public string Value
        {
            // Value, Name and Identifier have no guard like the range properties, so exceptions
            // from the element reach the caller.
            get { return coDeSysDataElement.Value; }
        }

        public string Name
        {
            // Name is the element's VisibleName, not its Identifier; use Identifier for lookups.
            get { return coDeSysDataElement.VisibleName; }
        }

        public string Identifier
        {
            get { return coDeSysDataElement.Identifier; }
        }

        public string ConnectorInterfaceNameThisParameterBelongsTo
        {
            get { return connectorInterfaceNameThisParameterBelongsTo; }
        }


        public IDataElement CoDeSysElement
        {
            get { return coDeSysDataElement; }
        }

        public string ParentParameterIdentifier
        {
            get { return parentParameterIdentifier; }
        }
    }
}
