/*
 * A parameter value that also names the identifier of its parent parameter.
 */
namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface IParameterDataElement : IParameterValueObject
	{
		string ParentParameterIdentifier { get; }
	}
}
