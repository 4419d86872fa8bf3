/*
 * Reads a directory listing from a CODESYS online device and keeps it for later queries. The
 * constructor connects the device if needed, runs RefreshDirInfos and, afterwards, disconnects
 * only if it made the connection itself. RefreshDirInfos takes a shared connection around an
 * asynchronous directory request. Its callback stores the entries, raises PropertyChanged for
 * OnlineDataAvailable and releases the shared connection. Failures are reported to the user, the
 * log or the message service instead of being thrown.
 */
using System;
using System.ComponentModel;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Online;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
    public class RemoteFileSystem : IRemoteFileSystem, INotifyPropertyChanged
    {
        readonly IOnlineDevice3 onlineDevice;
        /// <summary>
        /// This is true only when the device was already connected before construction, and in that
        /// case the constructor leaves the connection open.
        /// </summary>
        readonly bool bWasAlreadyConnected;
        readonly string pathOnFileSystem;
        /// <summary>
        /// This stays null until a directory callback succeeds, so GetDirInfos can return null.
        /// </summary>
        IDirInfo[] dirInfo;
        bool onlineDataAvailable;

        public bool OnlineDataAvailable
        {
            get
            {
                return onlineDataAvailable;
            }
            private set
            {
                onlineDataAvailable = value;
                OnPropertyChanged("OnlineDataAvailable");
            }
        }

        public RemoteFileSystem(IOnlineDevice3 device, string path)
        {
            // With a null device the object keeps no device, path or listing, so GetDirInfos
            // returns null and ListDirectoryContent reports that no entries were found.
            if (device == null)
                return;

            onlineDevice = device;
            pathOnFileSystem = path;

            try
            {
                // The root path "/" is requested as an empty string.
                if (pathOnFileSystem == "/")
                {
                    pathOnFileSystem = String.Empty;
                }

                if (!onlineDevice.IsConnected)
                {
                    onlineDevice.Connect();
                }
                else
                {
                    bWasAlreadyConnected = true;
                }

                // Get the remote directory information
                RefreshDirInfos();
            }
            catch (Exception err)
            {
                UserMessage.Info(err.Message);
                Log.Error("Error in ReadDirectoryInformation.", err);
            }
            finally
            {
                // This runs after a failure too, so a connection opened by this constructor is
                // always closed again.
                if (!bWasAlreadyConnected)
                {
                    onlineDevice.Disconnect();
                }
            }

        }

        public IDirInfo[] GetDirInfos()
        {
            return dirInfo;
        }

        internal void RefreshDirInfos() // do not make me private -> test
        {
            if (pathOnFileSystem.Length < 0)
                return;

            DirServiceStateInformation dirServiceStateInformation = 
                new DirServiceStateInformation(onlineDevice.CreateDirFunctionService());

            try
            {
                // Connect synchronously.
                onlineDevice.SharedConnect(dirServiceStateInformation);
                try
                {
                    // The state object travels with the request and comes back to the callback as
                    // AsyncState. The callback needs it to end the request and to release the
                    // shared connection.
                    IAsyncResult asyncResult = dirServiceStateInformation.DirService.
                        BeginGetDirectoryInfos(GetDirectoryEntriesCB, 
                                               dirServiceStateInformation,
                                               pathOnFileSystem, 
                                               bWasAlreadyConnected);
                    // When the request reports synchronous completion, the callback is invoked
                    // here directly, so that it stores the entries and releases the shared
                    // connection.
                    if (asyncResult.CompletedSynchronously)
                    {
                        GetDirectoryEntriesCB(asyncResult);
                    }
                }
                catch // Disconnect anyway...
                {
                    onlineDevice.SharedDisconnect(dirServiceStateInformation);
                    // ... and rethrow.
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Failures of SharedConnect and of starting the request end here. They are shown
                // through the message service and not passed to the caller.
                SystemInstances.Engine.MessageService.Error(ex.Message);
            }
        }
        
        void GetDirectoryEntriesCB(IAsyncResult asyncResult)
        {
            DirServiceStateInformation info = asyncResult.AsyncState as DirServiceStateInformation;
            // A foreign state object is only logged, so no shared disconnect happens on this path.
            if (info == null)
            {
                Log.Error("GetDirectoryEntriesCB called with incorrect DirServiceStateInformation in IAsyncResult.");
                return;
            }

            try
            {
                dirInfo = info.DirService.EndGetDirectoryInfo(asyncResult);
                OnlineDataAvailable = true;
            }
            catch (Exception err)
            {
                UserMessage.Info(err.Message);
                Log.Error("Error in ReadDirectoryInformation.", err);
            }
            finally
            {
                // This releases the shared connection whether reading the entries succeeded or
                // failed.
                onlineDevice.SharedDisconnect(info); 
            }
        }

        public void ListDirectoryContent()
        {
            if (dirInfo == null)
            {
                UserMessage.Info("No directory entries found.");
                return;
            }

            // The count comes first, then one line per entry with name, size and last
            // modification.
            UserMessage.Info("Found in directory " + dirInfo.Length);
            foreach (IDirInfo info in dirInfo)
            {
                UserMessage.Info(String.Format("Found {0} {1} {2}", info.Name, info.GetFileSize(), info.LastModification));
            }
        }

        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
