// Stand-in for the host's API: an application of the project as the controller runs it.
using System;

namespace _3S.CoDeSys.Core.Online
{
    public interface IOnlineApplication
    {
        Guid ApplicationGuid { get; }
        bool IsLoggedIn { get; }
        ApplicationState ApplicationState { get; }
        OperatingState OperatingState { get; }
        /// <summary>Ids of the code and data on the controller (Guid.Empty before a download).</summary>
        Guid CodeId { get; }
        Guid DataId { get; }
    }

    public interface IOnlineApplication6 : IOnlineApplication
    {
    }
}
