// Stand-in for the host's API: the online manager and the online state of an application.
using System;

namespace _3S.CoDeSys.Core.Online
{
    public interface IOnlineApplication
    {
        Guid ApplicationGuid { get; }
        bool IsLoggedIn { get; }
    }

    public interface IOnlineManager
    {
        IOnlineApplication GetApplication(Guid applicationGuid);
    }
}
