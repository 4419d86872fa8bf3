// Stand-in for the host's API: the FDT/DTM integration (device type managers of field devices).
using System;

namespace _3S.CoDeSys.FdtIntegration
{
    public enum StandardDtmCommands { Online, Offline, Upload, Download, Parameter, Configuration, Diagnosis, Documentation }

    public interface IFdtIntegration
    {
    }

    public interface IFdtIntegration3 : IFdtIntegration
    {
        bool IsObjectDtmEnabled(int nProjectHandle, Guid objectGuid);
        void SetDtmOnline(int nProjectHandle, Guid objectGuid);
        void SetDtmOffline(int nProjectHandle, Guid objectGuid);
    }
}
