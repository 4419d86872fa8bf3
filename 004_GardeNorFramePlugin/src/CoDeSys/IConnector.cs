/*
 * Describes a connector by its name and interface names, holds its parameter elements and writes a
 * new string value into one of them.
 */
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IConnector
	{
		string Name { get; }

		string InterfaceName { get; }

		List<string> AdditionalInterfaces { get; }

		ICollection<IParameterElement> ParameterCollection { get; }

		bool IsPossibleToAddFurtherDevices { get; }

		bool PossibleInterfacesForInsert { get;  }
		
		void SetParameterValue(IParameterElement parameterToSet, string newParameterValue);
	}	
}
