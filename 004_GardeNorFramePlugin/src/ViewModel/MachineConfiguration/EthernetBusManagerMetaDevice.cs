/*
 * Describes the generic Ethernet bus as a catalogue entry that has no device description behind
 * it. Most properties return fixed values: empty strings, null device info and identification,
 * type -1 and id "1". The names and the description come from localised resources, and the image
 * is loaded from a resource bitmap on every read. The guid passed to the constructor identifies
 * the entry; the parameterless constructor leaves it empty, and ObjectGuid then hands out a new
 * guid on each read.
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
    public class EthernetBusManagerMetaDevice : INonCoDeSysMetaDevice
    {
        private readonly Guid metaDeviceGuid;
        /// <summary>
        /// Starts as the localised bus name, the same text OriginalDeviceName returns, and changes
        /// only when CustomName is set.
        /// </summary>
        private string customDeviceName = new Loc("Configuration:EthernetBus_Name_txt").Text;

        public EthernetBusManagerMetaDevice(Guid deviceGuid)
        {
            metaDeviceGuid = deviceGuid;
        }

        public EthernetBusManagerMetaDevice()
        {
            metaDeviceGuid = Guid.Empty;
        }

        public Guid ObjectGuid
        {
            // With Guid.Empty, as left by the parameterless constructor, every read creates a
            // different guid, so two reads never compare equal.
            get { if(metaDeviceGuid == Guid.Empty)
                    return Guid.NewGuid();
                else
                    return metaDeviceGuid;
            }
        }

        public Image DeviceImage
        {
            get {
                // Builds a new Image and BitmapImage on every read; BeginInit and EndInit bracket
                // the UriSource assignment so the bitmap loads from the pack URI inside this
                // assembly's resources.
                Image busImage = new Image();
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(@"pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/BusCatalogImage.bmp");
                image.EndInit();
                busImage.Source = image;
                return busImage;
            }
        }

        public string OriginalDeviceName
        {
            get { return new Loc("Configuration:EthernetBus_Name_txt").Text; }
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
            get { return new Loc("Configuration:EthernetBus_Description_txt").Text; }
        }

        public string CustomName
        {
            get { return customDeviceName; }
            set { customDeviceName = value; }
        }

        public IDeviceInfo DeviceInfo
        {
            get { return null; }
        }

        public int Type
        {
            get { return -1; }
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
