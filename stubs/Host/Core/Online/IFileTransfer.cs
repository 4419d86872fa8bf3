// Stand-in for the host's API: copying a file to and from the controller.
using System;

namespace _3S.CoDeSys.Core.Online
{
    public enum UploadProgress { InitializeUpload, Upload, FinishUpload }

    public interface IFileDownload
    {
        IAsyncResult BeginDownload(bool bOverwrite, AsyncCallback callback, object state);
    }

    public interface IFileUpload
    {
        IAsyncResult BeginUpload(bool bOverwrite, AsyncCallback callback, object state);
        void EndUpload(IAsyncResult asyncResult);
    }

    public interface IFileUpload2 : IFileUpload
    {
        void GetProgress(IAsyncResult asyncResult, ref UploadProgress progress, ref long writtenSoFar, ref long totalSize);
        void CancelUpload(IAsyncResult asyncResult);
    }
}
