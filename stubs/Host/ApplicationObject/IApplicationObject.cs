// Stand-in for the host's API: an application object of a project and the application it runs as.
using System;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.ApplicationObject
{
    public interface IOnlineApplicationObject : IObject
    {
        Guid ApplicationGuid { get; }
        /// <summary>The application this one is a child of; Guid.Empty for none.</summary>
        Guid ParentApplicationGuid { get; }
    }

    public interface IApplicationObject : IOnlineApplicationObject
    {
        /// <summary>The device object the application runs on.</summary>
        Guid DeviceGuid { get; }
    }
}
