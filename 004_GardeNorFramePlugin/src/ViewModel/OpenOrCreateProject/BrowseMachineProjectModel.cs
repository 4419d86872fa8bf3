/*
 * Backs the project folder browser. Setting the path stores it in the shared special-paths object
 * and raises FolderSelected with a DirectoryInfo; refreshing raises it again, and
 * ClearFolderSelection is raised on request. It also builds display names for drives: the volume
 * label for fixed and removable disks, and for mapped network drives the Explorer label stored in
 * the current user's registry. When no such label exists, it falls back to a localised pattern
 * built from the UNC path. Errors while reading drive details are logged and the plain drive name
 * is kept.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Microsoft.Win32;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public class BrowseMachineProjectModel
    {
        #region Fields

        /// <summary>
        /// Mount point key under HKEY_CURRENT_USER; each subkey name is a remote path with its
        /// backslashes replaced by '#'.
        /// </summary>
        private const string REGISTER_PATH_FOR_MAPPED_DRIVES = @"Software\Microsoft\Windows\CurrentVersion\Explorer\MountPoints2\";
        private const string LABEL_FROM_REGISTER = "_LabelFromReg";
        private readonly ISpecialPaths specialPaths;
        private Action<DirectoryInfo> folderSelected;
        private Action folderSelectionCleared;
        /// <summary>
        /// Win32 call that maps a local drive name such as "Z:" to its remote UNC name; it returns
        /// 0 on success and takes the buffer length by reference.
        /// </summary>
        [DllImport("mpr.dll")]
        private static extern uint WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref int lpnLength);

        private CanBeBusy canBeBusy = new CanBeBusy();
        #endregion Fields

        #region Constructors

        public BrowseMachineProjectModel(ISpecialPaths specialPaths)
        {
            this.specialPaths = specialPaths;
        }

        #endregion Constructors

        #region Properties

        public CanBeBusy Busy
        {
            get { return canBeBusy; }
        }

        public string SelectedPath
        {
            get { return specialPaths.LastSelectedPath; }
            // The value is stored before the event is raised, so FolderSelected handlers read the
            // new path through SelectedPath.
            set
            {
                specialPaths.LastSelectedPath = value;
                OnFolderSelected();
            }
        }

        #endregion Properties

        #region Public Methods

        public event Action<DirectoryInfo> FolderSelected
        {
            // Synchronized accessors lock the instance while combining delegates, so concurrent
            // subscribe and unsubscribe calls do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { folderSelected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { folderSelected -= value; }
        }

        public event Action ClearFolderSelection
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { folderSelectionCleared += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { folderSelectionCleared -= value; }
        }

        private void OnFolderSelected()
        {
            // Null or empty paths raise nothing, since the DirectoryInfo constructor throws for
            // them.
            if (string.IsNullOrEmpty(SelectedPath)) return;
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException.
            var onFolderSelected = folderSelected;
            if (onFolderSelected != null)
            {
                onFolderSelected(new DirectoryInfo(SelectedPath));
            }
        }

        public void RefreshSelectedFolder()
        {
            OnFolderSelected();
        }

        public void ClearSelection()
        {
            var onFolderSelectionCleared = folderSelectionCleared;
            if (onFolderSelectionCleared != null)
            {
                onFolderSelectionCleared();
            }
        }

        /// <summary>
        /// Ger formatted name of a drive depending on the drive type and if a VolumeLabel exists or not
        /// </summary>
        /// <returns>formated name of the drive</returns>
        public string GetDriveName(DriveInfo drive)
        {
            // Fallback for drives that are not ready, of another type, or whose lookups fail: "
            // (C:\)" without its leading space gives "(C:\)".
            string name = DriveNameInParenthesis(drive).Substring(1);
            try
            {
                if (drive.IsReady)
                {
                    DriveType driveType = drive.DriveType;
                    if (driveType == DriveType.Fixed)
                    {
                        if (drive.VolumeLabel != string.Empty)
                            name = drive.VolumeLabel + DriveNameInParenthesis(drive);
                        else
                            name = new Loc("Default:LocalDiskWithoutVolumeLabel").Text + DriveNameInParenthesis(drive);
                    }
                    else if (driveType == DriveType.Removable)
                    {
                        if (drive.VolumeLabel != string.Empty)
                            name = drive.VolumeLabel + DriveNameInParenthesis(drive);
                        else
                            name = new Loc("Default:RemovableDiskWithoutVolumeLabel").Text + DriveNameInParenthesis(drive);
                    }
                    else if (driveType == DriveType.Network)
                    {
                        int bufferSize = 256;
                        StringBuilder stringBuilder = new StringBuilder(bufferSize);
                        // Remove(2) trims "Z:\" to "Z:", the form the API takes; the 256-character
                        // buffer receives the remote name.
                        uint returnValue = WNetGetConnection(drive.Name.Remove(2), stringBuilder, ref bufferSize);

                        if (returnValue == 0) //NO_ERR
                        {
                            string registerString = stringBuilder.ToString();
                            // E.g. \\server\share becomes ##server#share, matching the subkey
                            // naming under MountPoints2.
                            registerString = registerString.Replace('\\', '#');
                            // OpenSubKey only opens the key and returns null when it is missing.
                            string _LabelFromReg = string.Empty;
                            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(REGISTER_PATH_FOR_MAPPED_DRIVES + registerString))
                            {
                                if (registryKey != null)
                                {
                                    object value = registryKey.GetValue(LABEL_FROM_REGISTER);
                                    if (value != null)
                                    {
                                        _LabelFromReg = value.ToString();
                                        if (!_LabelFromReg.Equals(string.Empty))
                                            name = _LabelFromReg + DriveNameInParenthesis(drive);
                                    }
                                }
                            }

                            // Without a registry label, splitting \\server\share on the separator
                            // gives ["server", "share"], so the format receives share, server and
                            // the drive name as arguments 0, 1 and 2.
                            if (_LabelFromReg.Equals(string.Empty))
                            {
                                string remoteNameString = stringBuilder.ToString();
                                string[] splitted = remoteNameString.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                                if (splitted.Length > 0)
                                    name = string.Format(new Loc("Default:MappedNetworkDriveName").Text, splitted[splitted.Length - 1], splitted[0], drive.Name);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception, such as an IOException from VolumeLabel or a registry access
                // error, is logged, and the name built so far is returned.
                Log.Error(e);
            }

            return name;
        }

        private string DriveNameInParenthesis(DriveInfo drive)
        {
            return " (" + drive.Name + ")";
        }

        #endregion Public Methods
    }
}
