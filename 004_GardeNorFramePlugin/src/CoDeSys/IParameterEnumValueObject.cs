/*
 * A parameter whose value is one of a list of enum values, with conversion in both directions
 * between enum values and visible values.
 */
using System.Collections.Generic;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	internal interface IParameterEnumValueObject
	{		
		string Value { get; }

		string Name { get; }
		List<string> PossibleEnumValues { get; }

		string EnumValueToVisibleValue(string value);
		string VisibleValueToEnumValue(string value);

		string Identifier { get; }
		string ConnectorInterfaceNameThisParameterBelongsTo { get; }
		IDataElement CoDeSysElement { get; }
	}
}
