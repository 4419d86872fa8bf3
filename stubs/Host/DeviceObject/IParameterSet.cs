// Stand-in for the host's API: a set of parameters of a device or connector.
using System.Collections;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IParameterSet : IEnumerable
    {
        int Count { get; }

        /// <summary>The parameter with this id, or null.</summary>
        IParameter GetParameter(long id);

        /// <summary>The parameter whose identifier (its id as decimal text) is given, or null.</summary>
        IDataElement this[string identifier] { get; }

        void RemoveParameter(long id);

        IParameter AddParameter(long id, string name, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string type);
    }

    public interface IParameterSet4 : IParameterSet
    {
        IStringTable StringTable { get; }
    }
}
