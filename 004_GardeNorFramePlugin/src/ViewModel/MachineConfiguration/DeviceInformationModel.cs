/*
 * Wraps an IDeviceInformation for data binding. The getters read straight from the wrapped device,
 * and the setters raise PropertyChanged so that bound views read the getters again.
 */
using System;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration {
  public class DeviceInformationModel : INotifyPropertyChanged {
    private string customName;
    private string orderNumber;
    private string vendor;
    private string description;

    private readonly IDeviceInformation deviceModel;

    public DeviceInformationModel(IDeviceInformation deviceModel) {
      this.deviceModel = deviceModel;
    }

    public IDeviceInformation DeviceModel{
      get { return deviceModel; }
    }
    
    /// <summary>
    /// Returns Guid.Empty when no device is wrapped, while the other getters dereference the device
    /// without a check.
    /// </summary>
    public Guid ObjectGuid {
      get { return deviceModel == null ? Guid.Empty : deviceModel.ObjectGuid; }
    }

    public String CustomName {
      // Joins both names with no space before the bracket. For example, CustomName "Pump" and
      // OriginalDeviceName "Drive1" give "Pump(Drive1)".
      get { return deviceModel.CustomName + "(" + deviceModel.OriginalDeviceName + ")"; }
      set {
        customName = value;
        NotifyPropertyChanged("CustomName");
      }
    }

    public String Vendor {
      get { return deviceModel.Vendor; }
      set {
        vendor = value;  
        NotifyPropertyChanged("Vendor");
      }
    }

    public String DeviceVersion {
      get { return deviceModel.DeviceVersion; }
    }

    public String OrderNumber {
      get { return deviceModel.OrderNumber; }
      set {
        orderNumber = value;
        NotifyPropertyChanged("OrderNumber");
      }
    }

    public String Description {
      get { return deviceModel.Description; }
      set {
        description = value;
        NotifyPropertyChanged("Description");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the event only when something is subscribed, passing the given property name
    /// unchanged.
    /// </summary>
    private void NotifyPropertyChanged(String info) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }
  }
}
