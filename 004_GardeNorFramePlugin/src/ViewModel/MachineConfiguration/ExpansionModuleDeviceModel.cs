/*
 * View model for an expansion module device. On construction it replaces the base class's generic
 * placeholder picture with an expansion-module placeholder. It tells transmitter and receiver
 * modules apart by device family and device id, and it carries the Guid of the device it expands,
 * which is set from outside.
 */
using System;
using System.Windows.Media.Imaging;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class ExpansionModuleDeviceModel : DeviceModel, IExpansionModuleDeviceModel
    {
        public ExpansionModuleDeviceModel(IDevice device)
            : base(device)
        {

            // The picture is swapped only when the base class tagged the image as the no-device
            // placeholder. A null or non-DTM device gets one resource image, and a DTM device gets
            // the DTM variant.
            if (DeviceImage.Tag != null && DeviceImage.Tag.ToString() == Device.NO_DEVICE_PIC)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                if (device == null || !device.IsDTMDevice)
                {
                    bitmap.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoExpansionModuleDeviceImage.png");
                }
                else
                {
                    bitmap.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoExpansionModuleDeviceImageDTM.png");
                }
                bitmap.EndInit();

                DeviceImage.Source = bitmap;
            }
        }

        public bool IsTransmitterExpansionModule
        {
            // Both checks require the same family entry and differ only in the device id. The
            // comparison uses string.Equals, which is exact and case-sensitive, so an id written
            // in a different case would not match.
            get { return DeviceFamilies.Contains("4122:1040") && DeviceId.Equals("101a 0337"); }
        }

        public bool IsReceiverExpansionModule
        {
            get { return DeviceFamilies.Contains("4122:1040") && DeviceId.Equals("101a 0336"); }
        }
        public Guid GuidOfDeviceThisIsAnExpansionTo { get; set; }
    }
}
