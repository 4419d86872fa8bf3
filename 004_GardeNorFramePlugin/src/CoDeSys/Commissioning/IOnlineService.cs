/*
 * Groups online work against CoDeSys devices and applications: login and logout, downloads and
 * source transfers, file copies between client and device, starting and stopping applications, and
 * status queries. Targets are picked by project handle and object or device Guid. A caller can
 * register a pair of Guid callbacks for login and logout, and the matching unregister call removes
 * them.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Options;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
	public interface IOnlineService
	{
		Guid ActiveAppObjectGuid { get; }

		/// <summary>
		/// The caller passes the workflow switch in as an Action&lt;Guid&gt;, so this interface
		/// names no workflow type.
		/// </summary>
		void LoginApplication(int projectHandle, Guid objectGuid, Action<Guid> switchToDeviceParameterWorkflowItem);
		void LogoutApplication(int projectHandle, Guid applicationGuid);

		List<OnlineApplication> GetAllOnlineApplications();
		void LoginActiveApplication();
		void DownloadAll();
		void MultipleDownload();
		bool SourceDownloadEnabled();
		void SourceDownload();

		void RegisterNotifyAfterApplicationLogin(Action<Guid> notifyAfterApplicationLogin, Action<Guid> notifyAfterApplicationLogout);
		void UnRegisterNotifyAfterApplicationLogin();

		/// <summary>
		/// Only the client-to-device copy takes an AsyncCallback; the reverse copy and both
		/// transfer calls have no completion hook in their signatures.
		/// </summary>
		void CopyFileFromClientToDevice(Guid deviceGuid, string filenameDevice, string filenameClient, AsyncCallback callback);
		void CopyFileFromDeviceToClient(Guid deviceGuid, string filenameDevice, string filenameClient);
		void FileTransferDownload(string filenameDevice, string filenameClient);
		void FileTransferUpload(string filenameDevice, string filenameClient);
		
		void SourceUpload();

		IOptionEditor CreateSourceDownloadOptionEditor();

		string GetDeviceName(int projectHandle, Guid deviceObjectGuid);

		IOnlineDeviceInformation GetOnlineDeviceInformation(Guid deviceGuid);
		/// <summary>
		/// Returns one bool and a second one through bOnlineChangePossible, so one call answers
		/// both.
		/// </summary>
		bool IsUpToDate(Guid appObjectGuid, out bool bOnlineChangePossible);
		bool IsOnlineDeviceConnected(Guid deviceGuid);
		bool StopGateway();
		List<string> CheckAllApplictionVersion();
		IRemoteFileSystem GetRemoteFileSystem(IProject project, string pathOnFileSystem);

		void StartApplication(int projectHandle, Guid applicationGuid);

		void StopApplication(int projectHandle, Guid applicationGuid);
		bool AllowsSourceDownloadOnlyOnDemand();
		Guid GetSourceDownloadDevice();

		/// <summary>
		/// The project path comes back through the out parameter stProjectFilePath, not as a return
		/// value.
		/// </summary>
		void ExtractFromArchive(string filenameArchive, out string stProjectFilePath);
		IModuleRuntimeInfo TryGetOnlineStatus(IProject project, Guid deviceGuid);
	}
}
