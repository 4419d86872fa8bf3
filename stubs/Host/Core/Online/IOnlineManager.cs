// Stand-in for the host's API: the online manager (SystemInstances.OnlineMgr).
using System;

namespace _3S.CoDeSys.Core.Online
{
    public interface IGateway
    {
    }

    public interface IOnlineManager
    {
        event OnlineEventHandler AfterApplicationLogin;
        event OnlineEventHandler AfterApplicationLogout;

        IOnlineApplication GetApplication(Guid applicationGuid);
        IOnlineDevice GetOnlineDevice(Guid deviceGuid);
        IGateway[] GetGateways();
    }
}
