/*
 * Reads the device catalogue: meta devices, vendors, and family names by key, plus a walk over the
 * devices of one vendor.
 */
using System.Collections.Generic;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	/// <summary>
	/// Callback for the vendor walk; it receives a found device and a family name.
	/// </summary>
	public delegate void nextDeviceCallBack(IMetaDevice metaDevice, string familyName);

	public interface IDeviceListWrapper
	{
		IList<IMetaDevice> GetMetaDevices();
		string[] GetAllVendors();
		string GetVendorName(int vendorID);
		/// <summary>
		/// The parent family key comes back through the out parameter.
		/// </summary>
		string GetFamilyName(string familyKey, out string parentFamilyKey);

		void TraverseAllCatalogueDevicesOfVendor(string vendorName, bool addHMI, bool onlyNewestVersion,
		                                         nextDeviceCallBack foundDeviceCallBack);
	}
}
