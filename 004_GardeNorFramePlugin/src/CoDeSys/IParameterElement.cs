/*
 * A parameter value with an ID and a collection of data elements as sub elements.
 */
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.CoDeSys
{	
	public interface IParameterElement : IParameterValueObject
	{
		ICollection<IParameterDataElement> SubElements { get; }

		ParameterIDs ID { get; }
	}
}
