/*
 * Keeps a machine layout (device positions, per-device display and consistency-check flags,
 * connections between ports, and custom non-CoDeSys devices) as XML in the project, and also
 * nudges devices to the right until they no longer overlap other devices or connection lines. The
 * first call to InitializeCustomDevices, InitializeDevices or DeviceConnections reads the stored
 * XML once into three in-memory caches. InitializeDevices applies the cached values to live device
 * models and registers them by Guid. DeviceConnections can only rebuild connections whose devices
 * were registered that way, so it must come after InitializeDevices. PersistMachineLayout rebuilds
 * the caches from the current items and writes them back in the exact element order that
 * ParseLayoutXMLFile reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// Holds the parsed layout between calls, so one instance serves one project and its layout
    /// picture. The cached lists are replaced wholesale on each read or persist and are never
    /// merged.
    /// </summary>
    public class MachineLayoutManager : IMachineLayoutManager
    {
        #region fields

        public const string LAYOUT_FILE_NAME = "MachineLayout";
        /// <summary>
        /// Horizontal shift, in layout units, applied each time a connection line hits the device
        /// being placed. Two consecutive hits move it 60 units right.
        /// </summary>
        public const int PlacementOffsetForDetectedHitWithConnectionLine = 30;
        /// <summary>
        /// Name of the root XML element. Both the writer and the reader depend on it.
        /// </summary>
        private const string MACHINELAYOUT = "MachineLayout";
        /// <summary>
        /// Attribute on the root element. When it is missing, reading the file sets routing overlap
        /// to false.
        /// </summary>
        private const string ALLOW_OVERLAPPING_LINES_ATTRIBUTE = "AllowOverlappingLines";

        private readonly IProject project;
        private readonly IPicture layoutPicture;
        /// <summary>
        /// Set only by InitLayoutFile, and never reset. After the first read, later Initialize* and
        /// DeviceConnections calls use the caches instead of rereading the project.
        /// </summary>
        private bool layoutIsAlreadyInitialized;
        /// <summary>
        /// Connection records from the last read or persist, in file order. DeviceConnections
        /// resolves them into live connection models.
        /// </summary>
        private readonly List<ConnectionLayoutObject> connectionLinesList = new List<ConnectionLayoutObject>();
        /// <summary>
        /// Custom device records from the last read or persist. InitializeCustomDevices turns each
        /// one into a new model.
        /// </summary>
        private readonly Collection<CustomDeviceObject> customDevicesCollection = new Collection<CustomDeviceObject>();
        /// <summary>
        /// Stored device layout keyed by device Guid. If a Guid repeats, the first entry wins and
        /// the duplicate is only logged.
        /// </summary>
        private readonly Dictionary<Guid, DeviceLayoutObject> layedOutDevicesDictonary = new Dictionary<Guid, DeviceLayoutObject>();

        /// <summary>
        /// Live device models of the latest InitializeDevices or PersistMachineLayout call, keyed
        /// by ObjectGuid. InitConnectionLayout finds connection endpoints only here.
        /// </summary>
        private readonly Dictionary<Guid, IDeviceModel> temporaryDeviceDictonary = new Dictionary<Guid, IDeviceModel>();

        /// <summary>
        /// Starts as true, but a successful parse overwrites it with the file's attribute value, or
        /// false if the attribute is absent.
        /// </summary>
        private bool allowOverlappingLinesInRouting = true;

        /// <summary>
        /// Fixed en-US culture for writing and reading numbers and Guids, so the XML does not
        /// depend on the machine's regional settings.
        /// </summary>
        private readonly CultureInfo commonCulture = new CultureInfo("en-US");

        #endregion

        #region construction and finalization

        /// <summary>
        /// Stores the collaborators only. No layout is read until one of the Initialize* methods or
        /// DeviceConnections is first called.
        /// </summary>
        public MachineLayoutManager(IProject project, IPicture layoutPicture)
        {
            this.project = project;
            this.layoutPicture = layoutPicture;
        }

        #endregion

        #region IMachineLayoutManager

        public bool AllowOverlappingLinesInRouting
        {
            get
            {
                return this.allowOverlappingLinesInRouting;
            }
            set
            {
                this.allowOverlappingLinesInRouting = value;
            }
        }

        /// <summary>
        /// Builds a new non-CoDeSys model for each cached custom device, using its stored type
        /// number, name and Guid. Each call returns fresh instances, and an empty cache gives an
        /// empty collection.
        /// </summary>
        public ICollection<INonCoDeSysDeviceModel> InitializeCustomDevices()
        {
            if (!this.layoutIsAlreadyInitialized)
            {
                // Lazy one-time read of the stored XML, so the custom device cache is filled
                // before it is enumerated.
                this.InitLayoutFile();
            }

            Collection<INonCoDeSysDeviceModel> nonCoDeSysDeviceModelCollection = new Collection<INonCoDeSysDeviceModel>();
            INonCoDeSysDeviceModel tempNonCoDeSysDeviceModel;
            foreach (CustomDeviceObject customDevice in this.customDevicesCollection)
            {
                tempNonCoDeSysDeviceModel = this.CreateNewNonCoDeSysDevice(customDevice.Type, customDevice.CustomName, customDevice.DeviceGuid);
                nonCoDeSysDeviceModelCollection.Add(tempNonCoDeSysDeviceModel);
            }

            return nonCoDeSysDeviceModelCollection;
        }

        /// <summary>
        /// A null stream deletes the stored picture instead of saving one. The allowSetDirty flag
        /// is passed through unchanged in both cases.
        /// </summary>
        public void PersistLayoutPicture(Stream picture, bool allowSetDirty)
        {
            if (picture != null)
            {
                this.layoutPicture.Save(this.project, picture, allowSetDirty);
            }
            else
            {
                this.layoutPicture.Delete(this.project, allowSetDirty);
            }
        }

        /// <summary>
        /// Order matters: the stored layout is applied to each model before the model is registered
        /// for connection lookup. A repeated ObjectGuid makes Add throw ArgumentException here,
        /// after the stored layout has already been applied to that model.
        /// </summary>
        public void InitializeDevices(IList<IDeviceModel> deviceModels)
        {
            if (!this.layoutIsAlreadyInitialized)
            {
                this.InitLayoutFile();
            }

            // Forgets devices from an earlier call, so connections resolve only against the
            // devices passed now.
            this.temporaryDeviceDictonary.Clear();
            foreach (IDeviceModel deviceModel in deviceModels)
            {
                this.InitDeviceModelLayout(deviceModel);
                this.temporaryDeviceDictonary.Add(deviceModel.ObjectGuid, deviceModel);
            }
        }

        /// <summary>
        /// Resolves every cached connection against the devices registered by the last
        /// InitializeDevices or PersistMachineLayout call. Connections whose devices or ports
        /// cannot be found are left out silently, so with no registered devices the result is
        /// empty.
        /// </summary>
        public IList<IConnectionModel> DeviceConnections()
        {
            List<IConnectionModel> connections = new List<IConnectionModel>();
            if (!this.layoutIsAlreadyInitialized)
            {
                this.InitLayoutFile();
            }

            IConnectionModel tempInstanceConnection;
            foreach (ConnectionLayoutObject connection in this.connectionLinesList)
            {
               tempInstanceConnection = this.InitConnectionLayout(connection);
               if (tempInstanceConnection != null)
               {
                   // Marks both resolved ports as occupied, so they appear connected once loading
                   // is done.
                   tempInstanceConnection.StartConnectionPort.IsAlreadyConnected = true;
                   tempInstanceConnection.EndConnectionPort.IsAlreadyConnected = true;
                   connections.Add(tempInstanceConnection);
               }
            }

           return connections;
        }

        /// <summary>
        /// Thin pass-through to DevicesService. The Guid is kept as given, so a recreated custom
        /// device keeps its identity across a save and reload.
        /// </summary>
        public INonCoDeSysDeviceModel CreateNewNonCoDeSysDevice(int type, string customName, Guid objectGuid)
        {
            return DevicesService.CreateNewNonCoDeSysDeviceModel(type, customName, objectGuid);
        }

        /// <summary>
        /// Rebuilds all three caches and the Guid lookup from the given items, then writes the same
        /// data as XML to the project. Only the concrete ConnectionModel type is stored, so other
        /// IConnectionModel implementations in the list are skipped.
        /// </summary>
        public void PersistMachineLayout(List<IMachineConfigurationItem> layoutObjects, bool allowSetDirty)
        {
            this.layedOutDevicesDictonary.Clear();
            this.connectionLinesList.Clear();
            this.customDevicesCollection.Clear();
            IEnumerable<IDeviceModel> deviceModels = layoutObjects.OfType<IDeviceModel>();
            // Refreshes the Guid lookup so that a later DeviceConnections call resolves against
            // the devices being persisted.
            this.UpdateTemporaryDeviceDictionary(deviceModels);

            IEnumerable<INonCoDeSysDeviceModel> coDeSysDeviceModels = layoutObjects.OfType<INonCoDeSysDeviceModel>();
            IEnumerable<ConnectionModel> connectionModels = layoutObjects.OfType<ConnectionModel>();

            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream))
                {
                    if (writer != null)
                    {
                        writer.WriteStartElement(MACHINELAYOUT);
                        // bool.ToString ignores the culture and writes True or False, which
                        // Convert.ToBoolean reads back when parsing.
                        writer.WriteAttributeString(ALLOW_OVERLAPPING_LINES_ATTRIBUTE, this.allowOverlappingLinesInRouting.ToString(this.commonCulture));

                        // Devices must be written before Connections and CustomDevices, because
                        // ParseLayoutXMLFile reads the three sections strictly in this order.
                        writer.WriteStartElement("Devices");
                        DeviceLayoutObject tempDeviceLayoutObject;
                        foreach (IDeviceModel device in deviceModels)
                        {
                            writer.WriteStartElement("Device");
                            writer.WriteElementString("Guid", device.ObjectGuid.ToString("D", this.commonCulture));

                            writer.WriteStartElement("Position");
                            writer.WriteElementString("X", device.Position.X.ToString(this.commonCulture));
                            writer.WriteElementString("Y", device.Position.Y.ToString(this.commonCulture));
                            writer.WriteEndElement();

                            // Position, the expander flag and the two consistency-check flags
                            // are cached. Stored positions are the exact values, so reloading
                            // reproduces them.
                            tempDeviceLayoutObject = new DeviceLayoutObject();
                            // The three flags follow Position in this fixed order, which
                            // ParseLayoutXMLFile expects element by element.
                            writer.WriteElementString("ExpansionModulesExpanded", device.ExpansionModulesExpanderExpanded.ToString(this.commonCulture));
                            writer.WriteElementString("PhysicalConsistencyChecksDisabled", device.PhysicalConsistencyChecksDisabled.ToString(this.commonCulture));
                            writer.WriteElementString("ProtocolConsistencyChecksDisabled", device.ProtocolConsistencyChecksDisabled.ToString(this.commonCulture));
                            writer.WriteEndElement();

                            tempDeviceLayoutObject.DeviceGuid = device.ObjectGuid;
                            tempDeviceLayoutObject.ExpansionModulesExpanded = device.ExpansionModulesExpanderExpanded;
                            tempDeviceLayoutObject.PhysicalConsistencyChecksDisabled = device.PhysicalConsistencyChecksDisabled;
                            tempDeviceLayoutObject.ProtocolConsistencyChecksDisabled = device.ProtocolConsistencyChecksDisabled;
                            tempDeviceLayoutObject.Position = new Point(device.Position.X, device.Position.Y);
                            try
                            {
                                // A device Guid that appears twice is written to the XML twice but
                                // cached once. The ArgumentException from the second Add is logged
                                // and writing continues.
                                this.layedOutDevicesDictonary.Add(tempDeviceLayoutObject.DeviceGuid, tempDeviceLayoutObject);
                            }
                            catch (ArgumentException ex)
                            {
                                Log.Error(ex);
                            }
                        }

                        writer.WriteEndElement(); // end Devices

                        writer.WriteStartElement("Connections");
                        ConnectionLayoutObject tempConnectionLayoutObject;
                        foreach (ConnectionModel connection in connectionModels)
                        {
                            tempConnectionLayoutObject = new ConnectionLayoutObject();

                            writer.WriteStartElement("Connection");
                            // For each side, writes the name and ID plus the owning device, the
                            // copied flag and the root device. GetConnectionPort needs all of
                            // these to find a port that was copied from a child device.
                            writer.WriteStartElement("Start");
                            writer.WriteElementString("ConnectorName", connection.StartConnectionPort.Name);
                            writer.WriteElementString("ConnectorID", connection.StartConnectionPort.ConnectorID.ToString(this.commonCulture));
                            writer.WriteElementString("DeviceGuid", connection.StartConnectionPort.DeviceGuidItBelongsTo.ToString("D", this.commonCulture));
                            writer.WriteElementString(
                                "IsCopiedConnector",
                                connection.StartConnectionPort.PortIsCopiedFromChildDevice.ToString(this.commonCulture));
                            writer.WriteElementString("RootDeviceGuid", connection.StartConnectionPort.RootDeviceGuid.ToString("D", this.commonCulture));
                            writer.WriteEndElement();

                            tempConnectionLayoutObject.StartConnectorName = connection.StartConnectionPort.Name;
                            tempConnectionLayoutObject.StartDeviceGuid = connection.StartConnectionPort.DeviceGuidItBelongsTo;
                            tempConnectionLayoutObject.StartConnectorIsCopiedConnector = connection.StartConnectionPort.PortIsCopiedFromChildDevice;
                            tempConnectionLayoutObject.StartConnectorID = connection.StartConnectionPort.ConnectorID;
                            tempConnectionLayoutObject.StartConnectorRootDeviceGuid = connection.StartConnectionPort.RootDeviceGuid;

                            writer.WriteStartElement("End");
                            writer.WriteElementString("ConnectorName", connection.EndConnectionPort.Name);
                            writer.WriteElementString("ConnectorID", connection.EndConnectionPort.ConnectorID.ToString(this.commonCulture));
                            writer.WriteElementString("DeviceGuid", connection.EndConnectionPort.DeviceGuidItBelongsTo.ToString("D", this.commonCulture));
                            writer.WriteElementString("IsCopiedConnector", connection.EndConnectionPort.PortIsCopiedFromChildDevice.ToString(this.commonCulture));
                            writer.WriteElementString("RootDeviceGuid", connection.EndConnectionPort.RootDeviceGuid.ToString("D", this.commonCulture));
                            writer.WriteEndElement();

                            // Written after End. The reader treats this element as optional, so
                            // files without it still load with checks enabled.
                            writer.WriteElementString(
                                "ConsistencyChecksDisabled",
                                connection.ConsistencyChecksDisabled.ToString(this.commonCulture));

                            tempConnectionLayoutObject.EndConnectorName = connection.EndConnectionPort.Name;
                            tempConnectionLayoutObject.EndDeviceGuid = connection.EndConnectionPort.DeviceGuidItBelongsTo;
                            tempConnectionLayoutObject.EndConnectorIsCopiedConnector = connection.EndConnectionPort.PortIsCopiedFromChildDevice;
                            tempConnectionLayoutObject.EndConnectorID = connection.EndConnectionPort.ConnectorID;
                            tempConnectionLayoutObject.EndConnectorRootDeviceGuid = connection.EndConnectionPort.RootDeviceGuid;

                            tempConnectionLayoutObject.ConsistencyChecksDisabled = connection.ConsistencyChecksDisabled;

                            this.connectionLinesList.Add(tempConnectionLayoutObject);

                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement(); // end Connections

                        // Each custom device stores its type as an integer.
                        // InitializeCustomDevices passes that number back to DevicesService when
                        // recreating the model.
                        writer.WriteStartElement("CustomDevices");
                        CustomDeviceObject tempCustomDeviceObject;
                        foreach (INonCoDeSysDeviceModel device in coDeSysDeviceModels)
                        {
                            writer.WriteStartElement("Device");
                            writer.WriteElementString("Guid", device.ObjectGuid.ToString("D", this.commonCulture));
                            writer.WriteElementString("DeviceType", ((int)device.DeviceType).ToString(this.commonCulture));
                            writer.WriteElementString("CustomName", device.CustomName);
                            writer.WriteEndElement();

                            tempCustomDeviceObject = new CustomDeviceObject
                                                       {
                                                           CustomName = device.CustomName,
                                                           DeviceGuid = device.ObjectGuid,
                                                           Type = (int)device.DeviceType
                                                       };

                            this.customDevicesCollection.Add(tempCustomDeviceObject);
                        }

                        writer.WriteEndElement(); // end CustomDevices
                        writer.WriteEndElement(); // end MACHINELAYOUT

                        writer.Flush();

                        // The writer leaves the stream at its end, so it is rewound before the
                        // project reads it from the start.
                        stream.Position = 0;
                        this.project.WriteMachineLayoutFromStream(stream, allowSetDirty);

                        writer.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the device overlap check until a pass moves nothing. Each hit moves the device to
        /// the right of the device it overlapped, while Y stays unchanged.
        /// </summary>
        public void CheckAndCorrectDeviceModelPosition(IEnumerable<IDeviceModel> deviceModels, IDeviceModel deviceModelToCheck)
        {
            while (CheckAndUpdateDevicePosition(deviceModels, deviceModelToCheck))
            {
            }
        }

        public void CheckAndCorrectDeviceModelPositionIncludingConnectionLines(IEnumerable<IDeviceModel> deviceModels, IEnumerable<IConnectionModel> connectionModels, IDeviceModel deviceModelToCheck)
        {
            bool doCheckAgain = true;
            // Both checks run on every pass even when the first already moved the device. This
            // loop stops only after one pass in which neither devices nor connection lines were
            // hit.
            while (doCheckAgain)
            {
                bool hitDetectedWithDeviceModel = CheckAndUpdateDevicePosition(deviceModels, deviceModelToCheck);
                bool hitDetectedWithConnectionModel = CheckHitWithConnectionModelsAndUpdateDevicePosition(connectionModels, deviceModelToCheck);

                doCheckAgain = hitDetectedWithDeviceModel || hitDetectedWithConnectionModel;
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Replaces the Guid lookup with the given devices. A repeated Guid keeps the first model
        /// and only logs the ArgumentException, unlike InitializeDevices, which lets it propagate.
        /// </summary>
        private void UpdateTemporaryDeviceDictionary(IEnumerable<IDeviceModel> deviceModels)
        {
            if (this.temporaryDeviceDictonary != null && deviceModels != null)
            {
                this.temporaryDeviceDictonary.Clear();
                foreach (IDeviceModel deviceModel in deviceModels)
                {
                    try
                    {
                        this.temporaryDeviceDictonary.Add(deviceModel.ObjectGuid, deviceModel);
                    }
                    catch (ArgumentException ex)
                    {
                        Log.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// connectionSide 0 (START_CONNECTOR) reads the start-side fields, and any other value
        /// reads the end side. Returns the first port of the device that matches, or null when none
        /// does.
        /// </summary>
        private static IConnectionPort GetConnectionPort(IDeviceModel deviceModel, ConnectionLayoutObject connectionLayoutObject, int connectionSide)
        {
            int connectorId;
            string connectorName;
            Guid connectorRootDeviceGuid;
            Guid connectorDeviceGuid;
            bool isCopiedConnector;

            if (connectionSide == ConnectionLayoutObject.START_CONNECTOR)
            {
                connectorId = connectionLayoutObject.StartConnectorID;
                isCopiedConnector = connectionLayoutObject.StartConnectorIsCopiedConnector;
                connectorName = connectionLayoutObject.StartConnectorName;
                connectorRootDeviceGuid = connectionLayoutObject.StartConnectorRootDeviceGuid;
                connectorDeviceGuid = connectionLayoutObject.StartDeviceGuid;
            }
            else
            {
                connectorId = connectionLayoutObject.EndConnectorID;
                isCopiedConnector = connectionLayoutObject.EndConnectorIsCopiedConnector;
                connectorName = connectionLayoutObject.EndConnectorName;
                connectorRootDeviceGuid = connectionLayoutObject.EndConnectorRootDeviceGuid;
                connectorDeviceGuid = connectionLayoutObject.EndDeviceGuid;
            }

            foreach (IConnectionPort port in deviceModel.AllConnectionPorts)
            {
                // A copied port can appear on a root device many times with the same name and ID,
                // so it must also match its root and owning device Guids. A normal port is
                // identified by name and ID alone.
                if (isCopiedConnector)
                {
                    if (port.Name.Equals(connectorName)
                        && port.ConnectorID == connectorId
                        && port.RootDeviceGuid == connectorRootDeviceGuid
                        && port.DeviceGuidItBelongsTo == connectorDeviceGuid)
                    {
                        return port;
                    }
                }
                else
                {
                    if (port.Name.Equals(connectorName)
                        && port.ConnectorID == connectorId)
                    {
                        return port;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Turns one stored connection into a live model, or returns null when either device is not
        /// registered, both ends are the same device, or a port cannot be matched.
        /// </summary>
        private IConnectionModel InitConnectionLayout(ConnectionLayoutObject connection)
        {
            IDeviceModel startDeviceModel = null;
            // A copied connector lives on its root device, so the root Guid is used for the lookup
            // instead of the Guid of the child device that owns it.
            if (connection.StartConnectorIsCopiedConnector)
            {
                this.temporaryDeviceDictonary.TryGetValue(connection.StartConnectorRootDeviceGuid, out startDeviceModel);
            }
            else
            {
                this.temporaryDeviceDictonary.TryGetValue(connection.StartDeviceGuid, out startDeviceModel);
            }

            IDeviceModel endDeviceModel = null;
            if (connection.EndConnectorIsCopiedConnector)
            {
                this.temporaryDeviceDictonary.TryGetValue(connection.EndConnectorRootDeviceGuid, out endDeviceModel);
            }
            else
            {
                this.temporaryDeviceDictonary.TryGetValue(connection.EndDeviceGuid, out endDeviceModel);
            }

            IConnectionPort startConnectionPort = null;
            IConnectionPort endConnectionPort = null;

            if (startDeviceModel != null && endDeviceModel != null)
            {
                // not possible to connect the same device with itself
                if (startDeviceModel.ObjectGuid == endDeviceModel.ObjectGuid) return null;
                // When the start side is an unblocked bus and the stored start connector is not
                // the bus's device port, the connection is rebuilt through the bus, which creates
                // it from the other device's port. If this yields nothing, the end-side bus check
                // and then plain port matching are tried.
                if (startDeviceModel is INetworkBus)
                {
                    INetworkBus networkBus = startDeviceModel as INetworkBus;
                    if (!networkBus.IsBusBlocked)
                    {
                        if (!connection.StartConnectorName.Equals(GenericBusMangerDeviceModel.PORT_TO_DEVICE_NAME))
                        {
                            //clalc correct connection port
                            IConnectionPort connectionPort = GetConnectionPort(endDeviceModel, connection, 1);

                            IConnectionModel connectionModel = null;
                            if (connectionPort != null)
                            {
                                // For a copied port the bus is given the child device's Guid
                                // rather than the root device it was looked up under.
                                if (connection.EndConnectorIsCopiedConnector)
                                {
                                    connectionModel = networkBus.ConnectDeviceModelToBus(connection.EndDeviceGuid, connectionPort);
                                }
                                else
                                {
                                    connectionModel = networkBus.ConnectDeviceModelToBus(endDeviceModel.ObjectGuid, connectionPort);
                                }
                            }

                            if (connectionModel != null)
                            {
                                // The bus creates the model itself, so the stored consistency flag
                                // has to be copied onto it afterwards.
                                connectionModel.ConsistencyChecksDisabled = connection.ConsistencyChecksDisabled;
                                return connectionModel;
                            }
                        }
                    }
                }

                // Mirror of the start-side bus handling, with the roles of start and end swapped.
                if (endDeviceModel is INetworkBus)
                {
                    INetworkBus networkBus = endDeviceModel as INetworkBus;
                    if (!networkBus.IsBusBlocked)
                    {
                        if (!connection.EndConnectorName.Equals(GenericBusMangerDeviceModel.PORT_TO_DEVICE_NAME))
                        {
                            //clalc correct connection port
                            IConnectionPort connectionPort = GetConnectionPort(startDeviceModel, connection, 0);

                            IConnectionModel connectionModel = null;
                            if (connectionPort != null)
                            {
                                if (connection.StartConnectorIsCopiedConnector)
                                {
                                    connectionModel = networkBus.ConnectDeviceModelToBus(connection.StartDeviceGuid, connectionPort);
                                }
                                else
                                {
                                    connectionModel = networkBus.ConnectDeviceModelToBus(startDeviceModel.ObjectGuid, connectionPort);
                                }
                            }

                            if (connectionModel != null)
                            {
                                connectionModel.ConsistencyChecksDisabled = connection.ConsistencyChecksDisabled;
                                return connectionModel;
                            }
                        }
                    }
                }

                // Plain case, also reached when a bus was blocked or bus connection failed: both
                // ports are matched directly on their devices.
                startConnectionPort = GetConnectionPort(startDeviceModel, connection, 0);
                endConnectionPort = GetConnectionPort(endDeviceModel, connection, 1);
            }

            if (startConnectionPort != null && endConnectionPort != null)
            {
                ConnectionModel instanceConnection = new ConnectionModel(startConnectionPort, endConnectionPort);
                instanceConnection.ConsistencyChecksDisabled = connection.ConsistencyChecksDisabled;
                return instanceConnection;
            }

            //unable to load connection
            return null;
        }

        /// <summary>
        /// Clears the caches first, so a missing or unreadable layout leaves them empty instead of
        /// stale. Marks the layout as read even when nothing was stored or parsing stopped early,
        /// so the read is never retried.
        /// </summary>
        private void InitLayoutFile()
        {
            this.layedOutDevicesDictonary.Clear();
            this.connectionLinesList.Clear();
            this.customDevicesCollection.Clear();

            using (MemoryStream stream = new MemoryStream())
            {
                this.project.ReadMachineLayoutIntoStream(stream);

                // An empty stream means the project has no stored layout. The caches stay empty
                // and the routing flag keeps its current value.
                if (stream.Length != 0)
                {
                    stream.Position = 0;

                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Skipping whitespace nodes keeps the reader on elements after each
                    // ReadEndElement. The Name checks for the optional elements would otherwise
                    // see a whitespace node in indented files.
                    settings.IgnoreWhitespace = true;
                    
                    // The reader is closed at the end of ParseLayoutXMLFile, not here.
                    System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, settings);

                    this.ParseLayoutXMLFile(reader);
                }
            }

            this.layoutIsAlreadyInitialized = true;
        }


        /// <summary>
        /// Reads the layout in the exact order PersistMachineLayout writes it. Any exception stops
        /// parsing and is logged, but entries already added to the caches are kept, so a file
        /// damaged partway through loads partially.
        /// </summary>
        private void ParseLayoutXMLFile(XmlReader xmlReader)
        {
            try
            {
                xmlReader.ReadToFollowing(MACHINELAYOUT);

                string allowOverlappingLinesString = xmlReader.GetAttribute(ALLOW_OVERLAPPING_LINES_ATTRIBUTE);
                // A missing attribute gives false. Text other than True or False makes
                // Convert.ToBoolean throw, which aborts the parse before any device is read.
                this.AllowOverlappingLinesInRouting = allowOverlappingLinesString != null && Convert.ToBoolean(allowOverlappingLinesString);

                xmlReader.ReadStartElement(MACHINELAYOUT);

                // After the root start tag the reader sits on Devices. An empty element such as
                // <Devices /> is skipped whole, because ReadStartElement followed by
                // ReadEndElement would not fit it.
                if (!xmlReader.IsEmptyElement)
                {
                    xmlReader.ReadStartElement("Devices");
                    while (xmlReader.IsStartElement("Device"))
                    {
                        xmlReader.ReadStartElement("Device");

                        string deviceGuid = xmlReader.ReadElementString("Guid");

                        // Position
                        xmlReader.ReadStartElement("Position");
                        string xpoint = xmlReader.ReadElementString("X");
                        string ypoint = xmlReader.ReadElementString("Y");
                        xmlReader.ReadEndElement(); //end point

                        DeviceLayoutObject tempDeviceLayoutObject = new DeviceLayoutObject();
                        string expanded = xmlReader.ReadElementString("ExpansionModulesExpanded");
                        bool expandendBool;
                        // TryParse leaves false on unreadable text, so a damaged flag reads as
                        // false and parsing goes on.
                        bool.TryParse(expanded, out expandendBool);
                        tempDeviceLayoutObject.ExpansionModulesExpanded = expandendBool;

                        string physicalChecksDisabled = xmlReader.ReadElementString("PhysicalConsistencyChecksDisabled");
                        bool physicalChecks;
                        bool.TryParse(physicalChecksDisabled, out physicalChecks);
                        tempDeviceLayoutObject.PhysicalConsistencyChecksDisabled = physicalChecks;

                        string protocolChecksDisabled = xmlReader.ReadElementString("ProtocolConsistencyChecksDisabled");
                        bool protocolChecks;
                        bool.TryParse(protocolChecksDisabled, out protocolChecks);
                        tempDeviceLayoutObject.ProtocolConsistencyChecksDisabled = protocolChecks;

                        // A malformed Guid throws FormatException here, which ends parsing of the
                        // whole file through the outer catch.
                        Guid deviceModelGuid = new Guid(deviceGuid);
                        tempDeviceLayoutObject.DeviceGuid = deviceModelGuid;
                        // Commas are turned into dots before parsing with en-US rules. For
                        // example, X stored as 120,5 becomes 120.5 and parses to 120.5.
                        tempDeviceLayoutObject.Position = new Point(
                            double.Parse(FixValuesStoredWithDifferentCultures(xpoint), this.commonCulture),
                            double.Parse(FixValuesStoredWithDifferentCultures(ypoint), this.commonCulture));

                        // A device Guid repeated in the file keeps its first entry. The duplicate
                        // is logged and reading continues with the next device.
                        try
                        {
                            this.layedOutDevicesDictonary.Add(deviceModelGuid, tempDeviceLayoutObject);
                        }
                        catch (ArgumentException e)
                        {
                            Log.Error(e);
                        }

                        xmlReader.ReadEndElement(); //end device element
                    }

                    xmlReader.ReadEndElement();
                }
                else
                {
                    xmlReader.Skip();
                }

                // The reader is now on Connections, and the same empty-element handling as for
                // Devices applies.
                if (!xmlReader.IsEmptyElement)
                {
                    xmlReader.ReadStartElement("Connections");
                    while (xmlReader.IsStartElement("Connection"))
                    {
                        xmlReader.ReadStartElement("Connection");
                        ConnectionLayoutObject connection = new ConnectionLayoutObject();
                        xmlReader.ReadStartElement("Start");
                        string startPortName = xmlReader.ReadElementString("ConnectorName");
                        int tempConnectionID;
                        string startPortID = xmlReader.ReadElementString("ConnectorID");
                        // An unreadable connector ID leaves 0 and does not stop parsing. Such a
                        // connection will then only match a port whose ID is 0.
                        int.TryParse(startPortID, NumberStyles.Integer, this.commonCulture, out tempConnectionID);
                        string startConnectorDeviceGuid = xmlReader.ReadElementString("DeviceGuid");
                        bool isCopiedConnectorStart;
                        string tempIsCopiedConnectorString = xmlReader.ReadElementString("IsCopiedConnector");
                        bool.TryParse(tempIsCopiedConnectorString, out isCopiedConnectorStart);
                        string rootDeviceGuidString = xmlReader.ReadElementString("RootDeviceGuid");
                        Guid startDeviceGuid = new Guid(startConnectorDeviceGuid);
                        connection.StartConnectorName = startPortName;
                        connection.StartDeviceGuid = startDeviceGuid;
                        connection.StartConnectorID = tempConnectionID;
                        connection.StartConnectorIsCopiedConnector = isCopiedConnectorStart;
                        connection.StartConnectorRootDeviceGuid = new Guid(rootDeviceGuidString);

                        xmlReader.ReadEndElement(); //end start device element

                        xmlReader.ReadStartElement("End");
                        string endPortName = xmlReader.ReadElementString("ConnectorName");
                        int tempEndConnectionID;
                        string endPortID = xmlReader.ReadElementString("ConnectorID");
                        int.TryParse(endPortID, NumberStyles.Integer, this.commonCulture, out tempEndConnectionID);
                        string endConnectorDeviceGuid = xmlReader.ReadElementString("DeviceGuid");
                        bool isCopiedConnectorEnd;
                        string tempIsCopiedConnectorStringEnd = xmlReader.ReadElementString("IsCopiedConnector");
                        bool.TryParse(tempIsCopiedConnectorStringEnd, out isCopiedConnectorEnd);
                        string rootDeviceGuidStringEnd = xmlReader.ReadElementString("RootDeviceGuid");
                        xmlReader.ReadEndElement(); //end end device element

                        //optional element
                        if (xmlReader.Name.Equals("ConsistencyChecksDisabled"))
                        {
                            string consistencyChecksDisabled = xmlReader.ReadElementString("ConsistencyChecksDisabled");
                            bool consistencyChecksBool;
                            bool.TryParse(consistencyChecksDisabled, out consistencyChecksBool);
                            connection.ConsistencyChecksDisabled = consistencyChecksBool;
                        }

                        Guid endDeviceGuid = new Guid(endConnectorDeviceGuid);
                        connection.EndConnectorName = endPortName;
                        connection.EndDeviceGuid = endDeviceGuid;
                        connection.EndConnectorID = tempEndConnectionID;
                        connection.EndConnectorIsCopiedConnector = isCopiedConnectorEnd;
                        connection.EndConnectorRootDeviceGuid = new Guid(rootDeviceGuidStringEnd);
                        xmlReader.ReadEndElement(); //end connection element

                        this.connectionLinesList.Add(connection);
                    }

                    xmlReader.ReadEndElement();
                }
                else
                {
                    xmlReader.Skip();
                }

                // CustomDevices element is optional
                if (xmlReader.Name.Equals("CustomDevices"))
                {
                    // CustomDevices is optional, so layouts without it load with no custom
                    // devices. An empty <CustomDevices /> is skipped.
                    if (!xmlReader.IsEmptyElement)
                    {
                        xmlReader.ReadStartElement("CustomDevices");
                        while (xmlReader.IsStartElement("Device"))
                        {
                            CustomDeviceObject tempCustomDeviceObject = new CustomDeviceObject();
                            xmlReader.ReadStartElement("Device");
                            string deviceGuid = xmlReader.ReadElementString("Guid");
                            Guid deviceModelGuid = new Guid(deviceGuid);
                            string deviceType = xmlReader.ReadElementString("DeviceType");

                            int tempDeviceType;
                            // An unreadable type number gives 0, which is then passed on as the
                            // device type.
                            int.TryParse(deviceType, NumberStyles.Integer, this.commonCulture, out tempDeviceType);
                            string customName = xmlReader.ReadElementString("CustomName");

                            tempCustomDeviceObject.CustomName = customName;
                            tempCustomDeviceObject.DeviceGuid = deviceModelGuid;
                            tempCustomDeviceObject.Type = tempDeviceType;
                            this.customDevicesCollection.Add(tempCustomDeviceObject);

                            xmlReader.ReadEndElement();
                        }

                        xmlReader.ReadEndElement();
                    }
                    else
                    {
                        xmlReader.Skip();
                    }
                }

                // Consumes the closing root tag. If more content followed, the resulting exception
                // is logged like any other parse error.
                xmlReader.ReadEndElement();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            xmlReader.Close();
        }

        private static string FixValuesStoredWithDifferentCultures(string position)
        {
            // Replaces every comma, so a decimal comma from a comma-decimal culture becomes the
            // dot that en-US parsing expects.
            position = position.Replace(",", ".");
            return position;
        }

        private void InitDeviceModelLayout(IDeviceModel device)
        {
            DeviceLayoutObject layoutObject;
            // Devices with no stored entry keep their current position and flags unchanged.
            this.layedOutDevicesDictonary.TryGetValue(device.ObjectGuid, out layoutObject);
            if (layoutObject != null)
            {
                device.Position = new Point(layoutObject.Position.X, layoutObject.Position.Y);
                device.ExpansionModulesExpanderExpanded = layoutObject.ExpansionModulesExpanded;
                device.PhysicalConsistencyChecksDisabled = layoutObject.PhysicalConsistencyChecksDisabled;
                device.ProtocolConsistencyChecksDisabled = layoutObject.ProtocolConsistencyChecksDisabled;
            }
        }

        /// <summary>
        /// Returns true after moving the device for the first connection line that hits it. It
        /// returns false when none hits or the sequence is empty.
        /// </summary>
        private static bool CheckHitWithConnectionModelsAndUpdateDevicePosition(IEnumerable<IConnectionModel> connectionModels, IDeviceModel deviceModelToCheck)
        {
            bool hitTest = false;
            foreach (IConnectionModel connectionModel in connectionModels)
            {
                hitTest = connectionModel.HitTest(deviceModelToCheck);

                if (hitTest)
                {
                    // connection line is on the way -> place the device a little bit more to the right
                    deviceModelToCheck.Position = new Point(deviceModelToCheck.Position.X + PlacementOffsetForDetectedHitWithConnectionLine, deviceModelToCheck.Position.Y);
                    // Only one shift per call. The caller loops and tests again from the new
                    // position.
                    break;
                }
            }

            return hitTest;
        }

        /// <summary>
        /// Moves the device just past the right edge of the first other device it overlaps and
        /// returns true. Otherwise it returns false. For example, an overlapping device at X 100
        /// with Width 80 moves the checked device to X 185.
        /// </summary>
        private static bool CheckAndUpdateDevicePosition(IEnumerable<IDeviceModel> deviceModels, IDeviceModel deviceModelToCheck)
        {
            bool hitTest = false;

            foreach (IDeviceModel deviceModel in deviceModels)
            {
                // the device itself is not checked
                if (deviceModel.ObjectGuid == deviceModelToCheck.ObjectGuid)
                {
                    continue;
                }

                // Devices are compared by Guid, so another model with the same Guid is treated as
                // the device itself and skipped.
                hitTest = deviceModel.HitTest(deviceModelToCheck);

                if (hitTest)
                {
                    //set position to basic position + size deviceplusconnectors + connectionline
                    deviceModelToCheck.Position = new Point(deviceModel.Position.X + deviceModel.Width + 5, deviceModelToCheck.Position.Y);
                    // Stops at the first hit. The caller repeats the check because the new
                    // position may overlap a different device.
                    break;
                }
            }

            return hitTest;
        }

        #endregion

        #region private structures

        /// <summary>
        /// Flat record of one stored connection, holding for each side the port name, ID, owning
        /// device, copied flag and root device, plus the consistency flag. The two constants select
        /// the side in GetConnectionPort.
        /// </summary>
        internal class ConnectionLayoutObject
        {
            public const int END_CONNECTOR = 1;
            public const int START_CONNECTOR = 0;

            public Guid StartDeviceGuid { get; set; }
            public string StartConnectorName { get; set; }
            public string EndConnectorName { get; set; }
            public Guid EndDeviceGuid { get; set; }
            public bool EndConnectorIsCopiedConnector { get; set; }
            public bool StartConnectorIsCopiedConnector { get; set; }
            public Guid StartConnectorRootDeviceGuid { get; set; }
            public Guid EndConnectorRootDeviceGuid { get; set; }
            public int StartConnectorID { get; set; }
            public int EndConnectorID { get; set; }
            public bool ConsistencyChecksDisabled { get; set; }
        }

        /// <summary>
        /// Stored form of one custom device, with its type kept as the integer written to the XML.
        /// </summary>
        internal class CustomDeviceObject
        {
            public Guid DeviceGuid { get; set; }
            public int Type { get; set; }
            public string CustomName { get; set; }
        }

        /// <summary>
        /// Stored layout values for one device, applied to a matching live model by
        /// InitDeviceModelLayout.
        /// </summary>
        internal class DeviceLayoutObject
        {
            public Point Position { get; set; }
            public Guid DeviceGuid { get; set; }
            public bool ExpansionModulesExpanded { get; set; }
            public bool ProtocolConsistencyChecksDisabled { get; set; }
            public bool PhysicalConsistencyChecksDisabled { get; set; }
        }

        #endregion
    }
}
