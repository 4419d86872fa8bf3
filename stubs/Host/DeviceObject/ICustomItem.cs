// Stand-in for the host's API: free-form items of a device description ("se:" items).
using System.Collections;

namespace _3S.CoDeSys.DeviceObject
{
    public interface ICustomItem
    {
        string Name { get; }

        string Data { get; }
    }

    public interface ICustomItemList : IEnumerable
    {
    }
}
