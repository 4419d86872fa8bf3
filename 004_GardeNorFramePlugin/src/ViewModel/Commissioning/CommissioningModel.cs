/*
 * Tracks and drives the online commissioning of a project's devices and applications: login and
 * logout, multiple download, source download and source upload. A WinForms timer started by
 * StartPolling periodically rebuilds a per-device online-state cache from the online service's
 * applications, calls the view's refresh delegate and re-fetches details for the selected device.
 * The cache is read by GetDeviceOnlineState, and the selected device's details are published
 * through the OnlineDeviceInformation property with PropertyChanged. The CommissioningAsTask flag
 * decides at construction which source download and upload commands are bound. It also decides
 * whether CanSourceUpload can ever be true. Source upload relies on a remote file system listing
 * of the device's "/" folder, which is requested once the active application is logged in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Options;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Workflow.MachineWorkflows;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Properties;
using Settings = GardeNor.Frame.Plugin.Properties.Settings;
using IProject = GardeNor.Frame.Plugin.Domain.IProject;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
	/// <summary>
	/// Exposes its state to bindings through INotifyPropertyChanged, so each private setter of a
	/// bindable property raises PropertyChanged with the property name.
	/// </summary>
	public class CommissioningModel: ICommissioningModel, INotifyPropertyChanged
	{
		/// <summary>
		/// Remote folder that InitializeRemoteFileSytem lists to look for an uploaded archive.
		/// </summary>
		public static string REMOTE_PROJECT_FOLDER = "/";
		public SimpleDelegateCommand LoginActiveApplicationCommand { get; private set; }
		public SimpleDelegateCommand LoginApplicationSelectionCommand { get; private set; }
		public SimpleDelegateCommand MultipleDownloadCommand { get; private set; }
		public SimpleDelegateCommand SourceDownloadCommand { get; private set; }
		public SimpleDelegateCommand SourceUploadCommand { get; private set; }
		public bool CommissioningAsTask { get; set; }
		
		/// <summary>
		/// Single-bit masks tested against a module's runtime status in
		/// CreateOnlineStateFromModuleStatus; the first four must be set and the last three must be
		/// clear for a module to count as running.
		/// </summary>
		private const int MODULE_STATUS_DRIVER_FOUND = 16;
		private const int MODULE_STATUS_MODULE_PRESENT = 32;
		private const int MODULE_STATUS_MODULE_CONFIGURED = 64;
		private const int MODULE_STATUS_MODULE_RUNNING = 128;
		private const int MODULE_STATUS_BUS_ERROR = 256;
		private const int MODULE_STATUS_MODULE_ERROR = 512;
		private const int MODULE_STATUS_MODULE_DIAGNOSIS = 1024;
		
		private readonly IDevicesService devicesService;
		private readonly IOnlineService onlineService;
		private readonly IApplicationSelector applicationSelector;
		private readonly IProjectService projectService;
		private IProject project;
		
		/// <summary>
		/// Cache filled by RefreshOnlineState with one entry per device GUID that has at least one
		/// online application.
		/// </summary>
		private readonly Dictionary<Guid, OnlineState> devicesOnlineState;
		private Timer timer;
		/// <summary>
		/// Set while RefreshOnlineState runs so that a timer tick arriving meanwhile skips its
		/// refresh.
		/// </summary>
		private bool refreshing;
		/// <summary>
		/// View callback handed to StartPolling; it is invoked after each cache refresh and after
		/// login or logout notifications.
		/// </summary>
		private Action refreshOnlineStateDelegate;
		/// <summary>
		/// Used by ApplicationLoginLogout to mark the model busy while applications are logged in
		/// or out.
		/// </summary>
		private readonly CanBeBusy canBeBusy = new CanBeBusy();
		private IOnlineDeviceInformation onlineDeviceInformation;
		
		private IRemoteFileSystem remoteFileSystem;
		private bool canSourceUpload;
		private bool canProcessLoginLogout;
		private bool canProcessMultipleDownload;
		private Action<Guid> switchToDeviceParameterWorkflowItemDelegate;
		
		/// <summary>
		/// Stores the services and project and starts with both login/logout and multiple download
		/// enabled. It also starts with an empty device information object and binds the commands,
		/// choosing the source variants from CommissioningAsTask.
		/// </summary>
		public CommissioningModel(
			IProject project, IDevicesService devicesService,
			IOnlineService onlineService, IApplicationSelector applicationSelector,
			IProjectService projectService, bool CommissioningAsTask)
		{
			this.CommissioningAsTask = CommissioningAsTask;
			this.project = project;
			this.devicesService = devicesService;
			this.onlineService = onlineService;
			this.applicationSelector = applicationSelector;
			this.projectService = projectService;
			
			devicesOnlineState = new Dictionary<Guid, OnlineState>();
			refreshing = false;
			
			CanProcessLoginLogout = true;
			CanProcessMultipleDownload = true;
			
			OnlineDeviceInformation = new OnlineDeviceInformation();
			
			LoginActiveApplicationCommand =
				new SimpleDelegateCommand((sender, args) => LoginActiveApplication());
			
			LoginApplicationSelectionCommand =
				new SimpleDelegateCommand((sender, args) => LoginApplicationSelection());
			
			MultipleDownloadCommand =
				new SimpleDelegateCommand((sender, args) => MultipleDownload());
			
			// In task mode download and upload run the full task workflows; otherwise upload only
			// shows an info prompt and download runs the plain SourceDownload.
			if(CommissioningAsTask)
			{
				SourceDownloadCommand =
					new SimpleDelegateCommand((sender, args) => SourceDownloadAsTask());

				SourceUploadCommand =
					new SimpleDelegateCommand((sender, args) => SourceUploadAsTask());
			}
			else
			{
				SourceDownloadCommand =
					new SimpleDelegateCommand((sender, args) => SourceDownload());

				SourceUploadCommand =	
					new SimpleDelegateCommand((sender, args) => 
					                          UserMessage.PromptInfo(
					                          	new Loc("Commissioning:CommissioningModel_Command_Not_Valid_In_Context").Text));
			}
		}
		
		/// <summary>
		/// Guid.Empty is ignored, so an application entry without a GUID never reaches the online
		/// service.
		/// </summary>
		private void StopApplication(Guid applicationGuid)
		{
			if(applicationGuid != Guid.Empty)
			{
				onlineService.StopApplication(project.Handle, applicationGuid);
			}
		}
		
		private void StartApplication(Guid applicationGuid)
		{
			if(applicationGuid != Guid.Empty)
			{
				onlineService.StartApplication(project.Handle, applicationGuid);
			}
		}
		
		/// <summary>
		/// The getter ANDs the stored flag with CommissioningAsTask, so outside task mode this
		/// reads false even after an archive was found.
		/// </summary>
		public bool CanSourceUpload {
			get{
				return canSourceUpload && CommissioningAsTask;
			}
			private set
			{
				canSourceUpload = value;
				OnPropertyChanged("CanSourceUpload");
			}
		}
		
		/// <summary>
		/// Polling stops for the whole upload. It resumes unless the uploaded project is opened.
		/// </summary>
		private void SourceUploadAsTask()
		{
			// Polling stays off while the archive is copied and extracted so the timer does not
			// query the device in between.
			StopPolling();
			
			// A fresh GUID-named folder under the temp path keeps parallel or repeated uploads
			// from colliding; the finally block removes it again.
			var uploadTempPath = String.Concat(Path.GetTempPath(), "Upload_", Guid.NewGuid());
			var uploadTempDir = Directory.CreateDirectory(uploadTempPath);
			
			try{
				var archivePath = String.Concat(uploadTempPath, Path.DirectorySeparatorChar, "UploadArchive.prj");
				// The archive is copied from the device that owns the active application, as
				// resolved by GetConnetionDevice.
				CopyFileFromDeviceToClient("Archive.prj", archivePath);
				
				string pathToExtractedProject;
				onlineService.ExtractFromArchive(archivePath, out pathToExtractedProject);
				
				// A missing or empty extraction result ends the upload with a message and restarts
				// polling.
				if(string.IsNullOrEmpty(pathToExtractedProject) || !File.Exists(pathToExtractedProject))
				{
					UserMessage.PromptInfo(new Loc("Commissioning:CommissioningModel_No_Project_Extracted_From_Archive_msg").Text);
					StartPolling(refreshOnlineStateDelegate);
					return;
				}
				
				string infoHeader;
				
				// CompareProjectFiles returns true when the two files are byte-for-byte identical,
				// so a true result here selects the "equal" message.
				var differ = CompareProjectFiles(pathToExtractedProject, project.Path);
				
				if(differ){
					infoHeader = string.Format(new Loc("Commissioning:CommissioningModel_Uploaded_Project_Is_Eqal_Open_It").Text);
				} else {
					infoHeader = string.Format(new Loc("Commissioning:CommissioningModel_Uploaded_Project_Differs_Open_It").Text);
				}
				
				var answer = UserMessage.PromptMultipleChoice(
					infoHeader,
					new string[]{new Loc("Commissioning:CommissioningModel_Open_Uploaded_Project").Text,
						new Loc("Commissioning:CommissioningModel_Open_Current_Project").Text});

				// Choice 0 is the first button, the uploaded project. Opening it hands control to
				// the machine workflow set through SetController, and polling is not restarted in
				// this branch.
				if(answer == 0){ // open uploaded project
					projectService.OpenAsPrimaryProject(new FileInfo(pathToExtractedProject));
					machineWorkflow.CommissioningProject();
				}else{ // offline only return to polling
					StartPolling(refreshOnlineStateDelegate);
				}
			} catch {
				StartPolling(refreshOnlineStateDelegate);
				throw;
			} finally {
				// remove the upload location
				if(uploadTempDir.Exists){
					// A failure to delete the temp folder is only logged, so it cannot hide the
					// upload's own result or exception.
					try {
						uploadTempDir.Delete(true);
					} catch(Exception exc) {
						Log.Error(exc);
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true only if both files exist and have the same length and contents; a missing
		/// file yields false.
		/// </summary>
		private static bool CompareProjectFiles(string pathNew, string pathCurrent)
		{	
			if(!File.Exists(pathNew) || !File.Exists(pathCurrent)) return false;
			
			FileStream fileNewStream = null;
			FileStream fileCurrentStream = null;
			
			try{
				
				fileNewStream = new FileStream(pathNew, FileMode.Open);
				fileCurrentStream = new FileStream(pathCurrent, FileMode.Open);
				
				int iNew, iCurrent;
				
				// Reads both streams one byte at a time until one ends or a byte differs. Example:
				// "AB" against "ABC" stops at the third read with -1 against 'C', so the result is
				// false.
				do {
					iNew = fileNewStream.ReadByte();
					iCurrent = fileCurrentStream.ReadByte();
					
				} while(iNew != -1 && iCurrent != -1 && iNew == iCurrent);
				
				// Equal only when both streams hit end-of-file (-1) together after matching every
				// byte.
				return iNew == iCurrent;
				
			} finally {
				if(fileNewStream != null) fileNewStream.Close();
				if(fileCurrentStream != null) fileCurrentStream.Close();
			}
		}
		
		public void InitializeRemoteFileSytem()
		{
			RequestRemoteFileSytem(REMOTE_PROJECT_FOLDER);
		}
		
		/// <summary>
		/// Returns null when the application's device is not among the project's devices or is a
		/// hidden device, so callers must drop null entries.
		/// </summary>
		private OnlineApplicationSelection createOnlineApplicationSelection(OnlineApplication onlineApplication)
		{
			var deviceGuid = onlineApplication.GetDeviceGuid();
			var deviceName = onlineService.GetDeviceName(project.Handle, deviceGuid);

			// The label shows the application name and device name as "name : device".
			var devicesToShow = project.Devices.Where(me => me.ObjectGuid == deviceGuid); 
			if(devicesToShow.FirstOrDefault() == null)
				return null;

			if(devicesToShow.First().IsHiddenDevice)
				return null;

			var applicationSelectionString = String.Format("{0} : {1}", onlineApplication.Name, deviceName);

			return new OnlineApplicationSelection(onlineApplication, applicationSelectionString);
		}
		
		/// <summary>
		/// Gets a value indicating whether login or logout is possible.
		/// </summary>
		public bool CanProcessLoginLogout { 
			get {
				return canProcessLoginLogout;
			} private set {
				canProcessLoginLogout = value;
				OnPropertyChanged("CanProcessLoginLogout");
			} 
		}
		
		private void LoginApplicationSelection()
		{
			// Collects selectable entries for every online application, skipping those
			// createOnlineApplicationSelection rejected.
			var logableApplications = new List<OnlineApplicationSelection>();
			
			foreach(var applicationOnlineService in OnlineApplications){
				var applicationSelection = createOnlineApplicationSelection(applicationOnlineService);
				if(applicationSelection != null)
					logableApplications.Add(applicationSelection);
			}
			
			// With exactly one candidate no dialog is shown. Its IsSelected is flipped, so a
			// logged-out application gets logged in and a logged-in one gets logged out, via
			// ApplicationLoginLogout.
			if(logableApplications.Count == 1)
			{
				logableApplications[0].IsSelected = !logableApplications[0].IsSelected;
				ApplicationLoginLogout(logableApplications);
			}
			else
			{
				// With zero or several candidates the selector dialog decides, and it is passed
				// this model as the target.
				applicationSelector.AskUserForApplications(this, logableApplications);
			}
		}
		
		/// <summary>
		/// Offers only the applications of the given device and returns the selector's result,
		/// which CheckSourceDownloadPreconditions uses to abort when false.
		/// </summary>
		private bool LoginApplicationSelection(Guid device)
		{
			var logableApplications = new List<OnlineApplicationSelection>();
			
			foreach(var applicationOnlineService in OnlineApplications){
				if(device.Equals(applicationOnlineService.GetDeviceGuid()))
				{
					logableApplications.Add(createOnlineApplicationSelection(applicationOnlineService));
				}
			}
			return applicationSelector.AskUserForApplications(this, logableApplications);
		}
		
		/// <summary>
		/// This method changes the logged in state of the applications. The applications in state stop are logged out and
		/// the applications in state run are logged in.
		/// </summary>
		/// <param name="applicationSelectionList">A list with the applications for which the application logged in state should be changed.</param>
		public bool ApplicationLoginLogout(List<OnlineApplicationSelection> applicationSelectionList)
		{
			// The result is captured by the closure because BeBusyWhile takes an Action and has no
			// return value.
			var success = false;
			canBeBusy.BeBusyWhile(() =>
			                      {
			                      	success = DoApplicationLoginLogout(applicationSelectionList);
			                      });
			return success;
		}
		
		/// <summary>
		/// Logs in selected applications that are logged out and logs out deselected applications
		/// that are logged in. Returns false without doing anything while another pass is still
		/// running.
		/// </summary>
		internal bool DoApplicationLoginLogout(List<OnlineApplicationSelection> applicationSelectionList)
		{
			// The CanProcessLoginLogout flag guards against re-entry and is reset in the outer
			// finally even when a call throws.
			if( !CanProcessLoginLogout ) return false;
			
			CanProcessLoginLogout = false;
			
			try {
				foreach(var applicationSelection in applicationSelectionList){
					try{
					
						// Logging in passes SwitchToDeviceParameterWorkflowItem to the online
						// service. When the active application is the one logged in, the remote
						// file system is requested so source upload can be detected.
						if(applicationSelection.IsSelected && !applicationSelection.onlineApplication.IsLoggedIn())
						{
							onlineService.LoginApplication(project.Handle, applicationSelection.onlineApplication.ApplicationGuid,SwitchToDeviceParameterWorkflowItem);

							if(ActiveAppObjectGuid() == applicationSelection.onlineApplication.ApplicationGuid)
							{
								InitializeRemoteFileSytem();
							}
						}

						if(!applicationSelection.IsSelected && applicationSelection.onlineApplication.IsLoggedIn())
						{
							onlineService.LogoutApplication(project.Handle, applicationSelection.onlineApplication.ApplicationGuid);
							
							// Logging out of the active application withdraws source upload and
							// drops the remote file system together with its change handler.
							if(ActiveAppObjectGuid() == applicationSelection.onlineApplication.ApplicationGuid){
								CanSourceUpload = false;
								if(remoteFileSystem != null) remoteFileSystem.PropertyChanged -= RemoteFileSystemChanged;
								remoteFileSystem = null;
							}
						}
						
					}finally{
						// Whatever happened, the entry's selection is resynced to the real login
						// state so the list shows the actual result.
						applicationSelection.IsSelected = applicationSelection.onlineApplication.IsLoggedIn();
					}
				}
				// Only reached when no login or logout call threw; an exception propagates to the
				// caller after the finally block runs.
				return true;
				
			} finally {
				// Re-enables login/logout and refreshes the selected device's details so the view
				// reflects the new states.
				CanProcessLoginLogout = true;
				refreshSelectedOnlineDeviceData();
			}
		}
		
		public List<OnlineApplication> OnlineApplications {
			get {
				// A null result from the service becomes an empty list, so loops over this
				// property never need a null check. Each read queries the service again.
				return onlineService.GetAllOnlineApplications() ?? new List<OnlineApplication>();
			}
		}
		
		public UserControl GetDeviceEditorUserControl()
		{
			return devicesService.GetDeviceEditorUserControl(project.Handle, GetConnetionDevice());
		}
		
		public Guid ActiveAppObjectGuid()
		{
			return onlineService.ActiveAppObjectGuid;
		}
		
		public Guid GetConnetionDevice()
		{
			// Resolves the parent device of the active application; callers treat Guid.Empty as
			// "no active device".
			var connectionDevice = devicesService.SelectParentDeviceNodeInDevicesStructuredView(onlineService.ActiveAppObjectGuid);
			return connectionDevice;
		}
		
		/// <summary>
		/// Refreshs the online state off all devices where an application is present.
		/// </summary>
		public void RefreshOnlineState()
		{
			// Rebuilds the cache from scratch, keeping per device the lowest RunningState of its
			// applications together with that application's colour and text.
			refreshing = true;
			try{
				devicesOnlineState.Clear();
				foreach(var onlineApplication in OnlineApplications)
				{
					var deviceGuid = onlineApplication.GetDeviceGuid();
					
					if(deviceGuid != Guid.Empty){
						OnlineState checkstate;
						bool exists = devicesOnlineState.TryGetValue(deviceGuid, out checkstate);
						if(exists)
						{
							// For a device already in the cache, an application with empty state
							// text is ignored. The first application seen for a device is stored
							// whatever its text.
							if(onlineApplication.ApplicationStateText == string.Empty){
								continue;
							}
							
							// Compares the enum values, so a smaller RunningState wins. Example:
							// if the first application has a larger value than the second, the
							// second's state, text and colour replace the cached ones.
							if(checkstate.State > onlineApplication.RunningState)
							{
								devicesOnlineState[deviceGuid].State = onlineApplication.RunningState;
								devicesOnlineState[deviceGuid].Description = onlineApplication.ApplicationStateText;
								devicesOnlineState[deviceGuid].BackColor = onlineApplication.BackColor;
							}
							
						} else devicesOnlineState[deviceGuid] = new OnlineState()
						{
							State = onlineApplication.RunningState,
							BackColor = onlineApplication.BackColor,
							Description = onlineApplication.ApplicationStateText
						};
					}
				}
			} finally {
				refreshing = false;
			}
		}
		
		/// <summary>
		/// Gets the online state for a device.
		/// </summary>
		/// <param name="deviceGuid">The device guid.</param>
		/// <returns>The OnlineState of a device.</returns>
		public OnlineState GetDeviceOnlineState(Guid deviceGuid)
		{
			// Cached devices are answered from the last RefreshOnlineState. Others, typically
			// devices without applications such as modules, are asked for their runtime module
			// status.
			OnlineState state;
			var exists = devicesOnlineState.TryGetValue(deviceGuid, out state);
			
			if(exists){
				return state;
			} else {
				
				// Queries the status against the service's primary project rather than the stored
				// project field.
				var runtimeStatus = onlineService.TryGetOnlineStatus(projectService.PrimaryProject, deviceGuid);
				
				if(runtimeStatus != null && runtimeStatus.StatusAvailable)
				{
					return CreateOnlineStateFromModuleStatus(runtimeStatus);
				}else{
					// Without an available runtime status the device is shown yellow with state
					// none and the text "N/A".
					return new OnlineState() {
						State = OnlineState.RunningStatus.none,
						BackColor = Brushes.Yellow,
						Description = "N/A"
					};
				}
			}
		}
		
		/// <summary>
		/// Starts from logged_in on red and picks the description of the first failed check in
		/// order: driver, presence, configuration, running, then bus error, module error,
		/// diagnosis. Only when all pass does it switch to run on green-yellow. Example: status
		/// 16+32+64+128 = 240 has the first four bits set and none of the error bits, so it reads
		/// as running.
		/// </summary>
		private static OnlineState CreateOnlineStateFromModuleStatus(IModuleRuntimeInfo runtimeStatus)
		{
			var onlineState = new OnlineState() {
				State = OnlineState.RunningStatus.logged_in,
				BackColor = Brushes.Red
			};
			
			var moduleState = (int)runtimeStatus.Status;
			if( (moduleState & MODULE_STATUS_DRIVER_FOUND) == 0 ){
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusDriverNotFound").Text;
			}else if( (moduleState & MODULE_STATUS_MODULE_PRESENT) == 0 ){
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusModuleNotFound").Text;
			}else if( (moduleState & MODULE_STATUS_MODULE_CONFIGURED) == 0 ){
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusModuleConfigured").Text;
			}else if( (moduleState & MODULE_STATUS_MODULE_RUNNING) == 0 ){
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusNotRunning").Text;
			}else if( (moduleState & MODULE_STATUS_BUS_ERROR) == MODULE_STATUS_BUS_ERROR ){
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusBusError").Text;
			}else if( (moduleState & MODULE_STATUS_MODULE_ERROR) == MODULE_STATUS_MODULE_ERROR ){
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusModuleError").Text;
			}else if( (moduleState & MODULE_STATUS_MODULE_DIAGNOSIS) == MODULE_STATUS_MODULE_DIAGNOSIS ){
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusModuleDiagnosis").Text;
			}else{
				onlineState.Description = new Localisation.Loc("Commissioning:ModuleStatusRunning").Text;
				onlineState.State = OnlineState.RunningStatus.run;
				onlineState.BackColor = Brushes.GreenYellow;
			}
			return onlineState;
		}
		
		/// <summary>
		/// The login and logout notifications are registered before logging in, so the resulting
		/// callbacks refresh the cache and view.
		/// </summary>
		public void LoginActiveApplication()
		{
			registerNotifyAfterApplicationLoggedIn();
			onlineService.LoginActiveApplication();
		}
		
		public void LoginApplication(Guid AppObjectGuid)
		{
			registerNotifyAfterApplicationLoggedIn();
			onlineService.LoginApplication(project.Handle, AppObjectGuid, SwitchToDeviceParameterWorkflowItem);
		}
		
		private void registerNotifyAfterApplicationLoggedIn()
		{
			onlineService.RegisterNotifyAfterApplicationLogin(ApplicationLoggedIn, ApplicationLoggedOut);
		}
		
		/// <summary>
		/// Refreshes the cache first, then the view callback and the selected device's details,
		/// mirroring one timer tick.
		/// </summary>
		private void ApplicationLoggedIn(Guid obj)
		{
			RefreshOnlineState();
			refreshSelectedOnlineDeviceData();
			if(refreshOnlineStateDelegate != null){
				refreshOnlineStateDelegate();
			}
		}
		
		private void ApplicationLoggedOut(Guid obj)
		{
			RefreshOnlineState();
			refreshSelectedOnlineDeviceData();
			if(refreshOnlineStateDelegate != null){
				refreshOnlineStateDelegate();
			}
		}

		public void DownloadAll()
		{
			onlineService.DownloadAll();
		}
		
		public bool CanProcessMultipleDownload { 
			get {
				return canProcessMultipleDownload;
			}
			
			private set {
				canProcessMultipleDownload = value;
				OnPropertyChanged("CanProcessMultipleDownload");
			}
		}

		public Action<Guid> SwitchToDeviceParameterWorkflowItem {
			get { return switchToDeviceParameterWorkflowItemDelegate; }
			set { switchToDeviceParameterWorkflowItemDelegate = value; }
		}
		
		/// <summary>
		/// Ignored while a previous call is still running; the flag is reset in finally even if the
		/// download throws.
		/// </summary>
		public void MultipleDownload()
		{
			if( !CanProcessMultipleDownload ){
				return;
			}
			
			try{
				CanProcessMultipleDownload= false;
				onlineService.MultipleDownload();
			}finally{
				CanProcessMultipleDownload= true;
			}
		}

		public void SourceDownload()
		{
			if( !CheckSourceDownloadPreconditions() ) return;
			onlineService.SourceDownload();
		}

		/// <summary>
		/// Checks in this order and shows a message for the first failure. Source download must be
		/// set to on demand only, there must be an active connection device, and a configured
		/// source download device must match it. The device must be connected, after offering a
		/// login if needed, and if source download is not enabled the device must be in stop.
		/// </summary>
		private bool CheckSourceDownloadPreconditions()
		{
			if( !onlineService.AllowsSourceDownloadOnlyOnDemand() ) {
				UserMessage.PromptInfo(new Loc(
					"Commissioning:CommissioningModel_SourceDownloadDeviceSetting_OnlyOnDemand").Text);
				return false;
			}

			Guid connectionDevice = GetConnetionDevice();
			if( connectionDevice == Guid.Empty ) {
				UserMessage.PromptInfo(new Loc(
					"Commissioning:CommissioningModel_No_Active_Device_Found").Text);
				return false;
			}
			var sourceDownloadDevice = onlineService.GetSourceDownloadDevice();
			if( sourceDownloadDevice != Guid.Empty && connectionDevice != sourceDownloadDevice ) {
				UserMessage.PromptInfo(new Loc(
					"Commissioning:CommissioningModel_SourceDownloadDeviceSetting_DeviceNotSame").Text);
				return false;
			}
			// A disconnected device triggers the application selection for that device. A
			// cancelled dialog aborts silently; a still disconnected device aborts with a message.
			if( !onlineService.IsOnlineDeviceConnected(connectionDevice) ) {
				if( !LoginApplicationSelection(connectionDevice) ) return false;
				if( !onlineService.IsOnlineDeviceConnected(connectionDevice) ) {
					UserMessage.PromptInfo(new Loc(
						"Commissioning:CommissioningModel_Active_Device_Not_connected").Text);
					return false;
				}
			}
			if( !onlineService.SourceDownloadEnabled() ) {
				// when active device is NOT in status stop, disable source download
				var deviceState = GetDeviceOnlineState(connectionDevice);
				if( deviceState.State != OnlineState.RunningStatus.stop ) {
					UserMessage.PromptInfo(new Loc(
						"Commissioning:CommissioningModel_SourceDownloadDeviceSetting_Active_Device_Not_In_Stop").Text);
					return false;
				}
			}
			// The final answer is whatever SourceDownloadEnabled reports at this point.
			return onlineService.SourceDownloadEnabled();
		}
		
		public void SourceDownloadAsTask()
		{
			// After the checks the project is saved under a new path before downloading, so the
			// downloaded sources match a separate file.
			if( !CheckSourceDownloadPreconditions() ) return;
			
			var pathBeforeDownload = project.Path;
			UserMessage.Info(string.Format(new Loc("Commissioning:CommissioningModel_DownloadTask_Save_After_Download_Info_txt").Text,
			                               pathBeforeDownload));
			projectService.CallSaveAs();
			
			var pathAfterDownload = projectService.PrimaryProject.Path;
			
			// Saving under the unchanged path is allowed only if the user does not cancel the
			// continue prompt.
			if(pathBeforeDownload.Equals(pathAfterDownload))
			{
				if(PromptResult.Cancel == UserMessage.PromptWithCancel(new Loc("Commissioning:CommissioningModel_DownloadTask_User_Selected_Same_Path_Continue_dlg").Text)){
					UserMessage.Info(new Loc("Commissioning:CommissioningModel_DownloadTask_User_Canceled_Because_No_New_Path_txt").Text);
					return;
				}
			}
			
			// The model's project is rebound to the primary project, which CallSaveAs may have
			// replaced, so later handles and paths use the saved copy.
			project = projectService.PrimaryProject;
			UserMessage.Info(string.Format(new Loc("Commissioning:CommissioningModel_DownloadTask_Project_Saved_As_New_Path_txt").Text,
			                               project.Path));
			
			// Source download runs first, followed by the guarded MultipleDownload.
			onlineService.SourceDownload();
			
			MultipleDownload();
		}

		public int GetPollingIntervall()
		{
			return Settings.Default.OnlinePollingIntervall;
		}
		
		public void StartPolling(Action refreshOnlineState)
		{
			// Refreshes once right away so the view does not wait a full interval. A new timer is
			// then created with the interval from the plugin settings.
			refreshOnlineStateDelegate = refreshOnlineState;
			RefreshOnlineState();
			if(refreshOnlineStateDelegate != null) refreshOnlineStateDelegate();
			refreshSelectedOnlineDeviceData();
			
			timer = new Timer {
				Interval = GetPollingIntervall()
			};

			timer.Tick += timer_Tick;
			timer.Start();
		}

		void timer_Tick(object sender, EventArgs e)
		{
			// A tick that arrives while RefreshOnlineState is still running is skipped instead of
			// refreshing twice.
			if(!refreshing){
				RefreshOnlineState();
				if(refreshOnlineStateDelegate != null) refreshOnlineStateDelegate();
				refreshSelectedOnlineDeviceData();
			}
		}
		
		public void StopPolling()
		{
			if(timer != null){
				timer.Stop();
				timer.Dispose();
			}
		}

		public void FileTransferDownload(string pathOnPlc, string pathOnClient)
		{
			onlineService.FileTransferDownload(pathOnPlc, pathOnClient);
		}
		
		public void FileTransferUpload(string pathOnPlc, string pathOnClient)
		{
			onlineService.FileTransferUpload(pathOnPlc, pathOnClient);
		}

		/// <summary>
		/// After the upload the primary project may differ; only then is the model rebound to it,
		/// leaving it unchanged when no project is open or the handle matches.
		/// </summary>
		public void SourceUpload()
		{
			onlineService.SourceUpload();
			
			if(projectService.PrimaryProject == null) return;
			if(project != null && project.Handle == projectService.PrimaryProject.Handle) return;
			
			project = projectService.PrimaryProject;
		}

		/// <summary>
		/// Returns -1 when no project is bound.
		/// </summary>
		public int GetProjectHandle()
		{
			return project != null ? project.Handle : -1;
		}

		public IOptionEditor CreateSourceDownloadOptionEditor()
		{
			return onlineService.CreateSourceDownloadOptionEditor();
		}

		public void CopyFileFromDeviceToClient(string pathOnPlc, string pathOnClient)
		{
			onlineService.CopyFileFromDeviceToClient(GetConnetionDevice(), pathOnPlc, pathOnClient);
		}

		public IOnlineDeviceInformation GetOnlineDeviceInformation(Guid deviceGuid)
		{
			var onlineDeviceInformation = onlineService.GetOnlineDeviceInformation(deviceGuid);
			
			// The state comes from GetDeviceOnlineState, so it may be cached or freshly queried.
			onlineDeviceInformation.OnlineState = GetDeviceOnlineState(deviceGuid);
			
			var onlineApplicationList = new List<OnlineApplicationInfo>();
			
			foreach(var appOnline in OnlineApplications)
			{
				
				// Only applications running on the requested device are listed; each entry copies
				// its GUIDs, colour, state and text.
				if(deviceGuid.Equals(appOnline.GetDeviceGuid()))
				{
					var onlineApplication = new OnlineApplicationInfo()
					{
						Name = appOnline.Name
					};
					onlineApplicationList.Add(onlineApplication);

					onlineApplication.DeviceGuid = deviceGuid;
					onlineApplication.ApplicationGuid = appOnline.ApplicationGuid;
					onlineApplication.BackColor = appOnline.BackColor;
					onlineApplication.RunningState = appOnline.RunningState;
					onlineApplication.ApplicationStateText = appOnline.ApplicationStateText;
					// A separate local GUID is captured by each command lambda so the closure does
					// not hold onto the entry object.
					var guidApp = new Guid(onlineApplication.ApplicationGuid.ToString());
					
					// Running applications get a Stop button; stopped and breakpoint-halted ones
					// get Start; all other states get no command and an empty title.
					switch (onlineApplication.RunningState) {
						case OnlineState.RunningStatus.run:
						{
							onlineApplication.HasCommand = true;
							onlineApplication.Command = new SimpleDelegateCommand((sender, args) => StopApplication(guidApp));
							onlineApplication.CommandTitle = new Loc("Commissioning:CommissioningModel_Application_Stop_btn").Text;
							break;
						}
						case OnlineState.RunningStatus.stop:
						{
							onlineApplication.HasCommand = true;
							onlineApplication.Command = new SimpleDelegateCommand((sender, args) => StartApplication(guidApp));
							onlineApplication.CommandTitle =new Loc("Commissioning:CommissioningModel_Application_Start_btn").Text;
							break;
						}
						case OnlineState.RunningStatus.halt_on_bp:
						{
							onlineApplication.HasCommand = true;
							onlineApplication.Command = new SimpleDelegateCommand((sender, args) => StartApplication(guidApp));
							onlineApplication.CommandTitle =new Loc("Commissioning:CommissioningModel_Application_Start_btn").Text;
							break;
						}
						default:
						{
							onlineApplication.HasCommand = false;
							onlineApplication.CommandTitle =string.Empty;
							break;
						}
					}
				}
			}
			
			// Sorted with the default comparer of OnlineApplicationInfo before being attached to
			// the device information.
			onlineApplicationList.Sort();
			onlineDeviceInformation.OnlineApplications = onlineApplicationList;
			
			foreach(var onlineApplication in onlineDeviceInformation.OnlineApplications)
			{
				if(onlineApplication.DeviceGuid != deviceGuid){
					onlineApplication.DeviceGuid = Guid.Empty;
					onlineApplication.ApplicationGuid = Guid.Empty;
					onlineApplication.BackColor = Brushes.White;
					onlineApplication.RunningState = OnlineState.RunningStatus.none;
					onlineApplication.ApplicationStateText = new Loc("Commissioning:CommissioningModel_Device_Status_Not_Active_txt").Text;
					onlineApplication.HasCommand = false;
					onlineApplication.CommandTitle = string.Empty;
				}
				// Marks the project's active application, unless no active application is set.
				if(project.ActiveApplication != Guid.Empty && onlineApplication.ApplicationGuid == project.ActiveApplication)
				{
					onlineApplication.IsActiveApplication = true;
				}
			}

			return onlineDeviceInformation;
		}
		
		public void InformationModelSelectionChanged(object sender, InformationEventArgs e)
		{
			// A missing event or model clears the details with an empty information object.
			if( e == null || e.InformationModel == null )
			{
				OnlineDeviceInformation = new OnlineDeviceInformation();
			}
			else
			{
				var deviceInformationModel = e.InformationModel as DeviceInformationModel;

				// handle special case of non CoDeSys devices
				if( deviceInformationModel == null || deviceInformationModel.DeviceModel is INonCoDeSysDeviceModel)
				{
					// Devices that are not models of a device information type, or are non-CoDeSys
					// devices, also get an empty object.
					OnlineDeviceInformation = new OnlineDeviceInformation();
				}
				else
				{
					// children are generic models and do not inherit from DeviceModels
					var isAGenericModel = deviceInformationModel as IDeviceModel;
					// When the information model also implements IDeviceModel it is treated as a
					// generic child model and gets no online details.
					if( isAGenericModel != null )
					{
						OnlineDeviceInformation = new OnlineDeviceInformation();
					}
					else
					{
						// Fetches fresh details and records whether the device is an expansion
						// module, which GetOnlineDeviceInformation itself does not set.
						var deviceInformation = GetOnlineDeviceInformation(deviceInformationModel.ObjectGuid);

						deviceInformation.IsExpansionModule = deviceInformationModel.DeviceModel is IExpansionModuleDeviceModel;

						OnlineDeviceInformation = deviceInformation;
					}
				}
			}
		}
		
		private void refreshSelectedOnlineDeviceData()
		{
			// Nothing is re-fetched while the empty placeholder, with an empty ObjectGuid, is
			// selected.
			if(OnlineDeviceInformation.ObjectGuid != Guid.Empty)
			{
				var onlineDeviceInformation = GetOnlineDeviceInformation(OnlineDeviceInformation.ObjectGuid);
				// IsExpansionModule is carried over from the previous object because the fresh one
				// is not filled with it.
				onlineDeviceInformation.IsExpansionModule = OnlineDeviceInformation.IsExpansionModule;
				OnlineDeviceInformation = onlineDeviceInformation;
			}
		}

		public IOnlineDeviceInformation OnlineDeviceInformation {
			get {
				return onlineDeviceInformation;
			}
			set {
				onlineDeviceInformation = value;
				OnPropertyChanged("OnlineDeviceInformation");
			}
		}

		public CanBeBusy Busy {
			get {
				return canBeBusy;
			}
		}
		
		#region Event definitions
		
		/// <summary>
		/// creates property changed event invocation
		/// </summary>
		/// <param name="name">name of the changed property</param>
		public void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region ICommissioningModel Members
		
		public void CheckAllApplictionVersion()
		{
			var applicationList = onlineService.CheckAllApplictionVersion();
			// An empty list reports that nothing changed; otherwise a header is followed by one
			// indented message per returned entry.
			if(applicationList.Count == 0) { 
				UserMessage.Info(new Loc("Commissioning:CommissioningModel_CheckAllAppliction_Unchanged_txt").Text);
			} else {
				var heder = new Loc("Commissioning:CommissioningModel_CheckAllAppliction_Applications_Changed_Header_txt").Text;
				UserMessage.Info(heder);
				applicationList.ForEach(me => UserMessage.Info(" " + me));
			}
		}
		
		public void RequestRemoteFileSytem(string pathOnFileSystem)
		{
			// The old listing's handler is removed before replacing it, so only the current remote
			// file system raises RemoteFileSystemChanged.
			if(remoteFileSystem != null) remoteFileSystem.PropertyChanged -= RemoteFileSystemChanged;
			remoteFileSystem = onlineService.GetRemoteFileSystem(project, pathOnFileSystem);
			
			remoteFileSystem.PropertyChanged += RemoteFileSystemChanged;
		}
		
		private void RemoteFileSystemChanged(object sender, PropertyChangedEventArgs e)
		{
			// Upload is withdrawn on every change and re-enabled only if the refreshed listing
			// contains "Archive.prj".
			CanSourceUpload = false;
			if(remoteFileSystem == null || !remoteFileSystem.OnlineDataAvailable) return;
			
			var filesAndDirectories = remoteFileSystem.GetDirInfos();
			
			if(filesAndDirectories.Length == 0) return;
			
			foreach(IDirInfo fileOrDirectory in filesAndDirectories){
				// The name must match "Archive.prj" exactly; the first match posts its size and
				// modification time and stops the search.
				if(fileOrDirectory.Name.Equals("Archive.prj")){
					UserMessage.Info(
						string.Format("Found {0} {1} {2}", fileOrDirectory.Name, fileOrDirectory.GetFileSize(), fileOrDirectory.LastModification));
					CanSourceUpload = true;
					return;
				}
			}
		}
		
		/// <summary>
		/// The same text is shown as a prompt and also posted as an info message.
		/// </summary>
		public void InfornUserAboutUploadedProject(IProject uploadedProject)
		{
			var title = string.Format(new Loc("Commissioning:CommissioningModel_Uploaded_And_Opened_Project_txt").Text, uploadedProject.Name);
			UserMessage.PromptInfo(title);
			UserMessage.Info(title);
		}
		
		private IMachineWorkflow machineWorkflow;
		
		/// <summary>
		/// Must be called before SourceUploadAsTask opens an uploaded project, since that branch
		/// calls CommissioningProject on this workflow.
		/// </summary>
		public void SetController(IMachineWorkflow controller)
		{
			machineWorkflow = controller;
		}
		
		#endregion
	}
}
