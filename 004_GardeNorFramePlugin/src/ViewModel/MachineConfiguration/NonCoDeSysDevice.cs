using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// The IDevice behind a device model that lives only in the machine layout: it takes its
	/// identity from the meta device, has no parent, children, connectors or applications in the
	/// project, and none of the project device's services.
	/// </summary>
	public class NonCoDeSysDevice : IDevice
	{
		private readonly IMetaDevice metaDevice;
		private readonly Guid objectGuid;

		public NonCoDeSysDevice(IMetaDevice metaDevice)
		{
			this.metaDevice = metaDevice;
			// Read once: a meta device without a guid hands out a new one on every read.
			objectGuid = metaDevice.ObjectGuid;
		}

		public Guid ObjectGuid { get { return objectGuid; } }

		public Image DeviceImage { get { return metaDevice.DeviceImage; } }

		public string OriginalDeviceName { get { return metaDevice.OriginalDeviceName; } }

		public string Vendor { get { return metaDevice.Vendor; } }

		public string OrderNumber { get { return metaDevice.OrderNumber; } }

		public string Description { get { return metaDevice.Description; } }

		public string CustomName
		{
			get { return metaDevice.CustomName; }
			set { metaDevice.CustomName = value; }
		}

		public string DeviceVersion { get { return metaDevice.DeviceVersion; } }

		public bool IsControllerDevice { get { return metaDevice.IsControllerDevice; } }

		public bool IsHMIDevice { get { return metaDevice.IsHMIDevice; } }

		public string DefaultInstanceName { get { return metaDevice.DefaultInstanceName; } }

		public Guid ParentGuid { get { return Guid.Empty; } }

		public int Type { get { return metaDevice.Type; } }

		public Guid[] ChildGuids { get { return new Guid[0]; } }

		public int ProjectHandle { get { return -1; } }

		public Collection<IExplicitAndImplicitConnector> ImplicitConnectors
		{
			get { return new Collection<IExplicitAndImplicitConnector>(); }
		}

		public List<string> DeviceFamilies { get { return new List<string>(); } }

		public bool CheckNameIsValid(string name)
		{
			return !string.IsNullOrEmpty(name) && name.Trim().Length > 0;
		}

		public bool IsVersionUpdateable { get { return false; } }

		public void UpdateVersion()
		{
		}

		public bool IsDeviceChangeable { get { return false; } }

		public void ChangeDevice()
		{
		}

		public bool IsOldVersion { get { return false; } }

		public string DeviceId { get { return metaDevice.DeviceId; } }

		public int Index { get { return 0; } }

		public bool IsDTMDevice { get { return false; } }

		public bool IsInSimulationMode { get { return false; } }

		public bool IsHiddenDevice { get { return false; } }

		public bool SupportsFurtherExpansionModules(Guid guid)
		{
			return false;
		}

		public Guid AddNewPOU(string pouName, Guid guidImplementationLanguage)
		{
			return Guid.Empty;
		}

		public Guid ApplicationObjectGuid { get { return Guid.Empty; } }
	}
}
