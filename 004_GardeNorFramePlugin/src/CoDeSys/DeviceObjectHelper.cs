/*
 * Static helpers that turn device names into IEC identifiers and classify device descriptions.
 * CreateInstanceNameBase picks the device's suggested default instance name or its plain name, and
 * BuildIecIdentifier sanitises it. CreateUniqueIdentifier then appends numeric suffixes until
 * CheckUniqueIdentifier finds no device object of that name in the project. The controller and HMI
 * checks take a device description, either passed in or fetched from the device repository by
 * identification. They decide by a catalogue filter, the device type number or the HMIType
 * attribute. No state is kept between calls.
 */
using System;
using _3S.CoDeSys;
using System.Text;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.DeviceObject;
using JaldeMex.M_SolutionDesigner;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// Every member is static, so the class is used without creating an instance.
    /// </summary>
    public class DeviceObjectHelper
    {
        /// <summary>
        /// Component type guid that CheckIfControllerDevice uses to create the catalogue filter; if
        /// creating it fails, the fallback rules in that method apply instead.
        /// </summary>
        private static readonly Guid GUID_PLCFILTER = new Guid(0x03C2B5AE, 0x3177, 0x4457, 0x8F, 0x3F, 0x24, 0xB8, 0x6B, 0xB9, 0x4F, 0x8B);
        
        /// <summary>
        /// Create instance name base
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string CreateInstanceNameBase(IDeviceInfo info)
        {
            // device provides a suggestion?
            IDeviceInfo2 info2 = info as IDeviceInfo2;
            // A device that implements IDeviceInfo2 and supplies a non-null default instance name
            // takes precedence over the plain device name. Both paths go through
            // BuildIecIdentifier, so the result is always sanitised.
            if ((info2 != null) && (info2.DefaultInstanceName != null))
            {
                return DeviceObjectHelper.BuildIecIdentifier(info2.DefaultInstanceName);
            }

            // use name
            return DeviceObjectHelper.BuildIecIdentifier(info.Name);
        }

        /// <summary>
        /// Build iec identifier
        /// </summary>
        /// <param name="stBase"></param>
        /// <returns></returns>
        public static string BuildIecIdentifier(string stBase)
        {
            // Filled by the scanner below; only its Type is read afterwards.
            _3S.CoDeSys.Core.LanguageModel.IToken token = default(_3S.CoDeSys.Core.LanguageModel.IToken);

            // True while the last appended character is an underscore; this collapses each run of
            // invalid characters into one underscore, so 'a--b' becomes 'a_b'.
            bool bUnderscore = false;
            StringBuilder strBuilder = new StringBuilder();

            // first char numeric?
            if ("0123456789".IndexOf(stBase[0]) >= 0)
            {
                // A leading digit gets an underscore prefix so the result does not start with a
                // number. stBase[0] is read before this, so an empty stBase throws
                // IndexOutOfRangeException.
                strBuilder.Append('_');
                bUnderscore = true;
            }

            // all chars valid?
            for (int i = 0; i < stBase.Length; i++)
            {
                char c = stBase[i];
                // Only ASCII letters and digits are kept; anything else, including underscores and
                // non-ASCII letters, becomes a single underscore. Example: '3 Axis-Drive' gives
                // '_' then '_3', '_3_', '_3_Axis', '_3_Axis_' and finally '_3_Axis_Drive'.
                if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {
                    strBuilder.Append(c);
                    bUnderscore = false;
                }
                else if (!bUnderscore)
                {
                    // A trailing invalid character leaves a trailing underscore, so 'Pump 1!'
                    // becomes 'Pump_1_'.
                    strBuilder.Append('_');
                    bUnderscore = true;
                }
            }

            // check whether the string is a keyword
            string stIdentifier = strBuilder.ToString();
            // Only the first token produced by the language model scanner is examined, and only
            // its Type is compared. The returned name is the sanitised text plus, when needed, one
            // trailing underscore.
            _3S.CoDeSys.Core.SystemInstances.LanguageModelMgr.CreateScanner(stIdentifier, false, false, false, false).GetNext(ref token);
            if (token.Type != _3S.CoDeSys.Core.LanguageModel.TokenType.Identifier)
            {
                // avoid overlapping with keywords
                return stIdentifier + '_';
            }

            return stIdentifier;
        }

        /// <summary>
        /// Create unique identifier
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <param name="stBaseName"></param>
        /// <returns></returns>
        public static string CreateUniqueIdentifier(int nProjectHandle, string stBaseName)
        {
            // Suffixes are always appended to the untouched base, so the names tried go 'Drive',
            // 'Drive_1', 'Drive_2' and so on up to the first free one. The loop ends only when
            // CheckUniqueIdentifier returns true.
            int nSuffix = 1;
            string stIdentifier = stBaseName;

            while (!DeviceObjectHelper.CheckUniqueIdentifier(nProjectHandle, stIdentifier))
            {
                stIdentifier = stBaseName + '_' + nSuffix;
                nSuffix++;
            }
            return stIdentifier;
        }

        /// <summary>
        /// Check unique identifier
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <param name="stIdentifier"></param>
        /// <returns></returns>
        public static bool CheckUniqueIdentifier(int nProjectHandle, string stIdentifier)
        {
            // An empty name is rejected before the object manager is queried.
            if (stIdentifier == "")
            {
                return false;
            }

            // check for other objects having this name
            Guid[] guidarr = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle, stIdentifier);
            // Only objects whose type is assignable to IDeviceObject block the name, so a name
            // used only by non-device objects is still reported as unique.
            foreach (Guid guid in guidarr)
            {
                _3S.CoDeSys.Core.Objects.IMetaObjectStub metaObject = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (typeof(IDeviceObject).IsAssignableFrom(metaObject.ObjectType))
                {
                    // Name already in use as device name
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Is identifier
        /// </summary>
        /// <param name="stIdentifier"></param>
        /// <returns></returns>
        public static bool IsIdentifier(string stIdentifier)
        {
            // Null or empty input returns false without creating a scanner.
            if (!string.IsNullOrEmpty(stIdentifier))
            {
                try
                {
                    _3S.CoDeSys.Core.LanguageModel.IScanner scanner = _3S.CoDeSys.Core.SystemInstances.LanguageModelMgr.CreateScanner(stIdentifier, false, false, false, false);
                    _3S.CoDeSys.Core.LanguageModel.IToken token = null;
                    // Match looks for an Identifier token at the start of the text, and a positive
                    // result means one was found. Any exception from creating or running the
                    // scanner is logged and treated as not an identifier.
                    if (scanner.Match(_3S.CoDeSys.Core.LanguageModel.TokenType.Identifier, true, ref token) > 0)
                    {
                        return true;
                    }
                }
                catch(Exception ex)
                {
                    Logging.Log.Error(ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Check if controller device
        /// </summary>
        /// <param name="deviceIdentification"></param>
        /// <returns></returns>
        public static bool CheckIfControllerDevice(IDeviceIdentification deviceIdentification)
        {
            // retrieve devicedescription
            _3S.CoDeSys.Core.Components.ComponentManager compMgr = _3S.CoDeSys.Core.Components.ComponentManager.Singleton;
            // Each step of the lookup may come up empty: a missing component manager, no
            // registered device repository or no matching description all give false.
            if (compMgr != null)
            {
                IDeviceRepository repos = (IDeviceRepository)compMgr.InstanceFactory.GetSystemInstance(typeof(IDeviceRepository).FullName);
                if (repos != null)
                {
                    IDeviceDescription deviceDescription = repos.GetDevice(deviceIdentification);
                    if (deviceDescription != null)
                    {
                        // Delegates to the description overload, which holds the actual rules.
                        return DeviceObjectHelper.CheckIfControllerDevice(deviceDescription);
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Check if controller device
        /// </summary>
        /// <param name="deviceDescription"></param>
        /// <returns></returns>
        public static bool CheckIfControllerDevice(IDeviceDescription deviceDescription)
        {
            // create instance of PlcFilter
            if (deviceDescription != null)
            {
                IDeviceCatalogueFilter plcFilter = null;
                try
                {
                    // Any exception while creating the filter component is swallowed, and the
                    // fallback branch below decides instead.
                    plcFilter = (IDeviceCatalogueFilter)_3S.CoDeSys.Core.Components.ComponentManager.Singleton.CreateInstance(DeviceObjectHelper.GUID_PLCFILTER);
                }
                catch
                {
                    plcFilter = null;
                }

                if (plcFilter != null)
                {
                    // With the filter available, a matching device counts as a controller unless
                    // its type is 0x1005. In that case it counts only when its HMIType attribute
                    // marks it as having a controller.
                    if (plcFilter.Match(deviceDescription))
                    {
                        if (deviceDescription.DeviceIdentification.Type != 0x1005 || DeviceObjectHelper.CheckIfHMIWithControllerDevice(deviceDescription))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Without the filter, the device must be allowed at top level and be visible
                    // in the catalogue. It must also be a CPU or remote device by type number, or
                    // an HMI with controller.
                    if (deviceDescription.AllowTopLevel && !deviceDescription.HideInCatalogue &&
                        (deviceDescription.DeviceIdentification.Type == 4096 ||             // CPU
                        deviceDescription.DeviceIdentification.Type == 4102 ||             // Remote Device
                        DeviceObjectHelper.CheckIfHMIWithControllerDevice(deviceDescription)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Verifies if the device is a HMI device.
        /// </summary>
        /// <param name="deviceIdentification"></param>
        /// <returns></returns>
        public static bool CheckIfHMIDevice(IDeviceIdentification deviceIdentification)
        {
            // retrieve devicedescription
            _3S.CoDeSys.Core.Components.ComponentManager compMgr = _3S.CoDeSys.Core.Components.ComponentManager.Singleton;
            // Same repository lookup as the controller check; any missing step gives false.
            if (compMgr != null)
            {
                IDeviceRepository repos = (IDeviceRepository)compMgr.InstanceFactory.GetSystemInstance(typeof(IDeviceRepository).FullName);
                if (repos != null)
                {
                    IDeviceDescription deviceDescription = repos.GetDevice(deviceIdentification);
                    if (deviceDescription != null)
                    {
                        return DeviceObjectHelper.CheckIfHMIDevice(deviceDescription);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Verifies if the device description parameter is a HMI device description.
        /// </summary>
        /// <param name="deviceDescription"></param>
        /// <returns></returns>
        public static bool CheckIfHMIDevice(IDeviceDescription deviceDescription)
        {
            bool isHmiDevice = false;

            if ( (deviceDescription != null) && (deviceDescription.Attributes != null) )
            {
                // Any value of the HMIType attribute marks the device as HMI, with or without a
                // controller. A description without an attributes collection gives false.
                string hmiTypeAttribute = deviceDescription.Attributes["M_SolutionDesigner:HMIType"];
                if (hmiTypeAttribute != null)
                {
                    isHmiDevice = true;
                }
            }

            return isHmiDevice;
        }

        /// <summary>
        /// Verifies if the device description parameter is a HMI device description with controller.
        /// </summary>
        /// <param name="deviceDescription"></param>
        /// <returns></returns>
        public static bool CheckIfHMIWithControllerDevice(IDeviceDescription deviceDescription)
        {
            bool isHmiDevice = false;

            if ((deviceDescription != null) && (deviceDescription.Attributes != null))
            {
                string hmiTypeAttribute = deviceDescription.Attributes["M_SolutionDesigner:HMIType"];
                if (hmiTypeAttribute != null)
                {
                    // The test is a case-sensitive substring search, so 'Control=true' or 'Control
                    // = True' does not count.
                    if (hmiTypeAttribute.Contains("Control=True"))
                    {
                        isHmiDevice = true;
                    }
                }
            }

            return isHmiDevice;
        }

        /// <summary>
        /// Verifies if the device description parameter is a HMI device description with remote target.
        /// </summary>
        /// <param name="deviceDescription"></param>
        /// <returns></returns>
        public static bool CheckIfHMIWithoutControllerDevice(IDeviceDescription deviceDescription)
        {
            bool isHmiDevice = false;

            if ((deviceDescription != null) && (deviceDescription.Attributes != null))
            {
                string hmiTypeAttribute = deviceDescription.Attributes["M_SolutionDesigner:HMIType"];
                if (hmiTypeAttribute != null)
                {
                    // A device without the HMIType attribute is neither an HMI with nor without a
                    // controller. Among HMI devices, this check and CheckIfHMIWithControllerDevice
                    // are exact complements.
                    if (!hmiTypeAttribute.Contains("Control=True"))
                    {
                        isHmiDevice = true;
                    }
                }
            }

            return isHmiDevice;
        }
    }

}
