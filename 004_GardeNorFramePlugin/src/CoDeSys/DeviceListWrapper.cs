namespace GardeNor.Frame.Plugin.CoDeSys
{
    using System.Collections.Generic;

    using GardeNor.Frame.Plugin.Domain.Configuration;

    using _3S.CoDeSys;

    using _3S.CoDeSys.Core.Components;

    using _3S.CoDeSys.DeviceObject;

    /// <summary>
    /// Exposes required functionality from CoDeSys Device database.
    /// The class is implementing the IDeviceListWrapper interface.
    /// </summary>
    public class DeviceListWrapper : IDeviceListWrapper
    {
        private IDeviceRepository deviceRepository;

        /// <summary>
        /// Initializes a new instance of the DeviceListWrapper class.
        /// </summary>
        public DeviceListWrapper()
        {
            // Resolved from the CODESYS component manager by the interface's full type name; the
            // result may be null, and every method guards against that.
            ComponentManager componentManager = ComponentManager.Singleton;

            // Using fully qualified class name for avoiding error at runtime
            this.deviceRepository =
                (IDeviceRepository)
                    componentManager.InstanceFactory.GetSystemInstance(typeof(IDeviceRepository).FullName);
        }

        /// <summary>
        /// Initializes a new instance of the DeviceListWrapper class.
        /// </summary>
        /// <param name="deviceRepository">
        /// Device repository.
        /// </param>
        public DeviceListWrapper(IDeviceRepository deviceRepository)
        {
            this.deviceRepository = deviceRepository;
        }

        /// <summary>
        /// Gets all the available device descriptions that are not hidden.
        /// </summary>
        /// <returns>Returns the list of available device descriptions.</returns>
        public IList<IMetaDevice> GetMetaDevices()
        {
            List<IMetaDevice> metaDevices = new List<IMetaDevice>();
            if (this.deviceRepository != null)
            {
                foreach (IDeviceDescription deviceDescription in this.deviceRepository.GetAllDevices())
                {
                    if (!deviceDescription.HideInCatalogue)
                    {
                        metaDevices.Add(new MetaDevice(deviceDescription));
                    }
                }
            }

            return metaDevices;
        }

        /// <summary>
        /// Gets all the vendors in the repository.
        /// </summary>
        /// <returns>Array containing all of the vendors in the repository.</returns>
        public string[] GetAllVendors()
        {
            string[] vendors = null;
            if (this.deviceRepository != null)
            {
                IDeviceCollection colDeviceDescription = this.deviceRepository.GetAllDevices();
                if (colDeviceDescription != null)
                {
                    vendors = colDeviceDescription.Vendors;
                }
            }

            return vendors;
        }

        /// <summary>
        /// Get the vendor name belonging to the specified vendor ID.
        /// </summary>
        /// <param name="vendorID">
        /// The vendor ID.
        /// </param>
        /// <returns>
        /// The vendor name.
        /// </returns>
        public string GetVendorName(int vendorID)
        {
            string vendorName = null;
            if (this.deviceRepository != null)
            {
                IVendorDescription vendorDescription = this.deviceRepository.GetVendorDescription(vendorID);
                if (vendorDescription != null)
                {
                    vendorName = vendorDescription.VendorInfo.Name;
                }
            }

            return vendorName;
        }

        /// <summary>
        /// Get the family name belonging to the specified family key.
        /// </summary>
        /// <param name="familyKey">
        /// The family key.
        /// </param>
        /// <param name="parentFamilyKey">
        /// The parent family key.
        /// </param>
        /// <returns>
        /// The family name.
        /// </returns>
        public string GetFamilyName(string familyKey, out string parentFamilyKey)
        {
            string familyName = null;
            // Both outputs stay null when the family is unknown or there is no repository.
            parentFamilyKey = null;
            if (this.deviceRepository != null)
            {
                IDeviceFamily deviceFamily = this.deviceRepository.GetDeviceFamily(familyKey);
                if (deviceFamily != null)
                {
                    familyName = deviceFamily.Name;
                    parentFamilyKey = deviceFamily.ParentFamily;
                }
            }

            return familyName;
        }

        /// <summary>
        /// Traverse all catalogue devices of specified vendor.
        /// </summary>
        /// <param name="vendorName">The name of the desired vendor.</param>
        /// <param name="addHMI">Indicates whether HMI devices should be added.</param>
        /// <param name="onlyNewestVersion">If true only the newest version is returned otherwise all versions are returned.</param>
        /// <param name="foundDeviceCallBack">
        /// Type of the <see cref="CoDeSys.nextDeviceCallBack" />.
        /// </param>
        public void TraverseAllCatalogueDevicesOfVendor(string vendorName, bool addHMI, bool onlyNewestVersion, nextDeviceCallBack foundDeviceCallBack)
        {
            if (this.deviceRepository != null)
            {
                // get collection with all devices
                var deviceCollection = this.deviceRepository.GetAllDevices();
                if (deviceCollection != null)
                {
                    foreach (IDeviceDescription deviceDescription in deviceCollection)
                    {
                        // Vendor names are compared case-insensitively. Only top-level devices
                        // that are not hidden in the catalogue qualify, and HMI devices are
                        // included only when asked for.
                        if (string.Compare(deviceDescription.DeviceInfo.Vendor, vendorName, true) == 0
                            && deviceDescription.AllowTopLevel && !deviceDescription.HideInCatalogue
                            && (addHMI || !DeviceObjectHelper.CheckIfHMIDevice(deviceDescription)))
                        {
                            if (!onlyNewestVersion || this.IsNewestVersion(deviceDescription, deviceCollection))
                            {
                                // The returned node is discarded; the call is made for each device
                                // before it is wrapped.
                                deviceRepository.GetXmlGlobalNode(deviceDescription.DeviceIdentification, "Types");

                                IMetaDevice metaDevice = new MetaDevice(deviceDescription);
                                if (metaDevice != null)
                                {
                                    string familyKey = null;
                                    if (deviceDescription.DeviceInfo.Families != null
                                        && deviceDescription.DeviceInfo.Families.Length > 0
                                        && deviceDescription.DeviceInfo.Families[0] != null)
                                    {
                                        // There should only be one family but just in case there are more use the first one.
                                        familyKey = deviceDescription.DeviceInfo.Families[0];
                                    }

                                    // Called with a null family key when the device lists no
                                    // family or its first entry is null.
                                    foundDeviceCallBack(metaDevice, familyKey);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A device counts as newest unless another entry with the same type and id has a higher
        /// version. If this device's version cannot be parsed, any sibling with a parsable version
        /// beats it.
        /// </summary>
        private bool IsNewestVersion(IDeviceDescription device, IDeviceCollection devices)
        {
            System.Version deviceVersion = null;
            bool invalidVersion = false;
            try
            {
                deviceVersion = new System.Version(device.DeviceIdentification.Version);
            }
            catch
            {
                invalidVersion = true;
                Logging.Log.Error(
                    string.Format(
                        "Invalid device version: {0}, name: {1}, type: {2}, id: {3}",
                        device.DeviceIdentification.Version,
                        device.DeviceInfo.Name,
                        device.DeviceIdentification.Type,
                        device.DeviceIdentification.Id));
            }

            foreach (IDeviceDescription eachDevice in devices)
            {
                // Comparison is by reference, so only the very same description object is
                // excluded; an identical duplicate with an equal version does not count as newer.
                if (!ReferenceEquals(eachDevice, device) && eachDevice.DeviceIdentification.Type == device.DeviceIdentification.Type
                    && eachDevice.DeviceIdentification.Id == device.DeviceIdentification.Id)
                {
                    // now lets test versions
                    try
                    {
                        // System.Version needs two to four numeric parts; "1.2" parses but "1" or
                        // "1.2a" throws. A sibling with a version that cannot be parsed is
                        // ignored.
                        var devVersion = new System.Version(eachDevice.DeviceIdentification.Version);
                        if (invalidVersion || devVersion > deviceVersion)
                        {
                            return false;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Equal versions do not count as newer, so duplicate entries with the same version are
            // all reported as newest.
            return true;
        }
    }
}
