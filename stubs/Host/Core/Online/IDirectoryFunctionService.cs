// Stand-in for the host's API: lists a directory of the controller's file system.
using System;

namespace _3S.CoDeSys.Core.Online
{
    public interface IDirInfo
    {
        string Name { get; }
        long GetFileSize();
        DateTime LastModification { get; }
    }

    public interface IDirectoryFunctionService
    {
        IAsyncResult BeginGetDirectoryInfos(AsyncCallback callback, object state, string stPath, bool bConnected);
        IDirInfo[] EndGetDirectoryInfo(IAsyncResult asyncResult);
    }
}
