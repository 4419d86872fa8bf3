/*
 * Access to the CoDeSys frame and engine: create the classic frame, save editors, show dialogs,
 * get the device repository, and report that the UI is ready.
 */
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public interface ISystemEngine
	{
		IFrame Frame { get; set; }
		IFrame CreateClassicFrame();
		void SaveAllEditors();
		void ViewDevices();
		void ShowOptionsDialog();
		IDeviceRepository GetDeviceRepository();
		void CloseAllFormsOwnedByClassicFrame();

		void ReportUIReady();
	}
}
