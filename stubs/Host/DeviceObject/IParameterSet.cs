// Stand-in for the host's API: a set of parameters of a device or connector.
using System.Collections;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IParameterSet : IEnumerable
    {
        /// <summary>The parameter with this id, or null.</summary>
        IParameter GetParameter(long id);

        /// <summary>The parameter whose identifier (its id as decimal text) is given, or null.</summary>
        IDataElement this[string identifier] { get; }

        void RemoveParameter(long id);

        /// <summary>Adds a copy of the parameter (value, I/O mapping, description, default, sub-elements) with this IEC type, in place of one with its id.</summary>
        IParameter AddParameter(IParameter parameter, string type);
    }

    public interface IParameterSet4 : IParameterSet
    {
        IStringTable StringTable { get; }
    }
}
