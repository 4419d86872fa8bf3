// Stand-in for the host's API: a simulated controller with an in-memory file system; file
// transfers and directory listings complete at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using _3S.CoDeSys.Core.Online;

namespace _3S.CoDeSys.StandIn
{
    public class OnlineDevice : IOnlineDevice4
    {
        private static int lastSession;
        private readonly Dictionary<string, KeyValuePair<byte[], DateTime>> files = new Dictionary<string, KeyValuePair<byte[], DateTime>>();
        private readonly HashSet<object> sharedUsers = new HashSet<object>();
        private bool connected;

        public bool IsConnected { get { return connected || sharedUsers.Count > 0; } }

        /// <summary>Whether the device's communication settings reach the controller; a login to it is refused when not.</summary>
        public bool CommunicationSettingsValid = true;
        /// <summary>The file of the controller that holds the project's source, left by a source download; null when none.</summary>
        public string SourceArchive;
        public int SessionId { get; private set; }
        public List<string> Applications = new List<string>();

        public void Connect()
        {
            if (!connected)
                SessionId = Interlocked.Increment(ref lastSession);
            connected = true;
        }

        public void Disconnect() { connected = false; }

        public string[] ReadApplicationList() { return Applications.ToArray(); }

        public void SharedConnect(object user) { sharedUsers.Add(user); }

        public void SharedDisconnect(object user) { sharedUsers.Remove(user); }

        public IFileDownload CreateFileDownload(Stream source, string stFileNameOnDevice)
        {
            return new Transfer(this, source, stFileNameOnDevice);
        }

        public IFileUpload CreateFileUpload(Stream target, string stFileNameOnDevice)
        {
            return new Transfer(this, target, stFileNameOnDevice);
        }

        public IDirectoryFunctionService CreateDirFunctionService()
        {
            return new DirService(this);
        }

        private class Done : IAsyncResult
        {
            public Done(object state) { AsyncState = state; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
            public long Size;
        }

        private class Transfer : IFileDownload, IFileUpload2
        {
            private readonly OnlineDevice device;
            private readonly Stream stream;
            private readonly string name;

            public Transfer(OnlineDevice device, Stream stream, string name)
            {
                this.device = device;
                this.stream = stream;
                this.name = name;
            }

            /// <summary>
            /// The callback is ignored here. The data is copied and stored before this call
            /// returns, but no callback is ever made, unlike the .NET Begin/End pattern, which
            /// calls it when the operation ends, so callers must rely on the returned result.
            /// </summary>
            public IAsyncResult BeginDownload(bool bOverwrite, AsyncCallback callback, object state)
            {
                if (!bOverwrite && device.files.ContainsKey(name))
                    throw new OnlineManagerException("The file exists on the device: " + name);
                var data = new MemoryStream();
                stream.CopyTo(data);
                device.files[name] = new KeyValuePair<byte[], DateTime>(data.ToArray(), DateTime.Now);
                return new Done(state) { Size = data.Length };
            }

            public IAsyncResult BeginUpload(bool bOverwrite, AsyncCallback callback, object state)
            {
                KeyValuePair<byte[], DateTime> file;
                if (!device.files.TryGetValue(name, out file))
                    throw new OnlineManagerException("No file on the device: " + name);
                stream.Write(file.Key, 0, file.Key.Length);
                return new Done(state) { Size = file.Key.Length };
            }

            public void EndUpload(IAsyncResult asyncResult) { }

            public void GetProgress(IAsyncResult asyncResult, ref UploadProgress progress, ref long writtenSoFar, ref long totalSize)
            {
                // Always reports a finished upload with every byte written, since the copy already
                // happened in BeginUpload. The asyncResult must be one this class returned, or the
                // cast throws.
                progress = UploadProgress.FinishUpload;
                writtenSoFar = totalSize = ((Done)asyncResult).Size;
            }

            public void CancelUpload(IAsyncResult asyncResult) { }
        }

        private class DirService : IDirectoryFunctionService
        {
            private readonly OnlineDevice device;
            private IDirInfo[] result;

            public DirService(OnlineDevice device) { this.device = device; }

            public IAsyncResult BeginGetDirectoryInfos(AsyncCallback callback, object state, string stPath, bool bConnected)
            {
                string prefix = string.IsNullOrEmpty(stPath) ? "" : stPath.TrimEnd('/') + "/";
                // Only files directly under the path are listed, so folders and deeper files give
                // no entries.
                result = device.files.Where(f => f.Key.StartsWith(prefix) && f.Key.IndexOf('/', prefix.Length) < 0)
                    .Select(f => (IDirInfo)new DirInfo(f.Key.Substring(prefix.Length), f.Value.Key.Length, f.Value.Value)).ToArray();
                return new Done(state);
            }

            public IDirInfo[] EndGetDirectoryInfo(IAsyncResult asyncResult) { return result; }
        }

        private class DirInfo : IDirInfo
        {
            private readonly long size;
            public DirInfo(string name, long size, DateTime time) { Name = name; this.size = size; LastModification = time; }
            public string Name { get; private set; }
            public long GetFileSize() { return size; }
            public DateTime LastModification { get; private set; }
        }
    }
}
