/*
 * Maps device families to external firmware-update tools and launches the matching tool after
 * stopping the gateway. The mapping is read lazily from an XML file under the root path the first
 * time a lookup needs it. Which file is used depends on the application language, looked up in a
 * second XML index that names a per-language subdirectory. A device matches a family when its Type
 * is equal and its hex Id lies within the family's start/end range. An update first stops the
 * gateway through the online service and starts the tool's executable only if that succeeds;
 * otherwise the user is told the update was cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using _3S.CoDeSys.Core.Device;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.Domain.MachineWorkflows
{
    public class FirmwareLoader : IFirmwareLoader
    {
        /// <summary>
        /// Per-language index file, read from the root path, that names the subdirectory holding
        /// the localized mapping file.
        /// </summary>
        public const string CONFIGURATION_INFORMATION_FILE          = "DevicesFirmwareLoaderSource.xml";
        /// <summary>
        /// Mapping file name, taken from the language subdirectory when the index names one,
        /// otherwise directly from the root path.
        /// </summary>
        public const string CONFIGURATION_FILE                      = "DevicesFirmwareLoader.xml";
        private readonly IExternalApplicationService _externalApplicationService;
        private readonly string                      _rootPath;
        private readonly string                      _firmwareLoadersFolder;
        /// <summary>
        /// Keys are the family objects created while parsing; FirmwareDeviceFamilyIdentification
        /// does not override Equals, so keys compare by reference. Lookups therefore scan the keys
        /// with belongsToIDRange rather than hashing a lookup key.
        /// </summary>
        private readonly Dictionary<IDeviceFamilyIdentification, IFirmwareLoaderIdentification> _deviceFirmwareLoaderMapping;
        /// <summary>
        /// Set after the first load attempt whether it succeeded or not, so a missing or broken
        /// mapping file is not read again by later lookups.
        /// </summary>
        private bool _initialized;
        private readonly IOnlineService _onlineService;
        private readonly CoDeSys.IDevicesService _devicesService;
        private readonly CoDeSys.ILanguagesService _languagesService;

        /// <summary>
        /// Only stores dependencies; no file is read until the first lookup. The devices and
        /// languages services are null-checked where used, the online service is not.
        /// </summary>
        public FirmwareLoader(IExternalApplicationService externalApplicationService, string rootPath, string firmwareLoadersFolder, 
            IOnlineService onlineService, GardeNor.Frame.Plugin.CoDeSys.IDevicesService devicesService, CoDeSys.ILanguagesService languagesService)
        {
            _externalApplicationService = externalApplicationService;
            _rootPath              = rootPath;
            _firmwareLoadersFolder = firmwareLoadersFolder;
            _onlineService         = onlineService;
            _devicesService        = devicesService;
            _languagesService      = languagesService;
            _initialized           = false;
            _deviceFirmwareLoaderMapping = new Dictionary<IDeviceFamilyIdentification, IFirmwareLoaderIdentification>();
        }
        
        /// <summary>
        /// Does not trigger loading, so this is empty until some lookup has run initializeMapping.
        /// ToList returns a snapshot copy of the loaders.
        /// </summary>
        public List<IFirmwareLoaderIdentification> FirmwareLoaders
        {
            get
            {
                return _deviceFirmwareLoaderMapping.Values.ToList();
            }
        }
        
        /// <summary>
        /// Loads the mapping once. Exceptions are logged and swallowed, and the flag is still set,
        /// so a failed load leaves an empty or partial mapping for the rest of this instance's
        /// life.
        /// </summary>
        private void initializeMapping()
        {
            if (_initialized)
                return;

            try
            {
                ReadMapping(_rootPath);
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
            _initialized = true;
        }

        private IDeviceFamilyIdentification getMappingKey(IDeviceIdentification device)
        {
            initializeMapping();
            // When ranges of several families overlap, the first matching key in dictionary
            // enumeration order is used; no match gives null.
            var me = from c in _deviceFirmwareLoaderMapping.Keys where c.Type.Equals(device.Type) && belongsToIDRange(device.Id, c.StartId, c.EndId) select c;
            return me.Count() > 0 ? me.First() : null;
        }

        /// <summary>
        /// Return a list with updatefirmware loaders capibilites
        /// </summary>
        /// <param name="deviceGuid">The guid from the device</param>
        /// <returns>A list of IFirmwareLoaderIdentification. Null if the device could not be identified.</returns>
        public IFirmwareLoaderIdentification[] GetFirmwareLoaders(Guid deviceGuid)
        {
            // Stays null only when the devices service is missing or the guid is unknown; a known
            // device with no matching family gives an empty array.
            IFirmwareLoaderIdentification[] firmwareLoaderList = null;

            if(_devicesService != null)
            {
                var deviceIdentification = _devicesService.GetDeviceIdentification (deviceGuid);
                if(deviceIdentification != null)
                {
                    initializeMapping();
                    // The nested queries reduce to one filter on the same Type and range test as
                    // getMappingKey. Unlike getMappingKey, every overlapping family contributes
                    // its loader here.
                    var firmwareLoaders = 
                        from c in 
                            (from p in 
                                 (from c in _deviceFirmwareLoaderMapping
                                  where c.Key.Type.Equals(deviceIdentification.Type) && belongsToIDRange(deviceIdentification.Id, c.Key.StartId, c.Key.EndId)
                                  select c) 
                             select p) 
                        select c.Value;

                    firmwareLoaderList = firmwareLoaders.ToArray();
                }
            }
            
            return firmwareLoaderList;
        }
        
        /// <summary>
        /// Removes spaces, then parses all three values as hex into int and tests start &lt;= id
        /// &lt;= end inclusively. Example: start "0001 0000" = 65536, end "0001 FFFF" = 131071, id
        /// "0001 0420" = 66592, so it is in range. Eight-digit values with the top bit set parse as
        /// negative, and longer or non-hex text leaves 0.
        /// </summary>
        private bool belongsToIDRange(string id, string startId, string endId)
        {
            int start = 0;
            int end = 0;
            int evaluateId = 0;
            
            bool inRange = false;
            //Remove empty spaces from ids
            startId = startId.Replace(" ", "");
            endId = endId.Replace(" ", "");
            id = id.Replace(" ", "");
            
            // The TryParse results are ignored; a value that fails to parse takes part in the
            // comparison as 0.
            int.TryParse(startId, System.Globalization.NumberStyles.HexNumber, null, out start);
            int.TryParse(endId, System.Globalization.NumberStyles.HexNumber, null, out end);
            int.TryParse(id, System.Globalization.NumberStyles.HexNumber, null, out evaluateId);
            
            if (start <= evaluateId && evaluateId <= end)
            {
                inRange = true;
            }
            
            return inRange;
        }

        /// <summary>
        /// True only when the device's identification falls into some mapped family; the first call
        /// loads the mapping.
        /// </summary>
        public bool CanUpdateFirmware(IMetaDevice metaDevice)
        {
            if(metaDevice == null || metaDevice.DeviceIdentification == null)
                return false;
            
            return CanUpdateFirmware(metaDevice.DeviceIdentification);
        }
        
        public void UpdateFirmware(IMetaDevice metaDevice)
        {
            if(metaDevice == null || metaDevice.DeviceIdentification == null)
                return;
            
            StopGatewayAndUpdateFirmware(metaDevice.DeviceIdentification);
        }
        
        /// <summary>
        /// Uses the given loader's ExePath directly, with no device lookup or range check.
        /// </summary>
        public void UpdateFirmware(IFirmwareLoaderIdentification firmwareLoaderIdentification)
        {
            if(firmwareLoaderIdentification != null)
            {
                StopGatewayAndUpdateFirmware(firmwareLoaderIdentification);
            }
        }
        
        /// <summary>
        /// Unknown guids and a missing devices service both give false rather than an error.
        /// </summary>
        public bool CanUpdateFirmware(Guid deviceGuid)
        {
            if(_devicesService == null)
                return false;
            
            var identification = _devicesService.GetDeviceIdentification (deviceGuid);
			if(identification == null)
				return false;
            
            return CanUpdateFirmware(identification);
        }
        
        public void UpdateFirmware(Guid deviceGuid)
        {
            if(_devicesService == null)
                return;
            
            var identification = _devicesService.GetDeviceIdentification (deviceGuid);
            
			if(identification == null)
				return;
            
            StopGatewayAndUpdateFirmware(identification);
        }
        
        private bool CanUpdateFirmware(IDeviceIdentification deviceIdentification)
        {
            var deviceIdentificationKey = getMappingKey (deviceIdentification);
            return (deviceIdentificationKey != null);
        }

        /// <summary>
        /// A null key or a key with no entry gives a null path, which makes the caller stop before
        /// touching the gateway.
        /// </summary>
        private string getFirmwareLoaderPath(IDeviceFamilyIdentification deviceIdentificationKey)
        {
            string exePath = null;

            if (deviceIdentificationKey != null)
            {
                IFirmwareLoaderIdentification firmwareLoaderIdentification;
                _deviceFirmwareLoaderMapping.TryGetValue(deviceIdentificationKey, out firmwareLoaderIdentification);

                if (firmwareLoaderIdentification != null)
                {
                    exePath = firmwareLoaderIdentification.ExePath;
                }
            }

            return exePath;
        }

        /// <summary>
        /// The tool path is resolved before the gateway is stopped, so a device without a mapped
        /// tool leaves the gateway running. The tool is launched only after StopGateway reports
        /// success; the gateway is not restarted here.
        /// </summary>
        private void StopGatewayAndUpdateFirmware(IDeviceIdentification deviceIdentification)
        {
            var deviceIdentificationKey = getMappingKey (deviceIdentification);
            
            var exePath = getFirmwareLoaderPath(deviceIdentificationKey);
            
            if (string.IsNullOrEmpty(exePath))
                return;

            if(! _onlineService.StopGateway())
            {
                UserMessage.PromptInfo(new Loc("MachineWorkflows:UpdateFirmware_Canceled_Firmware_Update_Gateway_Not_Stopped_txt").Text);
            }
            else
                _externalApplicationService.OpenExternalApplication(exePath);
        }

        /// <summary>
        /// Same stop-then-launch order as the device overload, for a loader the caller already
        /// picked.
        /// </summary>
        private void StopGatewayAndUpdateFirmware(IFirmwareLoaderIdentification firmwareLoaderIdentification)
        {
            var exePath = firmwareLoaderIdentification.ExePath;
            
            if (string.IsNullOrEmpty(exePath))
                return;
            
            if (!_onlineService.StopGateway())
            {
                UserMessage.PromptInfo(new Loc("MachineWorkflows:UpdateFirmware_Canceled_Firmware_Update_Gateway_Not_Stopped_txt").Text);
            }
            else
                _externalApplicationService.OpenExternalApplication(exePath);
        }
        
        /// <summary>
        /// Null when no path could be built (no language service) or the chosen file does not
        /// exist.
        /// </summary>
        public FileInfo GetConfigurationFile()
        {
            string filePath = GetConfigurationFilePath();
            
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            
            FileInfo fileInfo = new FileInfo(filePath);
            return fileInfo.Exists ? fileInfo : null;
        }
        
        /// <summary>
        /// Builds the mapping file path. Example: if the index maps the application language to
        /// directory D, the result is root + separator + D + separator + DevicesFirmwareLoader.xml.
        /// Without an index file or a matching entry, the result is root + separator +
        /// DevicesFirmwareLoader.xml.
        /// </summary>
        private string GetConfigurationFilePath()
        {
            if (_languagesService == null)
            {
                Log.Error("Could not find firmware loader information directory for selected language, because Language Service was not defined yet.");
                // The empty string makes GetConfigurationFile return null, so the mapping stays
                // empty.
                return string.Empty;
            }
            
            string languageKey = _languagesService.GetApplicationLanguageNameOrDefaultNameIfNotSupported();
            string xmlFilePath = string.Concat(_rootPath, Path.DirectorySeparatorChar, CONFIGURATION_INFORMATION_FILE);
            string internationalizationPath = null;
            
            // open xml file for internationalization 
            FileInfo xmlFileInformation = new FileInfo(xmlFilePath);
            if (xmlFileInformation.Exists)
            {
                FileStream fileStream = null;
                try
                {
                    fileStream = xmlFileInformation.OpenRead();
                    // Parse errors are not caught here; the finally only closes the stream. When
                    // reached through ReadMapping, the exception ends up logged by
                    // initializeMapping.
                    internationalizationPath = ParseLanguageXMLFile(fileStream, languageKey);
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }
            }
            
            // The localized file is not checked here; if it is missing, GetConfigurationFile
            // returns null rather than falling back to the root file.
            if (!string.IsNullOrEmpty(internationalizationPath))
            {
                return _rootPath
                + Path.DirectorySeparatorChar + internationalizationPath
                + Path.DirectorySeparatorChar + CONFIGURATION_FILE;
            }
            return string.Concat(_rootPath, Path.DirectorySeparatorChar, CONFIGURATION_FILE);
        }

        /// <summary>
        /// Parse xml file to read description of firmware loader directory
        /// </summary>
        /// <param name="stream">source file</param>
        /// <param name="languageKey">the language that should be read</param>
        public string ParseLanguageXMLFile(FileStream stream, string languageKey)
        {
            XmlReader xmlReader = XmlReader.Create(stream);
            string path = null;
            
            xmlReader.MoveToContent();
            // ReadStartElement on an empty root such as <DevicesFirmwareSources/> consumes the
            // whole element, so the flag is captured first and used to skip the end-tag read.
            bool isEmptyRoot = xmlReader.IsEmptyElement;
            xmlReader.ReadStartElement("DevicesFirmwareSources");
            if (!isEmptyRoot)
            {
                while (xmlReader.IsStartElement("DevicesFirmwareSource"))
                {
                    xmlReader.ReadStartElement("DevicesFirmwareSource");
                    if (!xmlReader.IsEmptyElement)
                    {
                        // read language
                        string language = xmlReader.ReadElementString("Language");
                        // read directory
                        string directory = xmlReader.ReadElementString("Directory");
                        
                        if (language == languageKey)
                        {
                            path = directory;
                        }
                    }
                    // read end of DevicesFirmwareSource
                    xmlReader.ReadEndElement();
                }
            }
            // read end of DevicesFirmwareSources
            if (!isEmptyRoot)
                xmlReader.ReadEndElement();
            
            return path;
        }

        /// <summary>
        /// Read in the xml file and create the mapping Devices -> Firmwareloader
        /// </summary>
        public void ReadMapping(String directory)
        {
            // Cleared before reading, so a missing file leaves no mappings. A parse failure keeps
            // only the entries added before the error.
            _deviceFirmwareLoaderMapping.Clear();
            
            FileInfo fileInformation = GetConfigurationFile();
            if (fileInformation != null && fileInformation.Exists)
            {
                FileStream fileStream = null;
                try
                {
                    fileStream = fileInformation.OpenRead();
                    try
                    {
                        ParseXmlFile(fileStream);
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception);
                        Log.Error(string.Format("Failed to parse {0}", CONFIGURATION_FILE), exception);
                    }
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Expects a DeviceFirmwareLoaderMappings root and, when it is not empty, a
        /// LinkToDownloadArea element first. Then come DeviceFirmwareLoader entries, each holding a
        /// DeviceIdentification (Type, optional IdRange with Start and End, then Version) and a
        /// FirmwareLoader (Name, Description, Image, Path), all in that order. Elements out of
        /// order or a non-numeric Type throw an XmlException or FormatException.
        /// </summary>
        public void ParseXmlFile(Stream stream)
        {
            XmlReader xmlReader = XmlReader.Create (stream);
            xmlReader.MoveToContent();
            bool isEmptyRoot = xmlReader.IsEmptyElement;
            xmlReader.ReadStartElement("DeviceFirmwareLoaderMappings");
            if (!isEmptyRoot)
            {
                // This one link is handed to every loader defined in the file.
                string link = xmlReader.ReadElementString("LinkToDownloadArea");

                while (xmlReader.IsStartElement("DeviceFirmwareLoader"))
                {
                    xmlReader.ReadStartElement("DeviceFirmwareLoader");
                    if (!xmlReader.IsEmptyElement)
                    {
                        if (xmlReader.IsStartElement("DeviceIdentification"))
                        {
                            xmlReader.ReadStartElement("DeviceIdentification");
                            int deviceType = 0;
                            string idStart = null;
                            string idEnd = null;
                            string version = null;
                            
                            if (!xmlReader.IsEmptyElement)
                            {
                                deviceType = int.Parse(xmlReader.ReadElementString("Type"));
                                if (xmlReader.IsStartElement("IdRange"))
                                {
                                    xmlReader.ReadStartElement("IdRange");

                                    if (!xmlReader.IsEmptyElement)
                                    {
                                        idStart = xmlReader.ReadElementString("Start");
                                        idEnd = xmlReader.ReadElementString("End");
                                    }
                                    xmlReader.ReadEndElement();
                                }
                                version = xmlReader.ReadElementString("Version");
                            }
                            xmlReader.ReadEndElement();

                            if (xmlReader.IsStartElement("FirmwareLoader"))
                            {
                                xmlReader.ReadStartElement("FirmwareLoader");

                                if (!xmlReader.IsEmptyElement)
                                {
                                    string name = xmlReader.ReadElementString("Name");
                                    string description = xmlReader.ReadElementString("Description");
                                    string image = xmlReader.ReadElementString("Image");
                                    string exePath = xmlReader.ReadElementString("Path");

                                    // Entries are skipped silently unless Path, Name, a positive
                                    // Type and both range bounds are present; Description, Image
                                    // and Version may be empty.
                                    if (!string.IsNullOrEmpty(exePath) && !string.IsNullOrEmpty(name) && deviceType > 0 
                                        && !string.IsNullOrEmpty(idStart) && !string.IsNullOrEmpty(idEnd))
                                    {
                                        // The executable path is taken relative to the firmware
                                        // loaders folder and the image relative to the root path.
                                        FirmwareLoaderIdentification loaderIdentification = new FirmwareLoaderIdentification(
                                            name
                                            , description
                                            , _firmwareLoadersFolder + Path.DirectorySeparatorChar + exePath
                                            , link
                                            , _rootPath + Path.DirectorySeparatorChar + image);

                                        FirmwareDeviceFamilyIdentification familyIdentification = new FirmwareDeviceFamilyIdentification(
                                            deviceType
                                            , idStart
                                            , idEnd
                                            , version);

                                        // Each entry gets a new key object, so Add never sees a
                                        // duplicate key; two identical families are both kept and
                                        // may both match a device.
                                        _deviceFirmwareLoaderMapping.Add(familyIdentification, loaderIdentification);
                                    }
                                }
                                xmlReader.ReadEndElement();
                            }
                        }
                    }
                    xmlReader.ReadEndElement();
                }
            }
            if (!isEmptyRoot)
                xmlReader.ReadEndElement();
        }
        
        /// <summary>
        /// A combined id for the devices
        /// </summary>
        public class FirmwareDeviceFamilyIdentification : IDeviceFamilyIdentification
        {
            /// <summary>
            /// Plain holder for one device family. StartId and EndId stay as hex text and are
            /// parsed again by belongsToIDRange on every lookup.
            /// </summary>
            public FirmwareDeviceFamilyIdentification(int type, string startId, string endId, string version)
            {
                Type = type;
                StartId = startId;
                EndId = endId;
                Version = version;
            }

            public int Type { get; set; }
            public string StartId { get; set; }
            public string EndId { get; set; }
            public string Version { get; set; }
        }
        
        /// <summary>
        /// Representation of the information about an firmware loader
        /// </summary>
        public class FirmwareLoaderIdentification : IFirmwareLoaderIdentification
        {
            /// <summary>
            /// Remains null when the image file is missing, unreadable or not a decodable GIF, in
            /// which case DeviceImage returns null.
            /// </summary>
            private Image image = null;
            
            public FirmwareLoaderIdentification(string name, string description, string exePath, string link, string imagePath)
            {
                Name = name;
                Description = description;
                ExePath = exePath;
                Link = link;

                // The image must be a GIF. BitmapCacheOption.OnLoad decodes the pixels
                // immediately, which lets the using block close the file right away. A failure is
                // logged with the path and otherwise ignored, so construction still succeeds.
                if (imagePath != null && File.Exists(imagePath))
                {
                    try
                    {
                        using (Stream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            var imageDecoder = new GifBitmapDecoder(fileStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                            BitmapSource bitmapSource = imageDecoder.Frames[0];
                            image = new Image();
                            image.Source = bitmapSource;
                        }
                    }
                    catch (Exception)
                    {
                        Log.Error(string.Format("Failed to load Image {0}", imagePath));
                    }
                }
            }
            
            public string Name { get; set; }
            public string Description { get; set; }
            public string ExePath { get; set; }
            public string Link { get; set; }

            /// <summary>
            /// Returns the same Image instance on every read, unlike MetaDevice, which builds a new
            /// one each time.
            /// </summary>
            public Image DeviceImage
            {
                get
                {
                    return image;
                }
            }
        }
    }
}
