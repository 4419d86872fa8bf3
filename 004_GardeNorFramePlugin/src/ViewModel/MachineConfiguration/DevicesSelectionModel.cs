using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Text.RegularExpressions;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Domain.Configuration;
using System.Linq;
using JaldeMex.M_SolutionDesigner.Common;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    #region DevicesSelectionModel

    /// <summary>
    ///   View model used for selecting devices from a browsable two level 'tree' hierarchy
    ///   where the first level 'node' is a vendor or device family and second level node is a device
    ///   and also selecting devices from a searchable flat 'list'.
    /// </summary>
    public class DevicesSelectionModel : INotifyPropertyChanged
    {
        public static readonly string SEARCH_INITIAL_STATUS_MESSAGE = new Loc("Configuration:Devices_Search_Initial_Status_Message").Text;
        public static readonly string SEARCH_NO_DEVICES_FOUND_MESSAGE = new Loc("Configuration:Devices_Search_No_Devices_Found_Messge").Text;
        public static readonly string SEARCH_INVALID_PATTERN_MESSAGE = new Loc("Configuration:Devices_Search_Invalid_Pattern_Messge").Text;
        public static readonly string SEARCH_SIMPLE_WILDCARDS = new Loc("Configuration:Devices_Search_Use_Wildcards_cbi").Text;
        public static readonly string SEARCH_FOUND_DEVICES = new Loc("Configuration:Devices_Search_Found_Devices_txt").Text;
        private bool displayAllDeviceVersions = false;
        private bool displayAllVendors = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public DevicesSelectionModel(IDeviceSelectionTreeModel deviceSelectionTreeModel)
        {
            // Created once and reused across every refilled search list, so the same instance
            // stays in the list and behind NonCoDeSysEthernetBusMetaDevice.
            nonCoDeSysEthernetBusMetaDevice = new EthernetBusManagerMetaDevice();
            CollectionViewSource controllersAndHMICollectionViewSource = new CollectionViewSource();

            this.deviceSelectionTreeModel = deviceSelectionTreeModel;

            // The third argument is the inverse of displayAllDeviceVersions: when it is false,
            // only matching versions are requested.
            this.devicesTree = deviceSelectionTreeModel.GetDeviceSelectionTreeStructure(displayAllVendors, Helper.IsVijeoDesignerInstalled, !displayAllDeviceVersions);
            if (devicesTree != null)
            {
                // With no tree the view source has no source, and the list is left empty.
                controllersAndHMICollectionViewSource.Source = devicesTree.CopyToList();
            }

            this.ControllersAndHMICollectionView = controllersAndHMICollectionViewSource.View;

            // This must run after devicesTree is set, because it copies devices out of it.
            FillDevicesList();

            CollectionViewSource deviceMatchesCollectionViewSource = new CollectionViewSource { Source = deviceMatches };

            deviceMatchesCollectionView = deviceMatchesCollectionViewSource.View;

            this.StatusMessage = SEARCH_INITIAL_STATUS_MESSAGE;
            // Wildcard mode is the default until WildcardSupport is set.
            this.simpleWildcardSearch = true;
        }

        /// <summary>
        ///   Find any device that matches a name. Returns a flat list of this.
        /// </summary>
        /// <param name="name"> </param>
        public void Find(string name)
        {
            // Earlier matches are cleared first, so a pattern that is invalid or matches nothing
            // leaves the list empty.
            deviceMatches.Clear();
            string pattern;
            if (this.simpleWildcardSearch)
            {
                // Escaping turns * and ? into \* and \?, and these are then turned back into regex
                // wildcards. For example "TM2*" becomes "^TM2.*$", which matches "TM241" but not
                // "XTM2".
                pattern = "^" + Regex.Escape(name).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            }
            else
            {
                // In regex mode the pattern is used as typed, with no anchors.
                pattern = name;
            }
            try
            {
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                Match match;
                foreach (IMetaDevice device in deviceInformationList)
                {
                    match = regex.Match(device.OriginalDeviceName);

                    // With the index and length checks, an unanchored regex counts only if its
                    // match covers the whole device name.
                    if (match.Success
                        && match.Index == 0
                        && match.Length == device.OriginalDeviceName.Length)
                    {
                        deviceMatches.Add(device);
                    }

                }

                this.StatusMessage = (deviceMatches.Count == 0) ? SEARCH_NO_DEVICES_FOUND_MESSAGE :
                                                 (string.Format(SEARCH_FOUND_DEVICES, deviceMatches.Count));
            }
            catch (Exception)
            {
                this.StatusMessage = SEARCH_INVALID_PATTERN_MESSAGE;
            }

            // StatusMessage's setter has already raised this, so listeners are notified twice.
            OnPropertyChanged("StatusMessage");

            this.deviceMatchesCollectionView.Refresh();
        }

        #region Properties

        /// <summary>
        ///   The status message whilst searching for devices
        /// </summary>
        public string StatusMessage
        {
            get { return this.statusMessage; }
            private set
            {
                this.statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        public EthernetBusManagerMetaDevice NonCoDeSysEthernetBusMetaDevice
        {
            get { return this.nonCoDeSysEthernetBusMetaDevice; }
        }

        /// <summary>
        ///   The Ethernet bus entry as a one-item list, for the list that offers it to drag onto the layout.
        /// </summary>
        public IEnumerable<IMetaDevice> EthernetBusDevices
        {
            get { return new IMetaDevice[] { this.nonCoDeSysEthernetBusMetaDevice }; }
        }

        /// <summary>
        ///   Controls whether all devices of the same vendor are shown or only the device version matching
        ///   this operating system version as defined with AssemblyVersion.NumberAssemblyVersion.
        /// </summary>
        public bool DisplayAllDeviceVersions
        {
            get
            {
                return this.displayAllDeviceVersions;
            }
            set
            {
                this.displayAllDeviceVersions = value;
                // Unlike DisplayAllVendors, this rebuilds the lists even when the value has not
                // changed.
                this.FilterDevices();
            }
        }

        /// <summary>
        ///   Controls whether all vendors are shown in the search list or only the list of vendors with devices that have the same device version
        ///   matching this operating system version as defined with AssemblyVersion.NumberAssemblyVersion.
        /// </summary>
        public bool DisplayAllVendors
        {
            get
            {
                return this.displayAllVendors;
            }
            set
            {
                if (this.displayAllVendors != value)
                {
                    this.displayAllVendors = value;
                    this.FilterVendors();
                }
            }
        }

        /// <summary>
        ///   Controls whether the search is done using only wildcards or a full regex match.
        /// </summary>
        public string WildcardSupport
        {
            set
            {
                // Any text other than the wildcard label, compared without regard to case, turns
                // on full regex search.
                this.simpleWildcardSearch = false;

                if (String.Compare(value, SEARCH_SIMPLE_WILDCARDS, true) == 0)
                {
                    this.simpleWildcardSearch = true;
                }
            }
        }

        #endregion Properties

        private void FilterDevices()
        {
            this.CreateDevicesList();
            this.FillDevicesList();
        }

        private void FilterVendors()
        {
            this.CreateDevicesList();
            this.FillDevicesList();
        }

        private void CreateDevicesList()
        {
            // Setting null first raises a change, so bindings drop the old view before the new one
            // arrives.
            this.ControllersAndHMICollectionView = null;
            this.devicesTree = deviceSelectionTreeModel.GetDeviceSelectionTreeStructure(displayAllVendors, Helper.IsVijeoDesignerInstalled, !displayAllDeviceVersions);
            CollectionViewSource controllersAndHMICollectionViewSource = new CollectionViewSource();
            if (devicesTree != null)
            {
                controllersAndHMICollectionViewSource.Source = devicesTree.CopyToList();
            }

            this.ControllersAndHMICollectionView = controllersAndHMICollectionViewSource.View;
        }

        private void FillDevicesList()
        {
            // The list is rebuilt from scratch each time, always starting with the two non-CoDeSys
            // meta devices, so they can be found even when there is no tree.
            deviceInformationList.Clear();

            //Add the Generic External device to the list for searching purposes;
            GenericNonCoDeSysExternalMetaDevice genericNonCoDeSysExternalMetaDevice = new GenericNonCoDeSysExternalMetaDevice();
            deviceInformationList.Add(genericNonCoDeSysExternalMetaDevice);
            deviceInformationList.Add(this.nonCoDeSysEthernetBusMetaDevice);

            if (devicesTree != null)
            {
                devicesTree.CopyDevicesToList(deviceInformationList);
            }
        }

        /// <summary>
        ///   Find view model for devices.
        /// </summary>
        public ICollectionView DeviceMatchesCollectionView
        {
            get { return this.deviceMatchesCollectionView; }
        }

        /// <summary>
        ///   View for locations. This view and the model that drives it is built in two levels.
        /// </summary>
        public ICollectionView ControllersAndHMICollectionView
        {
            get { return this.controllersAndHMICollectionView; }
            set
            {
                this.controllersAndHMICollectionView = value;

                OnPropertyChanged("ControllersAndHMICollectionView");
            }
        }

        #region Private Members

        private System.ComponentModel.ICollectionView controllersAndHMICollectionView;

        /// <summary>
        ///   The set of devices and the methods that work on them.
        /// </summary>
        private readonly List<IMetaDevice> deviceInformationList = new List<IMetaDevice>();

        private readonly ObservableCollection<IMetaDevice> deviceMatches
            = new ObservableCollection<IMetaDevice>();

        private readonly ICollectionView deviceMatchesCollectionView;
        private readonly EthernetBusManagerMetaDevice nonCoDeSysEthernetBusMetaDevice;

        //This tree of view models contains all devices of all vendors.
        //It's used when filtering the vendors and devices during search.
        private IDeviceSelectionTreeGroupeNode devicesTree;
        private IDeviceSelectionTreeModel deviceSelectionTreeModel;
        private bool simpleWildcardSearch;
        private string statusMessage;

        #endregion Private Members

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    #endregion
}
