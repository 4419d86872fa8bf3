/*
 * Holds one device's online status for display. The parameterless constructor sets an unconnected,
 * unknown state. The Guid constructor chains onto it and stores the identity, and the device
 * constructor chains onto that to add the connection, session and sorted application names. Each
 * settable property raises PropertyChanged, except ObjectGuid and IsLoggedIn. Changing IsConnected
 * also signals ConnectStatus, whose localized text is derived from IsConnected on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _3S.CoDeSys.Core.Online;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
    public class OnlineDeviceInformation : IOnlineDeviceInformation, INotifyPropertyChanged
    {
        #region Fields

        private bool hasOnlineInformation;
        private OnlineState onlineState;
        private string sessionId;
        private bool isConnected;
        private bool isExpansionModule;
        private IList<OnlineApplicationInfo> onlineApplications;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Runs first in every constructor chain. Description is read from ConnectStatus while
        /// IsConnected is still false, so it starts with the not-connected text.
        /// </summary>
        public OnlineDeviceInformation()
        {
            //initial condition, we expect nothing to happen
            ObjectGuid = Guid.Empty;
            HasOnlineInformation = false;

            //initial condition, we expect nothing to happen since not connected
            IsConnected = false;
            //initial condition, we expect nothing to happen since not detected yet
            IsExpansionModule = false;

            //initial state, don't know yet
            this.OnlineState = new OnlineState()
            {
                State = OnlineState.RunningStatus.none,
                BackColor = System.Windows.Media.Brushes.Yellow,
                Description = ConnectStatus,
            };

            SessionId = String.Empty;
            // After construction the list is empty rather than null until a device's applications
            // are read.
            OnlineApplications = new List<OnlineApplicationInfo>();

        }

        #endregion //Constructors

        #region Properties
        public Guid ObjectGuid { get; set; }

        //set info used for this device
        public OnlineDeviceInformation(Guid objectGuid)
            : this()
        {
            HasOnlineInformation = true; //we got something here
            ObjectGuid = objectGuid;
        }

        public OnlineDeviceInformation(Guid objectGuid, IOnlineDevice onlineDevice)
            : this(objectGuid)
        {
            HasOnlineInformation = true;
            // With a null device the object keeps the base state: HasOnlineInformation is true,
            // but it is not connected, the state is none with a yellow brush, and the session and
            // application list stay empty.
            if (onlineDevice == null)
                return; //nothing to do

            IsConnected = onlineDevice.IsConnected;
            SessionId = onlineDevice.SessionId.ToString();

            // The state becomes logged_in with orange whatever IsConnected holds. These lines
            // change the existing OnlineState instance, so no OnlineState notification is raised.
            // Description is read after IsConnected was copied, so it reflects the device's
            // connection.
            this.OnlineState.State = OnlineState.RunningStatus.logged_in;
            this.OnlineState.BackColor = System.Windows.Media.Brushes.Orange;
            this.OnlineState.Description = ConnectStatus;

            // This local list shadows the field. It is assigned once through the property below,
            // so a single OnlineApplications notification follows the complete, sorted list.
            List<OnlineApplicationInfo> onlineApplications = new List<OnlineApplicationInfo>();
            foreach (string name in onlineDevice.ReadApplicationList())
            {
                onlineApplications.Add(new OnlineApplicationInfo()
                {
                    Name = name
                });
            }
            // The order comes from OnlineApplicationInfo's own default comparison.
            onlineApplications.Sort();
            OnlineApplications = onlineApplications;
        }

        //this should only contain what to show and how to show it (descriptions, icons...)
        /// <summary>
        /// Allows to know if this entity has online information, and in that case it should be evaluated.
        /// </summary>
        public bool HasOnlineInformation
        {
            get { return hasOnlineInformation; }
            set 
            { 
                hasOnlineInformation = value;
                OnPropertyChanged("HasOnlineInformation");
            }
        }
                    
        private void OnPropertyChanged(string name)
        {
            // With no subscribers the handler is null and nothing is raised.
            if ( PropertyChanged != null )
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public OnlineState OnlineState
        {
            get { return onlineState; }
            set 
            { 
                onlineState = value;
                OnPropertyChanged("OnlineState");
            }
        }
        
        public string SessionId
        {
            get { return sessionId; }
            set 
            {
                sessionId = value;
                OnPropertyChanged("SessionId");
            }
        }

        /// <summary>
        /// This is an auto-property with no notification, and none of these constructors set it.
        /// </summary>
        public Boolean IsLoggedIn { get; set; }

        public bool IsConnected
        {
            get { return isConnected; }
            set  
            { 
                isConnected = value;
                OnPropertyChanged("IsConnected");
                // ConnectStatus has no setter, so its change is signaled here, where its only
                // input changes.
                OnPropertyChanged("ConnectStatus");
            }
        }

        public bool IsExpansionModule
        {
            get { return isExpansionModule; }
            set
            {
                isExpansionModule = value;
                OnPropertyChanged("IsExpansionModule");
            }
        }

        public string ConnectStatus
        {
            get { return this.IsConnected ? new Loc("Commissioning:OnlineDeviceInformation_Connected_txt").Text : new Loc("Commissioning:OnlineDeviceInformation_NotConnected_txt").Text; }
        }

        public IList<OnlineApplicationInfo> OnlineApplications
        {
            get { return onlineApplications; }
            set
            {
                onlineApplications = value;
                OnPropertyChanged("OnlineApplications");
            }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
