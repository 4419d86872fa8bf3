/*
 * Describes a layout-only generic external device for the device catalogue. It has no device info
 * or identification. Its type, id and version are fixed, its vendor data is empty, and its name
 * and description are localized. Only CustomName can be changed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Catalogue entry of a generic external device: a device of another maker that is only drawn
    /// in the machine layout, with one generic port.
    /// </summary>
    public class GenericNonCoDeSysExternalMetaDevice : INonCoDeSysMetaDevice
    {
        private readonly Guid metaDeviceGuid;
        /// <summary>
        /// Looked up once, when the instance is built, unlike OriginalDeviceName, which looks the
        /// text up again on every read.
        /// </summary>
        private string customDeviceName = new Loc("Configuration:GenericNonCoDeSysMetaDevice_Name_txt").Text;

        public GenericNonCoDeSysExternalMetaDevice(Guid deviceGuid)
        {
            metaDeviceGuid = deviceGuid;
        }

        /// <summary>
        /// Leaves the guid empty, so ObjectGuid yields a different value on each read.
        /// </summary>
        public GenericNonCoDeSysExternalMetaDevice()
        {
            metaDeviceGuid = Guid.Empty;
        }

        public Guid ObjectGuid
        {
            // Without a guid given, every read returns a new Guid, as for the other layout-only
            // meta devices.
            get { return metaDeviceGuid == Guid.Empty ? Guid.NewGuid() : metaDeviceGuid; }
        }

        public Image DeviceImage
        {
            get
            {
                // A new Image and BitmapImage are built on every read, so each caller gets its own
                // element; in WPF an Image can have only one parent.
                Image deviceImage = new Image();
                BitmapImage image = new BitmapImage();
                // The pack URI must be set between BeginInit and EndInit so that the bitmap loads
                // from it when EndInit runs.
                image.BeginInit();
                image.UriSource = new Uri(@"pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoDeviceImage.png");
                image.EndInit();
                deviceImage.Source = image;
                return deviceImage;
            }
        }

        public string OriginalDeviceName
        {
            get { return new Loc("Configuration:GenericNonCoDeSysMetaDevice_Name_txt").Text; }
        }

        public string DefaultInstanceName
        {
            get { return string.Empty; }
        }

        public string Vendor
        {
            get { return string.Empty; }
        }

        public string OrderNumber
        {
            get { return string.Empty; }
        }

        public string Description
        {
            get { return new Loc("Configuration:GenericNonCoDeSysMetaDevice_Description_txt").Text; }
        }

        public string CustomName
        {
            get { return customDeviceName; }
            set { customDeviceName = value; }
        }

        public IDeviceInfo DeviceInfo
        {
            // There is no device description behind a layout-only device, so no device info is
            // returned.
            get { return null; }
        }

        public int Type
        {
            // Identifies this entry as the generic external device among the device types.
            get { return (int)DeviceTypes.NonCoDeSys_GenericExternal_Device; }
        }

        public string DeviceId
        {
            get { return "1"; }
        }

        public string DeviceVersion
        {
            get { return "1.0.0.0"; }
        }

        public IDeviceIdentification DeviceIdentification
        {
            get { return null; }
        }

        public bool IsControllerDevice
        {
            get { return false; }
        }

        public bool IsHMIDevice
        {
            get { return false; }
        }
    }
}
