/*
 * Describes a fixed, non-deletable meta device for the virtual AS-Interface manager. Most of its
 * identity values are constants or localized text. Only the GUID and the custom name come from
 * instance state.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
  /// <summary>
  /// This Meta Device is part of the ASIManager 
  /// and the AS-Interface Slave Devices. It cannot be deleted by the user.
  /// </summary>
  public class ASInterfaceVirtualManagerMetaDevice : INonCoDeSysMetaDevice, IMetaDevice, INonDeletableDevice
  {
    #region fields

    private readonly Guid metaDeviceGuid;
    /// <summary>
    /// The custom name starts as the same localized text that OriginalDeviceName returns, until
    /// something assigns CustomName.
    /// </summary>
    private string customDeviceName = new Loc( "Configuration:VirtualASInterfaceManagerMetaDevice_Name_txt" ).Text;
    #endregion

    #region ctor

    /// <summary>
    /// Leaves the stored GUID empty, so ObjectGuid will make up a new value on every read.
    /// </summary>
    public ASInterfaceVirtualManagerMetaDevice()
    {
      metaDeviceGuid = Guid.Empty;
    }

    /// <summary>
    /// An empty GUID passed here acts the same as the parameterless constructor.
    /// </summary>
    public ASInterfaceVirtualManagerMetaDevice( Guid deviceGuid )
    {
      metaDeviceGuid = deviceGuid;
    }
    #endregion

    #region IDeviceInformation
    public Guid ObjectGuid
    {
      get
      {
        // When no GUID was given, each read returns a new Guid.NewGuid(), so two reads on the same
        // instance give different values.
        if ( metaDeviceGuid == Guid.Empty )
          return Guid.NewGuid();

        return metaDeviceGuid;
      }
    }

    /// <summary>
    /// Each read builds a new Image and BitmapImage from the packed NoDeviceImage.png resource.
    /// Callers therefore get separate controls, not one shared instance.
    /// </summary>
    public Image DeviceImage
    {
      get
      {
        Image deviceImage = new Image();

        BitmapImage bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.UriSource = new Uri( "pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoDeviceImage.png" );
        bitmapImage.EndInit();

        deviceImage.Source = bitmapImage;

        return deviceImage;
      }
    }

    public string OriginalDeviceName
    {
      // Looks up the localized text again on every read rather than caching it.
      get { return new Loc( "Configuration:VirtualASInterfaceManagerMetaDevice_Name_txt" ).Text; }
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
      get { return new Loc( "Configuration:VirtualASInterfaceManagerMetaDevice_Description_txt" ).Text; }
    }

    public string CustomName
    {
      get { return customDeviceName; }
      set { customDeviceName = value; }
    }

    public string DeviceVersion
    {
      get { return "1.0.0.0"; }
    }

    /// <summary>
    /// These identity members return fixed values, with null for the two device-description
    /// objects.
    /// </summary>
    public IDeviceInfo DeviceInfo { get { return null; } }

    public int Type { get { return -4; } }

    public string DeviceId { get { return "1"; } }

    public IDeviceIdentification DeviceIdentification { get { return null; } }

    public bool IsControllerDevice { get { return false; } }

    public bool IsHMIDevice { get { return false; } }

    #endregion
  }
}
