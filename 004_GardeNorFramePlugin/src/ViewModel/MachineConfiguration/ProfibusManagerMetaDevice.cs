/*
 * Supplies fixed catalog metadata for a bus manager entry. That metadata is a localised name and
 * description, a bitmap from an embedded pack resource, constant type, ID and version values, and
 * null device info and identification. The custom name is the only mutable state. The ObjectGuid
 * depends on which constructor was used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class ProfibusManagerMetaDevice : IMetaDevice, INonCoDeSysMetaDevice
    {
        private readonly Guid metaDeviceGuid;
        /// <summary>
        /// Set from localised text when the object is built. OriginalDeviceName looks the text up
        /// again on each read, so the two can differ after CustomName is set.
        /// </summary>
        private string customDeviceName = new Loc("Configuration:ProfibusBus_Name_txt").Text;

        public ProfibusManagerMetaDevice(Guid deviceGuid)
        {
            metaDeviceGuid = deviceGuid;
        }

        public ProfibusManagerMetaDevice()
        {
            // Marks the instance as having no fixed identity; see ObjectGuid.
            metaDeviceGuid = Guid.Empty;
        }

        public Guid ObjectGuid
        {
            get
            {
                // With an empty stored guid, each read returns a new random Guid, so two reads
                // never match. Use the guid constructor when a stable identity is needed.
                if (metaDeviceGuid == Guid.Empty)
                {
                    return Guid.NewGuid();
                }

                return metaDeviceGuid;
            }
        }

        public Image DeviceImage
        {
            get
            {
                // Each read builds a new Image and bitmap. A WPF element can have only one parent,
                // so a shared instance could not be shown in two places.
                var image = new Image();

                var bitmap = new BitmapImage();
                bitmap.BeginInit();

                // The pack URI resolves the bitmap from the plugin assembly's resources, not from
                // disk.
                bitmap.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/ProfibusBusCatalogImage.bmp");


                bitmap.EndInit();

                image.Source = bitmap;

                return image;
            }
        }

        public string OriginalDeviceName
        {
            get { return new Loc("Configuration:ProfibusBus_Name_txt").Text; }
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
            get { return string.Empty; ; }
        }

        public string Description
        {
            get { return new Loc("Configuration:ProfibusBus_Description_txt").Text; }
        }

        /// <summary>
        /// Free to change; nothing here validates or persists the value.
        /// </summary>
        public string CustomName
        {
            get { return customDeviceName; }
            set { customDeviceName = value; }
        }

        public _3S.CoDeSys.DeviceObject.IDeviceInfo DeviceInfo
        {
            get { return null; }
        }


        public int Type
        {
            get { return -5; }
        }

        public string DeviceId
        {
            get { return "1"; }
        }

        public string DeviceVersion
        {
            get { return "1.0.0.0"; }
        }

        public _3S.CoDeSys.Core.Device.IDeviceIdentification DeviceIdentification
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
