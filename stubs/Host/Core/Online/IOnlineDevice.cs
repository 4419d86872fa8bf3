// Stand-in for the host's API: the controller a device object stands for (IOnlineDevice and its
// later versions).
using System;
using System.IO;

namespace _3S.CoDeSys.Core.Online
{
    public interface IOnlineDevice
    {
        bool IsConnected { get; }
        int SessionId { get; }
        void Connect();
        void Disconnect();
        string[] ReadApplicationList();
    }

    public interface IOnlineDevice2 : IOnlineDevice
    {
        IFileDownload CreateFileDownload(Stream source, string stFileNameOnDevice);
        IFileUpload CreateFileUpload(Stream target, string stFileNameOnDevice);
    }

    public interface IOnlineDevice3 : IOnlineDevice2
    {
        void SharedConnect(object user);
        void SharedDisconnect(object user);
        IDirectoryFunctionService CreateDirFunctionService();
    }

    public interface IOnlineDevice4 : IOnlineDevice3
    {
    }
}
