// Stand-in for the host's API: creates objects of one kind, found by its [TypeGuid].
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IObjectFactory
    {
        IObject Create();
        IObject Create(string[] stBatchArguments);
        void ObjectCreated(int nProjectHandle, Guid objectGuid);
    }
}
