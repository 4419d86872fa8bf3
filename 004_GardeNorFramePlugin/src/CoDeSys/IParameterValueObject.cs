/*
 * Read-only view of a parameter: value, name, and minimum and maximum as strings, along with its
 * identifier, the connector interface it belongs to and the CoDeSys data element.
 */
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IParameterValueObject
	{
		string Value { get; }

		string Name { get; }
		string MaxValue { get; }
		string MinValue { get; }

		string Identifier { get; }
		string ConnectorInterfaceNameThisParameterBelongsTo { get; }
		IDataElement CoDeSysElement { get; }
	}
}
