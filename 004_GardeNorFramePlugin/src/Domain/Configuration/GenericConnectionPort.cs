/*
 * Wraps a device connector as a connection port for the configuration view. Most identity and
 * parameter members pass straight through to the wrapped connector, while this class adds
 * connection state, position, change notification and the rules that decide whether two ports may
 * be joined. The port manager is looked up on every read, first through the optional delegate
 * given at construction and otherwise from a fixed manager, so the properties derived from it are
 * refreshed by calling OnPortManagerChanged. Connection validation returns an empty string when a
 * link is allowed and a resource key naming the reason when it is refused, and parameter
 * comparison and copying pair parameters between ports by identifier.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    /// <summary>
    /// All equipment for handling "The most generic/abstract port"
    /// 
    /// This port should defined all members regarding a generic port used
    /// for both generic connection (Are only used to avoid that 2 physical
    /// buses can be connected together pr. Dec. 2013)  as well as other bus
    /// they
    /// 
    /// Version 30.06.2013
    /// - Copy parameters from context menus
    /// 
    /// Version 07.06.2013
    /// - Added IPortManager
    /// 
    /// Version 03.06.2013
    /// - Refactoring and Unbox of several commonly used members
    /// 
    /// </summary>
    public abstract class GenericConnectionPort : IConnectionPort, IExplicitAndImplicitConnector
    {
        #region Fields

        /// <summary>
        /// The connector
        /// </summary>
        private readonly IExplicitAndImplicitConnector connector;

        /// <summary>
        /// The unboxed and extended connector
        /// </summary>
        private readonly GetPortManagerOfPortEventHandler getPortManagerOfPort;
        /// <summary>
        /// Fixed manager, read only when no lookup delegate was supplied.
        /// </summary>
        private readonly IPortManager portManager;

        /// <summary>
        /// Indicates wether the connector is already connected
        /// </summary>
        private bool isAlreadyConnected;

        /// <summary>
        /// Backing field whose setter notifies the view, because the port's rendering depends on
        /// this flag.
        /// </summary>
        private bool portIsCopiedFromChildDevice;

        /// <summary>
        /// A new port starts at the origin until the view assigns a position.
        /// </summary>
        private Point position = new Point(0d, 0d);

        #endregion Fields

        #region Constructors

        /********************************* Constructors ********************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericConnectionPort" /> class.
        /// </summary>
        protected GenericConnectionPort(IExplicitAndImplicitConnector connector,
            GetPortManagerOfPortEventHandler getPortManagerOfPort)
        {
            this.connector = connector;
            this.getPortManagerOfPort = getPortManagerOfPort;
            // Must run after the connector is assigned, because DeviceGuidItBelongsTo reads from
            // the connector; the root device starts as the port's own device.
            RootDeviceGuid = DeviceGuidItBelongsTo;
        }
        
        protected GenericConnectionPort(IExplicitAndImplicitConnector connector)
        {
            this.connector = connector;
            this.getPortManagerOfPort = null;
        }

        /// <summary>
        /// In this constructor RootDeviceGuid keeps its default value, and PortManager returns the
        /// given manager because no delegate is set.
        /// </summary>
        protected GenericConnectionPort(IExplicitAndImplicitConnector connector, IPortManager portManager)
        {
            this.connector = connector;
            this.portManager = portManager;
        }

        #endregion Constructors

        #region Events

        public virtual event EventHandler ControlPositionChanging;
        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Returns true when at least one conflicting value is found, so true means incompatible.
        /// For each of this port's parameters, the first parameter with the same Identifier in the
        /// other port is compared. Parameters found on only one side are ignored.
        /// </summary>
        public virtual bool CheckIfPortsHaveCompatibleParameterValues(IConnectionPort portToCheckWith, out IConflictsInformationObject conflictsInformationObject)
        {
            // Always replaced with a fresh object, so conflicts from earlier calls never carry
            // over.
            conflictsInformationObject = new CommunicationConflictsInformationObject(null);

            var foundIncompatibleParametersValue = false;
            ICollection<IParameterElement> parameterCollectionToCheckWith = portToCheckWith.ParameterCollection;

            foreach (var startPortParameter in ParameterCollection)
            {
                var matchingParametersInPortToCheckWith =
                    parameterCollectionToCheckWith.Where(param => param.Identifier.Equals(startPortParameter.Identifier));

                if (matchingParametersInPortToCheckWith.Count() > 0)
                {
                    var matchingParameterInPortToCheckWith = matchingParametersInPortToCheckWith.First();

                    // Sub-elements are compared only when both sides have them. If only one side
                    // has sub-elements, the else branch compares the top-level values instead.
                    if (startPortParameter.SubElements.Count > 0 && matchingParameterInPortToCheckWith.SubElements.Count > 0)
                    {
                        //The startPortParameter has subelements, so compare those
                        //with the ones in the matchingParameterInPortToCheckWith
                        foreach (var startParameterDataElement in startPortParameter.SubElements)
                        {
                            // Sub-elements missing from the other parameter are skipped, not
                            // counted as conflicts.
                            IParameterDataElement matchingParameterDataElement =
                                matchingParameterInPortToCheckWith.SubElements.ToList().Find(
                                    dateElement => dateElement.Identifier.Equals(startParameterDataElement.Identifier));

                            if (matchingParameterDataElement != null)
                            {
                                if (!startParameterDataElement.Value.Equals(matchingParameterDataElement.Value))
                                {
                                    foundIncompatibleParametersValue = true;

                                    //Add the conflict to the conflictsInformationObject
                                    conflictsInformationObject.AddConflict(this, startParameterDataElement);
                                    // Each conflict is recorded as a pair, one entry per port. For
                                    // example, a sub-element "Baud" of 9600 against 19200 adds two
                                    // entries.
                                    conflictsInformationObject.AddConflict(portToCheckWith, matchingParameterDataElement);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!matchingParameterInPortToCheckWith.Value.Equals(startPortParameter.Value))
                        {
                            foundIncompatibleParametersValue = true;

                            //Add the conflict to the conflictsInformationObject
                            conflictsInformationObject.AddConflict(this, startPortParameter);
                            conflictsInformationObject.AddConflict(portToCheckWith, matchingParameterInPortToCheckWith);
                        }
                    }
                }
            }

            return foundIncompatibleParametersValue;
        }

        public bool PortIsCopiedFromChildDevice
        {
            get
            {
                return portIsCopiedFromChildDevice;
            }

            set
            {
                portIsCopiedFromChildDevice = value;
                
                //Notify GUI that the Ports render based on the value of this member
                NotifyPropertyChanged("PortIsCopiedFromChildDevice");
            }
        }

        public Guid RootDeviceGuid { get; set; }

        /// <summary>
        /// Checks if port is connectable and if not will return a string with the reason
        /// </summary>
        /// <param name="portToConnectTo">Port</param>
        /// <returns>String</returns>
        public virtual string ConnectionBetweenPortsCanBeCreated(IConnectionPort portToConnectTo)
        {
            // Rejects a target that is already linked, and also any port on the same device as
            // this one; both cases share one message key.
            if (portToConnectTo.IsAlreadyConnected || portToConnectTo.DeviceGuidItBelongsTo == this.DeviceGuidItBelongsTo)
            {
                return "Configuration:ConnectionAdorner_PortAlreadyConnected_txt";
            }

            //If any of the ports is virtual ....
            if (GetType() == typeof(VirtualGenericConnectionPort) || portToConnectTo.GetType() == typeof(VirtualGenericConnectionPort))
            {
                return CheckIfConnectionBetweenVirtualGenericConnectorCanBeCreated(portToConnectTo);
            }

            // Each manager is read once here, because every read of PortManager may call the
            // lookup delegate again.
            var myPortManager = PortManager;
            var portToConnectToPortManger = portToConnectTo.PortManager;

            // Any two Ethernet-derived ports may connect, except when an XBT Ethernet port on
            // either side has no manager. Such a port fails this test and falls through to the
            // checks below.
            if (typeof(BaseEthernetConnectionPort).IsAssignableFrom(GetType()) &&
                typeof(BaseEthernetConnectionPort).IsAssignableFrom(portToConnectTo.GetType()) &&
                ((portToConnectTo.GetType() != typeof(XBTEthernetConnectionPort) || portToConnectToPortManger != null)
                 && (GetType() != typeof(XBTEthernetConnectionPort) || myPortManager != null)))
            {
                //These two cases are not possible - the others needs to be handled

                return string.Empty;
            }

            //If the two types are different they ar not connectable - but there are two exceptions
            if (GetType() != portToConnectTo.GetType())
            {
                // Reached only by ports of different exact types that did not pass the Ethernet
                // rule above.
                return "Configuration:ConnectionAdorner_ConnectionIncompatible_txt";
            }

            // Both ports have no manager: a direct link is refused for CAN and Profibus. Because
            // the top check already rejected a connected target, only this port's
            // IsAlreadyConnected can still trigger the denial below.
            if (myPortManager == null && portToConnectToPortManger == null)
            {
                if (portToConnectTo is CanBusConnectionPort)
                {
                    return "Configuration:ConnectionAdorner_CANBusDoesNotAllowP2P_txt";
                }
                if (portToConnectTo is ProfibusConnectionPort)
                {
                    return "Configuration:ConnectionAdorner_ProfibusDoesNotAllowP2P_txt";
                }
                //Deny connection b/c neither has portmanager, but one ore the two is already connected
                if (this.IsAlreadyConnected || portToConnectTo.IsAlreadyConnected)
                {
                    return "Configuration:ConnectionAdorner_OnePortIsAlreadyConnected_txt";
                }
                return string.Empty;
            }

            //If both ports has a port manager
            if (myPortManager != null && portToConnectToPortManger != null)
            {
                //EtherNet/IP Manager can only be connected to device of subtype XYZ
                if (myPortManager.DeviceType != portToConnectToPortManger.DeviceType)
                {
                    // && binds tighter than ||, so each condition accepts one manager pairing in
                    // either direction, here EtherNet/IP slave with a generic Ethernet bus device.
                    if (myPortManager.DeviceType == DeviceTypes.Ethernet_IP_Slave && portToConnectToPortManger.DeviceType == DeviceTypes.NonCoDeSys_EthernetBus_Device ||
                        myPortManager.DeviceType == DeviceTypes.NonCoDeSys_EthernetBus_Device && portToConnectToPortManger.DeviceType == DeviceTypes.Ethernet_IP_Slave)
                    {
                        return string.Empty;
                    }
                    if (myPortManager.DeviceType == DeviceTypes.Modbus_Master_Ethernet && portToConnectToPortManger.DeviceType == DeviceTypes.Modbus_TCP_Slave ||
                        myPortManager.DeviceType == DeviceTypes.Modbus_TCP_Slave && portToConnectToPortManger.DeviceType == DeviceTypes.Modbus_Master_Ethernet)
                    {
                        return string.Empty;
                    }
                    // Accepts a Modbus master with a Modbus manager in slave mode, in either
                    // order. The direct cast requires any manager reporting
                    // DeviceTypes.Modbus_Manager to be a ModbusManagerDeviceModel, or it throws.
                    if (myPortManager.DeviceType == DeviceTypes.Modbus_Master && portToConnectToPortManger.DeviceType == DeviceTypes.Modbus_Manager &&
                        !((ModbusManagerDeviceModel)portToConnectToPortManger).IsMaster ||
                        myPortManager.DeviceType == DeviceTypes.Modbus_Manager && !((ModbusManagerDeviceModel)myPortManager).IsMaster &&
                        portToConnectToPortManger.DeviceType == DeviceTypes.Modbus_Master)
                    {
                        return string.Empty;
                    }
                    // Any other pair of different manager types is refused.
                    return "Configuration:ConnectionAdorner_PortManagerIncompatible_txt";
                }

                //If two port managers of same type
                if (myPortManager.DeviceType == DeviceTypes.Modbus_Manager)
                {
                    var portManger = portToConnectToPortManger as ModbusManagerDeviceModel;
                    var thisPortManager = myPortManager as ModbusManagerDeviceModel;

                    if (portManger != null)
                    {
                        if (thisPortManager != null)
                        {
                            if (portManger.IsMaster == thisPortManager.IsMaster)
                            {
                                //IF Master/Master or Slave/Slave
                                return "Configuration:ConnectionAdorner_ModbusModeIsEqual_txt";
                            }
                        }
                    }
                }
                // For managers of the same type, these checks run in order, and a type not listed
                // here is allowed at the end.
                if (myPortManager.DeviceType == DeviceTypes.ASCII_Manager)
                {
                    return "Configuration:ConnectionAdorner_ASCII_P2P_NotAllowed_txt";
                }
                 if (myPortManager.DeviceType == DeviceTypes.NonCoDeSys_VirtualASInterfaceBus_Device)
                {
                    return "Configuration:ConnectionAdorner_CascadingGenericASIBusses_NotAllowed_txt";
                }
                if (myPortManager.DeviceType == DeviceTypes.GardeNor_Network_Manager)
                {
                    return string.Empty;
                }
                if (myPortManager.DeviceType == DeviceTypes.NonCoDeSys_EthernetBus_Device)
                {
                    return "Configuration:ConnectionAdorner_CascadingGenericEthernetBusses_NotAllowed_txt";
                }
            }
            else //one of the port has no manager at all
            {
                // With only one manager present, the link is allowed only when that manager is a
                // generic Ethernet bus device or a generic Profibus bus device.
                if (myPortManager != null && myPortManager.DeviceType == DeviceTypes.NonCoDeSys_EthernetBus_Device || portToConnectToPortManger != null && portToConnectToPortManger.DeviceType == DeviceTypes.NonCoDeSys_EthernetBus_Device)
                {
                    return string.Empty;
                }
                 if (myPortManager != null && myPortManager.DeviceType == DeviceTypes.NonCoDeSys_Profibus_Bus_Device || portToConnectToPortManger != null && portToConnectToPortManger.DeviceType == DeviceTypes.NonCoDeSys_Profibus_Bus_Device)
                {
                    return string.Empty;
                }
                //Deny connection b/c one of the ports doesn't have any portmanager to speak of
                return "Configuration:ConnectionAdorner_UnableToCreateConnection_txt";
            }
            return string.Empty;
        }

        /// <summary>
        /// This and the following members up to connectorRole read from, or forward the call to,
        /// the wrapped connector unchanged.
        /// </summary>
        public string Name
        {
            get
            {
                return connector.Name;
            }
        }

        public Image ConnectorImage
        {
            get
            {
                return connector.ConnectorImage;
            }
        }

        public Guid DeviceGuidItBelongsTo
        {
            get
            {
                return connector.DeviceGuidItBelongsTo;
            }
        }

        public Guid ConnectorGuid
        {
            get
            {
                return connector.ConnectorGuid;
            }
        }

        public string InterfaceName
        {
            get
            {
                return connector.InterfaceName;
            }
        }

        public List<string> AdditionalInterfaces
        {
            get
            {
                return connector.AdditionalInterfaces;
            }
        }

        public ICollection<IParameterElement> ParameterCollection
        {
            get
            {
                return connector.ParameterCollection;
            }
        }

        public bool IsPossibleToAddFurtherDevices
        {
            get
            {
                return connector.IsPossibleToAddFurtherDevices;
            }
        }

        public bool PossibleInterfacesForInsert
        {
            get
            {
                return connector.PossibleInterfacesForInsert;
            }
        }

        public void SetParameterValue(IParameterElement parameterToSet, string newParameterValue)
        {
            connector.SetParameterValue(parameterToSet, newParameterValue);
        }

        public int ProjectHandle
        {
            get
            {
                return connector.ProjectHandle;
            }
        }

        public int ConnectorID 
        {
            get
            {
                return connector.ConnectorID;
            }
        }

        public void CopyParameterValue(IParameterElement parameterToSet, IParameterElement parameterToCopyFrom)
        {
            connector.CopyParameterValue(parameterToSet, parameterToCopyFrom);
        }

        public _3S.CoDeSys.DeviceObject.ConnectorRole connectorRole => connector.connectorRole;

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets or sets the position of the connector element in the network view - not used in the configurator
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public Point Position
        {
            get
            {
                return position;
            }
            set
            {
                // Returning early on an equal point keeps unchanged assignments from raising
                // PropertyChanged.
                if (position == value) return;

                position = value;

                NotifyPropertyChanged("Position");
            }
        }


        /// <summary>
        /// This is just a method to notify that the controlPosition just got changed.
        /// </summary>
        public void OnControlPositionChanging()
        {
            // The null check skips raising when no handler is subscribed.
            if (ControlPositionChanging != null)
            {
                ControlPositionChanging(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// These three properties have no setters and are computed from PortManager, so the view is
        /// told about them explicitly whenever the manager changes.
        /// </summary>
        public virtual void OnPortManagerChanged()
        {
            NotifyPropertyChanged("PortManagerName");
            NotifyPropertyChanged("PortManager");
            NotifyPropertyChanged("PortManagerLambda");
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is already connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is already connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsAlreadyConnected
        {
            get
            {
                return isAlreadyConnected;
            }

            set
            {
                // Unlike Position, this setter notifies on every assignment, even when the value
                // is unchanged.
                isAlreadyConnected = value;
                NotifyPropertyChanged("IsAlreadyConnected");
            }
        }

        /// <summary>
        /// Copies values into this port. For each parameter of the other port, the value goes into
        /// the first parameter here with the same Identifier, through the connector's
        /// CopyParameterValue. Parameters that exist on only one side are left alone.
        /// </summary>
        public void SetParametersFromPort(IConnectionPort connectionPortToSetParametersFrom)
        {
            ICollection<IParameterElement> parameterCollection = ParameterCollection;
            foreach (var startPortParameter in connectionPortToSetParametersFrom.ParameterCollection)
            {
                var matchingParametersInPortToSetParametersFrom =
                    parameterCollection.Where(param => param.Identifier.Equals(startPortParameter.Identifier));

                if (matchingParametersInPortToSetParametersFrom.Count() > 0)
                {
                    var matchingParameterInPortToSetParametersFrom = matchingParametersInPortToSetParametersFrom.First();

                    CopyParameterValue(matchingParameterInPortToSetParametersFrom, startPortParameter);
                }
            }
        }
        public IPortManager PortManager
        {
            get
            {
                // The delegate takes priority and is called on every read, so the result can
                // change over time. Without a delegate, the fixed manager or null is returned.
                if (getPortManagerOfPort != null)
                {
                    return getPortManagerOfPort(this);
                }
                if (portManager != null)
                {
                    return portManager;
                }

                return null;
            }
        }

        public Func<IPortManager> PortManagerLambda
        {
            get
            {
                // The closure reads PortManager each time it is invoked, so callers always get the
                // current manager rather than a snapshot.
                return () => PortManager;
            }
        }

        public string PortManagerName
        {
            get
            {
                // An empty string stands in for a port with no manager.
                return PortManager == null ? string.Empty : PortManager.OriginalDeviceName;
            }
        }

        public virtual List<IPortManager> AllPortManagers()
        {
            // The base version yields exactly one entry, which is null when the port has no
            // manager. Subclasses may override this to report more.
            var resultLists = new List<IPortManager>() { PortManager };

            return resultLists;
        }

        /// <summary>
        /// Tooltip text used for the port visual state.
        /// </summary>
        public string TooltipText { get; set; }

        /// <summary>
        /// The name of the device the port belongs to
        /// </summary>
        public string ChildDeviceName { get; set; }

        /// <summary>
        /// Called only when at least one side is exactly a VirtualGenericConnectionPort, so equal
        /// types mean both ports are virtual. A virtual port is refused against a CAN or ASI port,
        /// and allowed against any other type.
        /// </summary>
        private string CheckIfConnectionBetweenVirtualGenericConnectorCanBeCreated(IConnectionPort portToConnectTo)
        {
            var thisPortType = GetType();
            Type portToConnectToType = portToConnectTo.GetType();

            //If both are of virtual type
            if (thisPortType == portToConnectToType)
            {
                return string.Empty;
            }
            else if (thisPortType == typeof(CanBusConnectionPort) || portToConnectToType == typeof(CanBusConnectionPort))
            {
                return "Configuration:ConnectionAdorner_UnableToCreateConnectionBetweenCANBusAndGenericConnector_txt";
            }
            else if (thisPortType == typeof(ASIConnectionPort) || portToConnectToType == typeof(ASIConnectionPort))
            {
                return "Configuration:ConnectionAdorner_UnableToCreateConnectionBetweenASIBusAndGenericConnector_txt";
            }
            return string.Empty;
        }

        /// <summary>
        /// Raises PropertyChanged for the named property when there are subscribers. The name
        /// strings must match the bound property names for the view to refresh.
        /// </summary>
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Each concrete port type supplies its own colour, brush and network connection type.
        /// </summary>
        public abstract Brush PortColorBrush { get; }
        public abstract NetworkConnectionTypes ConnectionType { get; }

        public abstract Color PortColor { get; }

        #endregion Properties
    }
}
