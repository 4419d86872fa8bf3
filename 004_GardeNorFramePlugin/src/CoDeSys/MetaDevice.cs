/*
 * Wraps a CoDeSys device description and exposes its identity, catalogue text and classification
 * as read-only properties for the plugin's device views. Nothing is cached. Properties read
 * through DeviceInfo or DeviceIdentification on the wrapped description each time they are read.
 * The classification flags delegate to DeviceObjectHelper and give false when the description is
 * null. DeviceImage builds a new WPF Image on every read. It decodes the device's own picture, or
 * falls back to a packaged placeholder chosen by IsDTMDevice. ObjectGuid, CustomName and the
 * PropertyChanged event are inert: fixed values, a setter that discards its value, and handlers
 * that are never stored.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using _3S.CoDeSys.Core.Device;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class MetaDevice : IMetaDevice, IDeviceInformation, IHMIDeviceInformation, INotifyPropertyChanged
    {
        private readonly IDeviceDescription _coDeSysDeviceDescription;
        
        /// <summary>
        /// The description is not checked for null here. OriginalDeviceName, Vendor, Type and
        /// similar properties dereference it directly, while only IsDTMDevice and the
        /// controller/HMI flags test it first.
        /// </summary>
        public MetaDevice(IDeviceDescription deviceDescription)
        {
            _coDeSysDeviceDescription = deviceDescription;
        }
        
        /// <summary>
        /// Always Guid.Empty, so this value cannot be used to tell two instances apart or to look
        /// one up.
        /// </summary>
        public Guid ObjectGuid
        {
            get
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Each read runs ConvertImage and returns a fresh Image element, so two bindings never
        /// share one element; a WPF element can have only one visual parent.
        /// </summary>
        public Image DeviceImage
        {
            get
            {
                return ConvertImage();
            }
        }

        public string OriginalDeviceName
        {
            get
            {
                return DeviceInfo.Name;
            }
        }

        /// <summary>
        /// Only an IDeviceInfo2 carries a default instance name; an older info object or a null
        /// DeviceInfo gives null instead of throwing.
        /// </summary>
        public string DefaultInstanceName
        {
            get
            {
                var deviceInfo = DeviceInfo;
                if (deviceInfo != null)
                {
                    if (deviceInfo is IDeviceInfo2)
                    {
                        return (deviceInfo as IDeviceInfo2).DefaultInstanceName;
                    }
                }
                return null;
            }
        }

        public string Vendor
        {
            get
            {
                return DeviceInfo.Vendor;
            }
        }

        public string OrderNumber
        {
            get
            {
                return DeviceInfo.OrderNumber;
            }
        }

        public string Description
        {
            get
            {
                return DeviceInfo.Description;
            }
        }

        /// <summary>
        /// The getter always returns null and the setter discards whatever is assigned.
        /// </summary>
        public string CustomName
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        /// <summary>
        /// Get the device info interface for current device description
        /// </summary>
        public IDeviceInfo DeviceInfo
        {
            get
            {
                return _coDeSysDeviceDescription.DeviceInfo;
            }
        }

        /// <summary>
        /// Type, DeviceId and DeviceVersion all go through DeviceIdentification, which asks the
        /// wrapped description again on every read.
        /// </summary>
        public int Type
        {
            get
            {
                return DeviceIdentification.Type;
            }
        }

        public string DeviceId
        {
            get
            {
                return DeviceIdentification.Id;
            }
        }

        public string DeviceVersion
        {
            get
            {
                return DeviceIdentification.Version;
            }
        }

        public IDeviceIdentification DeviceIdentification
        {
            get
            {
                return _coDeSysDeviceDescription.DeviceIdentification;
            }
        }

        /// <summary>
        /// A device counts as DTM when the description's attributes hold a non-null "dtmProgID"
        /// entry; a null description gives false. ConvertImage uses this flag to pick the
        /// placeholder picture.
        /// </summary>
        public bool IsDTMDevice
        {
            get
            {
                var result = true;
      
                if (_coDeSysDeviceDescription == null || _coDeSysDeviceDescription.Attributes["dtmProgID"] == null)
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// This flag and the three HMI flags below follow one pattern: a null description gives
        /// false, otherwise DeviceObjectHelper decides from the description.
        /// </summary>
        public bool IsControllerDevice
        {
            get
            {
                if (_coDeSysDeviceDescription != null)
                {
                    return DeviceObjectHelper.CheckIfControllerDevice(_coDeSysDeviceDescription);
                }
                return false;
            }
        }
        
        public bool IsHMIDevice
        {
            get
            {
                if (_coDeSysDeviceDescription != null)
                {
                    return DeviceObjectHelper.CheckIfHMIDevice(_coDeSysDeviceDescription);
                }
                return false;
            }
        }
        
        public bool HMIWithController
        {
            get
            {
                if (_coDeSysDeviceDescription != null)
                {
                    return DeviceObjectHelper.CheckIfHMIWithControllerDevice(_coDeSysDeviceDescription);
                }
                return false;
            }
        }
        
        public bool HMIWithoutController
        {
            get
            {
                if (_coDeSysDeviceDescription != null)
                {
                    return DeviceObjectHelper.CheckIfHMIWithoutControllerDevice(_coDeSysDeviceDescription);
                }
                return false;
            }
        }
        
        /// <summary>
        /// Produces the image shown for the device. The device's own picture is re-encoded as PNG
        /// and decoded into a WPF bitmap. When the device has no picture, a packaged placeholder is
        /// loaded instead, with the DTM variant chosen for DTM devices.
        /// </summary>
        private Image ConvertImage()
        {
            // System.Drawing.Image
            var deviceImage = _coDeSysDeviceDescription.DeviceInfo.Image;
            Image image = new Image();
            
            if (deviceImage != null)
            {
                Stream imageStream = new MemoryStream();
                // Save leaves the stream at its end, so it is rewound before the PNG decoder reads
                // from it. The save must happen before the decoder is created.
                deviceImage.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
                imageStream.Position = 0;
                
                // With BitmapCacheOption.Default the decoder may read pixels later, when the frame
                // is first used, so the memory stream is left open here. The first frame is the
                // only one a PNG provides.
                PngBitmapDecoder pngBitmapDecoder = new PngBitmapDecoder(imageStream,	BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                BitmapSource bitmapSource  = pngBitmapDecoder.Frames[0];
                
                image.Source = bitmapSource;
            }
            else
            {
                // BeginInit and EndInit bracket the setup so UriSource takes effect once; the pack
                // resource is loaded at EndInit.
                BitmapImage bitmapImage = new BitmapImage();
                
                bitmapImage.BeginInit();
                
                if (!IsDTMDevice)
                {
                    bitmapImage.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoDeviceImage.png");
                }
                else
                {
                    bitmapImage.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoDeviceImageDTM.png");
                }
                bitmapImage.EndInit();
                
                image.Source = bitmapImage;
            }
            return image;
        }
        
        #region INotifyPropertyChanged implementation
        /// <summary>
        /// Add and remove are empty, so subscribers are dropped and no change notification is ever
        /// raised.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged 
        { 
            add 
            {
            } 
            remove 
            {
            }
        }
        #endregion
    }
}
