/*
 * Wraps the engine's online manager, object manager, command manager, option storage and language
 * model behind one service for commissioning work. This covers logging applications in and out,
 * starting and stopping them, downloads and uploads, file transfers, archive extraction, instance
 * paths and version checks. Calls for a particular application first select that application's
 * node in the primary project's devices view and only then run an engine command with empty or
 * default batch arguments, so the selection must be in place before the command runs. The long
 * operations set the shared lengthyOperationModel's IsActive flag and clear it in a finally block.
 * Login and logout callbacks reach callers through event handlers attached to the engine-wide
 * online manager. The DEBUG symbol is defined at the top, so the Debug.Assert and Debug.WriteLine
 * calls are compiled into this file whatever the build configuration.
 */
#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Options;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.ProjectArchive;

using System.IO;
using System.Text;

using GardeNor.Frame.Plugin.Classic;

using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Localisation;

using GardeNor.Frame.Plugin.ViewModel.Commissioning;

using IProject = _3S.CoDeSys.Core.IProject;
using OnlineState = _3S.CoDeSys.OnlineUI.OnlineState;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
    /// <summary>
    /// Implementation of online service.
    /// </summary>
    public class OnlineService : IOnlineService
    {
        /// <summary>
        /// Name of the option sub key, under the current option root, that
        /// AllowsSourceDownloadOnlyOnDemand and GetSourceDownloadDevice read their values from.
        /// </summary>
        private const string SOURCEDOWNLOAD_SUB_KEY = "{FE9F63D4-9E34-43ce-9322-D46747A00F33}";
        /// <summary>
        /// Value name inside the sub key. It is only read when it is stored as an int.
        /// </summary>
        private const string SOURCEDOWNLOAD_TIMING = "SourceDownloadTiming";
        /// <summary>
        /// Value name inside the sub key. It is only read when it is stored as a Guid.
        /// </summary>
        private const string SOURCEDOWNLOAD_DEVICE = "SourceDownloadDevice";

        /// <summary>
        /// Supplies the domain-level primary project, whose Handle and SelectedSVNodes are used.
        /// This is separate from SystemInstances.Engine.Projects.PrimaryProject, which other
        /// members read directly.
        /// </summary>
        private readonly IProjectService projectService;

        /// <summary>
        /// Shared busy and progress model. Long operations set IsActive to true and clear it in
        /// finally blocks. CopyFileFromDeviceToClient also uses it for abortable progress
        /// reporting.
        /// </summary>
        private readonly LengthyOperationModel lengthyOperationModel;

        /// <summary>
        /// Stored by RegisterNotifyAfterApplicationLogin and called with the application GUID from
        /// the event arguments whenever the online manager raises AfterApplicationLogin.
        /// </summary>
        private Action<Guid> notifyLogin;

        /// <summary>
        /// Counterpart of notifyLogin for AfterApplicationLogout. It is only reached through the
        /// logout handler, so it is not called once the handlers are detached.
        /// </summary>
        private Action<Guid> notifyLogout;

        /// <summary>
        /// Guards against attaching the event handlers twice. While it is true, further
        /// registrations are ignored, and so are the callbacks passed with them.
        /// </summary>
        private bool registered;



        /// <summary>
        /// Initializes a new instance of the <see cref="T:OnlineService" /> class.
        /// </summary>
        /// <param name="projectService">The project service.</param>
        /// <param name="lengthyOperationModel"></param>
        public OnlineService(IProjectService projectService, LengthyOperationModel lengthyOperationModel)
        {
            // Both dependencies are stored without checks. Members that use them fail later if
            // either is null.
            this.projectService = projectService;
            this.lengthyOperationModel = lengthyOperationModel;
        }

        /// <summary>
        /// Return the ActiveAppObjectGuid of the primary project
        /// </summary>
        /// <value>
        /// The ActiveAppObjectGuid
        /// </value>
        public Guid ActiveAppObjectGuid
        {
            // Returns Guid.Empty both when no primary project is open and when reading the project
            // throws, so callers cannot tell those cases apart.
            get
            {
                try
                {
                    IProject project = SystemInstances.Engine.Projects.PrimaryProject;

                    return project != null ? project.ActiveApplication : Guid.Empty;
                }
                catch
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Registers for notify after application login and logout.
        /// </summary>
        /// <param name="notifyAfterApplicationLogin">The notify after application login.</param>
        /// <param name="notifyAfterApplicationLogout">The notify after application logout.</param>
        public void RegisterNotifyAfterApplicationLogin(Action<Guid> notifyAfterApplicationLogin, Action<Guid> notifyAfterApplicationLogout)
        {
            // A second registration is a no-op and keeps the first pair of callbacks. To replace
            // the callbacks, call UnRegisterNotifyAfterApplicationLogin first.
            if (this.registered)
            {
                return;
            }

            this.notifyLogin = notifyAfterApplicationLogin;
            this.notifyLogout = notifyAfterApplicationLogout;
            // Attaching the handlers makes the engine-wide online manager hold a reference to this
            // instance until UnRegisterNotifyAfterApplicationLogin detaches them.
            SystemInstances.OnlineMgr.AfterApplicationLogin += this.OnlineMgr_AfterApplicationLogin;
            SystemInstances.OnlineMgr.AfterApplicationLogout += this.OnlineMgr_AfterApplicationLogout;
            this.registered = true;
        }

        /// <summary>
        /// Unregisters the notify login event.
        /// </summary>
        public void UnRegisterNotifyAfterApplicationLogin()
        {
            // Unregistering when nothing is registered returns immediately, so repeated calls are
            // harmless.
            if (!this.registered)
            {
                return;
            }

            SystemInstances.OnlineMgr.AfterApplicationLogin -= this.OnlineMgr_AfterApplicationLogin;
            SystemInstances.OnlineMgr.AfterApplicationLogout -= this.OnlineMgr_AfterApplicationLogout;
            this.registered = false;
        }

        /// <summary>
        /// Called when login is finished. This method is attached to the AfterApplicationLogin event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">A <see cref="_3S.CoDeSys.Core.Online.OnlineEventArgs" /> instance containing the event data.</param>
        private void OnlineMgr_AfterApplicationLogin(object sender, OnlineEventArgs e)
        {
            // The check allows null to be passed for either callback at registration, so only the
            // login or only the logout events can be observed.
            if (this.notifyLogin != null)
                this.notifyLogin(e.GuidObject);
        }

        /// <summary>
        /// Called when logout is finished. This method is attached to the AfterApplicationLogout event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">A <see cref="_3S.CoDeSys.Core.Online.OnlineEventArgs" /> instance containing the event data.</param>
        private void OnlineMgr_AfterApplicationLogout(object sender, OnlineEventArgs e)
        {
            if (this.notifyLogout != null)
                this.notifyLogout(e.GuidObject);
        }

        /// <summary>
        ///   Gets all online applications.
        /// </summary>
        /// <returns>List of control online applications. Or null if could not be collected.</returns>
        public List<OnlineApplication> GetAllOnlineApplications()
        {
            // Walks every object in the primary project. Objects whose stub type is an application
            // are read in full. An application is kept only if it has both a readable object and
            // an online counterpart implementing IOnlineApplication6.
            IProject primaryProject = SystemInstances.Engine.Projects.PrimaryProject;

            List<OnlineApplication> onlineApplications = new List<OnlineApplication>();

            if (primaryProject != null)
            {
                Guid[] guidObjects = SystemInstances.ObjectMgr.GetAllObjects(primaryProject.Handle);

                foreach (Guid guidObject in guidObjects)
                {
                    try
                    {
                        IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(primaryProject.Handle, guidObject);

                        Debug.Assert(metaObjectStub != null);


                        // The type is checked on the lightweight stub first, so only application
                        // objects are read with GetObjectToRead.
                        if (typeof(IApplicationObject).IsAssignableFrom(metaObjectStub.ObjectType))
                        {
                            IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(primaryProject.Handle, guidObject);

                            // Applications whose online object does not implement
                            // IOnlineApplication6 fail this cast and are left out of the result
                            // without an error.
                            IOnlineApplication6 onlineApplication6 =
                                SystemInstances.OnlineMgr.GetApplication(guidObject) as IOnlineApplication6;

                            if (metaObject != null && onlineApplication6 != null)
                            {
                                onlineApplications.Add(new OnlineApplication(
                                    (metaObject.Object as IApplicationObject), onlineApplication6));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An exception for any single object discards everything collected so far.
                        // The whole method then returns null, so callers must handle null as well
                        // as an empty list.
                        return null;
                    }
                }
            }

            // With no primary project the loop is skipped, and an empty list is returned rather
            // than null.
            return onlineApplications;
        }

        /// <summary>
        /// Determines whether the specified device is connected online.
        /// </summary>
        /// <param name="deviceGuid">The device GUID.</param>
        /// <returns>
        /// 	<c>true</c> if the device is connected; otherwise, <c>false</c>.
        /// </returns>
        public bool IsOnlineDeviceConnected(Guid deviceGuid)
        {
            // The device itself is checked first. A connected device answers true without reading
            // any project objects.
            IOnlineDevice onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(deviceGuid);
            bool connected = onlineDevice != null && onlineDevice.IsConnected;

            if (connected)
                return true;

            // Otherwise the ancestors are walked upwards. For example, a sub-device whose own
            // online device is not connected still counts as connected when a device further up
            // the tree is connected.
            int primaryProjectHandle = projectService.PrimaryProject.Handle;
            IMetaObjectStub moStub;
            try
            {
                moStub = SystemInstances.ObjectMgr.GetMetaObjectStub(primaryProjectHandle, deviceGuid);
            }
            catch (InvalidObjectGuidException e)
            {
                // A GUID that is not an object of the primary project is logged and reported as
                // not connected.
                Log.Error(e);
                return false;
            }

            // Climbs until an object with no parent is reached. Only ancestors whose stub type is
            // a device are queried for a connection.
            while (moStub.ParentObjectGuid != Guid.Empty)
            {
                moStub = SystemInstances.ObjectMgr.GetMetaObjectStub(
                    primaryProjectHandle, moStub.ParentObjectGuid);

                if (typeof(IDeviceObject).IsAssignableFrom(moStub.ObjectType))
                {
                    onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(moStub.ObjectGuid);
                    if (onlineDevice != null && onlineDevice.IsConnected)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Never returns null. A connected device implementing IOnlineDevice4 gives a filled
        /// OnlineDeviceInformation. Any other case, including an exception, gives one built from
        /// the GUID alone.
        /// </summary>
        public IOnlineDeviceInformation GetOnlineDeviceInformation(Guid deviceGuid)
        {
            IOnlineDevice4 onlineDevice = null;

            try
            {
                onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(deviceGuid) as IOnlineDevice4;
                if (onlineDevice != null && onlineDevice.IsConnected)
                {
                    return new OnlineDeviceInformation(deviceGuid, onlineDevice);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // catch then create empty object to return
            }

            // Fallback result for a missing, disconnected or non-IOnlineDevice4 device, and for a
            // failed lookup.
            return new OnlineDeviceInformation(deviceGuid);
        }

        /// <summary>
        ///   Select the application node in the workspace.
        /// </summary>
        /// <param name="projectHandle">The project handle.</param>
        /// <param name="objectGuid">The application object GUID.</param>
        /// <returns>The application node or null.</returns>
        ISVNode SelectApplicationNode(int projectHandle, Guid objectGuid)
        {
            // Looks the object up in the structured view of the devices folder. An object that is
            // not in that view yields no node, and the method returns null.
            IStructuredView devicesView = SystemInstances.ObjectMgr.GetStructuredView(
                projectHandle, CoDeSys.Properties.StructuredView.FOLDER_DEVICE_GUID);

            ISVNode node = devicesView.GetNode(objectGuid);

            if (node != null)
            {
                // The found node may be the application itself or a node above it.
                // GetApplicationNode searches depth-first from there and takes the first
                // application it meets.
                ISVNode applicationNode = GetApplicationNode(node);

                if (applicationNode != null)
                {
                    ISVNode[] selection = new ISVNode[] { applicationNode };
                    Domain.IProject primaryProject = projectService.PrimaryProject;
                    // Replaces the primary project's whole selection with the single application
                    // node. The command that runs afterwards in the calling method is started only
                    // after this assignment.
                    primaryProject.SelectedSVNodes = selection;

                    return applicationNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Logins the selected application.
        /// </summary>
        /// <param name="projectHandle">The project handle.</param>
        /// <param name="applicationGuid">The application GUID.</param>
        public void LoginApplication(int projectHandle, Guid applicationGuid, Action<Guid> switchToDeviceParameterWorkflowItem)
        {
            // Does nothing unless an online application exists for the GUID and is not yet logged
            // in.
            if (!CanLogin(applicationGuid))
                return;

            // The application node must be selected before the login command runs. If the node
            // cannot be found in the devices view, nothing happens.
            ISVNode nodeApp = SelectApplicationNode(projectHandle, applicationGuid);

            if (nodeApp == null)
                return;

            // The owning device is resolved before login so the delegate can hand it on. It is
            // Guid.Empty when the application has no device ancestor.
            Guid deviceGuid = GetDeviceObjectGuid(projectHandle, applicationGuid);

            // Invalid communication settings found by the login lead to the device's parameter
            // screen.
            LoginSelectedApplication(() =>
            {
                switchToDeviceParameterWorkflowItem(deviceGuid);
            });
        }

        /// <summary>
        /// Logouts the application.
        /// </summary>
        /// <param name="projectHandle">The project handle.</param>
        /// <param name="applicationGuid">The application GUID.</param>
        public void LogoutApplication(int projectHandle, Guid applicationGuid)
        {
            // Does nothing unless the application is currently logged in, and nothing if its node
            // cannot be selected.
            if (!CanLogout(applicationGuid))
                return;

            ISVNode nodeApp = SelectApplicationNode(projectHandle, applicationGuid);

            if (nodeApp == null)
                return;

            LogoutSelectedApplication();
        }

        /// <summary>
        /// Thin wrapper over the online manager's lookup. CanLogin and CanLogout both use it.
        /// </summary>
        public static IOnlineApplication GetApplication(Guid appObjectGuid)
        {
            return SystemInstances.OnlineMgr.GetApplication(appObjectGuid);
        }

        /// <summary>
        /// Determines whether the specified application can login.
        /// </summary>
        /// <param name="appObjectGuid">The application object GUID.</param>
        /// <returns>
        /// 	<c>true</c> if the specified application can login; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanLogin(Guid appObjectGuid)
        {
            // An empty GUID returns false without asking the online manager.
            if (appObjectGuid != Guid.Empty)
            {
                IOnlineApplication onlineApplication = GetApplication(appObjectGuid);

                return onlineApplication != null && !onlineApplication.IsLoggedIn;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specifed application can logout.
        /// </summary>
        /// <param name="appObjectGuid">The application object GUID.</param>
        /// <returns>
        /// 	<c>true</c> if the specified application can logout; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanLogout(Guid appObjectGuid)
        {
            // True exactly when an online application exists and is logged in. StartApplication
            // and StopApplication also use this as their guard.
            if (appObjectGuid != Guid.Empty)
            {
                IOnlineApplication onlineApplication = GetApplication(appObjectGuid);

                return onlineApplication != null && onlineApplication.IsLoggedIn;
            }

            return false;
        }

        /// <summary>
        /// Gets all applications. Returns null if no application found.
        /// </summary>
        /// <param name="bGetOnline">If set to <c>true</c> gets only the applications online,
        /// otherwise gets only the offline application.</param>
        /// <returns>The application objects.</returns>
        public static IOnlineApplication6[] GetAllApplications(bool bGetOnline)
        {
            // Returns null in three cases: when nothing matches, when there is no primary project,
            // or when any lookup throws. It never returns an empty array.
            IProject primaryProject = SystemInstances.Engine.Projects.PrimaryProject;

            ArrayList applications = new ArrayList();

            if (primaryProject != null)
            {
                Guid[] guidObjects = SystemInstances.ObjectMgr.GetAllObjects(primaryProject.Handle);

                Debug.Assert(guidObjects != null);

                foreach (Guid guidObject in guidObjects)
                {
                    try
                    {
                        IMetaObjectStub metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(primaryProject.Handle, guidObject);

                        Debug.Assert(metaObjectStub != null);


                        if (typeof(IApplicationObject).IsAssignableFrom(metaObjectStub.ObjectType))
                        {
                            IOnlineApplication6 onlineApplication = SystemInstances.OnlineMgr.GetApplication(guidObject) as IOnlineApplication6;

                            // Skips applications without an IOnlineApplication6 object and those
                            // in the wrong state. With bGetOnline true only logged-in applications
                            // remain; with false only logged-out ones.
                            if ((onlineApplication == null) ||
                                (onlineApplication.IsLoggedIn && !bGetOnline) ||
                                (!onlineApplication.IsLoggedIn && bGetOnline))
                                continue;

                            applications.Add(onlineApplication);
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            // Turns an empty match into null, as the summary states.
            if (applications.Count == 0)
                return null;

            IOnlineApplication6[] uiApplications = new IOnlineApplication6[applications.Count];

            // Copies the untyped ArrayList into a typed array. This works because only
            // IOnlineApplication6 instances are ever added.
            applications.CopyTo(uiApplications);

            return uiApplications;
        }

        /// <summary>
        /// Selects the state of the online instance path formatted as "Device.Application.POU".
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="objectGuid">The object GUID.</param>
        /// <param name="onlineState">State of the online.</param>
        /// <returns></returns>
        public static bool SelectOnlineStateFormatted(int nProjectHandle, Guid objectGuid, out OnlineState onlineState)
        {
            // The out struct is initialised field by field so that every return path leaves a
            // defined state: no application and a null path.
            onlineState.OnlineApplication = Guid.Empty;
            onlineState.InstancePath = null;

            string[] astInstancePaths;

            // The stub lookup is not guarded, so an unknown object GUID surfaces as an exception
            // from the object manager.
            IMetaObjectStub mos = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);

            // Guid.Empty as the filter means every online application that contains the object is
            // considered.
            if (CollectInstancePaths(mos, Guid.Empty, out astInstancePaths) &&
                 astInstancePaths != null && astInstancePaths.Length > 0)
            {
                // A path is stored only when exactly one instance path exists. Zero paths or
                // several ambiguous ones leave the empty state, and the method returns true on
                // every path through it.
                if (astInstancePaths.Length == 1)
                {
                    string device;
                    string applicationPath;
                    Guid appGuid;
                    // Only the GUID from the split is kept. The device and application name parts
                    // are discarded.
                    Common.SplitInstancePath(astInstancePaths[0], out device, out applicationPath, out appGuid);

                    onlineState.InstancePath = astInstancePaths[0];
                    // store the online application guid
                    onlineState.OnlineApplication = appGuid;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects the instance paths for the specified IMetaObjectStub.
        /// </summary>
        /// <param name="mos">The IMetaObjectStub.</param>
        /// <param name="onlineApplicationGuid">The online application GUID.</param>
        /// <param name="result">The result paths.</param>
        /// <returns>
        /// True, if the references are already up to date, otherwise false.
        /// </returns>
        public static bool CollectInstancePaths(IMetaObjectStub mos, Guid onlineApplicationGuid, out string[] result)
        {
            // Result paths take the form "SignatureName.InstancePath". The return value reports
            // whether any containing application is online, not whether any path was found.
            if (mos == null)
                throw new ArgumentNullException(nameof(mos));

            // -1 marks a missing primary project. That case returns false with a null result
            // before any object is read.
            int projectHandle = SystemInstances.Engine.Projects.PrimaryProject != null ? SystemInstances.Engine.Projects.PrimaryProject.Handle : -1;
            if (projectHandle < 0)
            {
                result = null;
                return false;
            }

            ArrayList applicationGuids = new ArrayList();
            // The object is read through its own project handle, while the later stub and
            // signature lookups use the primary project's handle.
            IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid);

            // Climbs from the object itself towards the root and stops at the first online
            // application object, recording its ApplicationGuid. At most one GUID is collected
            // here.
            do
            {
                if (mo.Object is IOnlineApplicationObject)
                {
                    IOnlineApplicationObject onao = (IOnlineApplicationObject)mo.Object;
                    applicationGuids.Add(onao.ApplicationGuid);
                    break;
                }

                if (mo.ParentObjectGuid == Guid.Empty)
                    break;

                mo = SystemInstances.ObjectMgr.GetObjectToRead(mo.ProjectHandle, mo.ParentObjectGuid);

            } while (mo != null);

            // An object that lies under no application falls back to every application object in
            // the primary project. GetAllAppObjectGuids clears the list first.
            if (applicationGuids.Count == 0)
                GetAllAppObjectGuids(projectHandle, applicationGuids);

            // Iterates backwards so that RemoveAt does not shift elements that have not been
            // visited yet.
            for (int nApp = applicationGuids.Count - 1; nApp >= 0; nApp--)
            {
                if (IsApplicationOnline((Guid)applicationGuids[nApp]) == false)
                {
                    applicationGuids.RemoveAt(nApp);
                }
            }


            StringCollection sc = new StringCollection();

            foreach (Guid appGuid in applicationGuids)
            {
                // When a specific application GUID is given, every other application is skipped.
                // Such applications still count towards the return value computed at the end.
                if (onlineApplicationGuid != Guid.Empty && onlineApplicationGuid != appGuid)
                {
                    continue;
                }

                IMetaObjectStub appMos = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, appGuid);

                Debug.Assert(appMos != null);

                // The prefix comes from GetSignatureName; for an application this is
                // "Device.Application".
                string signatureName = GetSignatureName(appMos);
                // Without an available reference context no signature is looked up, so the
                // application contributes no paths even though it is online.
                ICompileContext comcon = ((ILanguageModelManager2)SystemInstances.LanguageModelMgr).GetReferenceContextIfAvailable(appGuid);
                ISignature sig = comcon != null ? FindSignature(comcon, mos) : null;

                if (sig != null)
                {
                    IVariable[] invarInputs = null;
                    ISignature[] sigOutputs = null;
                    string[] instancePaths = comcon.InstancePaths(sig, ref invarInputs, ref sigOutputs);
                    if (instancePaths != null)
                    {
                        foreach (string instancePath in instancePaths)
                        {
                            // For example, prefix "Dev.App" and instance path "PLC_PRG.fbA" give
                            // "Dev.App.PLC_PRG.fbA".
                            string toAdd = string.Format("{0}.{1}", signatureName, instancePath);
                            sc.Add(toAdd);
                        }
                    }
                }
            }

            result = new string[sc.Count];
            sc.CopyTo(result, 0);

            // Can be true with an empty result, for instance when the signature or the instance
            // paths are missing for every online application.
            return applicationGuids.Count > 0;
        }

        /// <summary>
        /// Determines whether the specified application is online.
        /// </summary>
        /// <param name="appObjectGuid">The application object GUID.</param>
        /// <returns>
        /// 	<c>true</c> if the specified application object GUID is online; otherwise, <c>false</c>.
        /// </returns>
        static bool IsApplicationOnline(Guid appObjectGuid)
        {
            // Any exception from the lookup is swallowed and treated as offline.
            try
            {
                IOnlineApplication onlineApplication = SystemInstances.OnlineMgr.GetApplication(appObjectGuid);

                return onlineApplication != null && onlineApplication.IsLoggedIn;
            }
            catch // In some rare circumstances applications are identified
            {     // by device guids and GetApplication causes an exception.
            }

            return false;
        }

        /// <summary>
        /// Gets all application object GUID into a collection. The collection will be cleared before use.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="collToFill">The collection to fill.</param>
        static void GetAllAppObjectGuids(int nProjectHandle, ArrayList collToFill)
        {
            // The collection is cleared and then filled with the GUID of every object whose stub
            // type is an application, in the order GetAllObjects returns them.
            if (collToFill == null)
                throw new ArgumentNullException(nameof(collToFill));

            collToFill.Clear();

            Guid[] objectGuids = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle);

            foreach (Guid guid in objectGuids)
            {
                IMetaObjectStub mos = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);

                if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
                {
                    collToFill.Add(guid);
                }
            }
        }


        /// <summary>
        /// Gets the signature name.
        /// </summary>
        public static string GetSignatureName(IMetaObjectStub mos)
        {
            // Starts from the compiled signature's original name and falls back to the stub name.
            // It then prefixes the owning device for an application, or the chain of intermediate
            // parents for other objects.
            Debug.Assert(mos != null);

            string signatureName = GetSignatureNameByObjectGuid(mos.ProjectHandle, mos.ObjectGuid);

            if (signatureName == null)
            {
                signatureName = mos.Name;
            }

            StringBuilder sb = new StringBuilder(signatureName);

            if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
            {
                // Resolves the nearest device above the application. Its name is prepended, so
                // application "App" under device "PLC" gives "PLC.App".
                Guid parentDeviceObjectGuid = GetDeviceObjectGuid(mos.ProjectHandle, mos.ObjectGuid);
                IMetaObjectStub dos = SystemInstances.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, parentDeviceObjectGuid);

                Debug.Assert(dos != null);
                sb.Insert(0, dos.Name + ".");
            }
            else
            {
                // For a non-application object, parent names are prepended until a device or
                // application is reached; that boundary object itself is not included. For
                // example, POU "Calc" in folder "Lib" under an application gives "Lib.Calc".
                while (mos.ParentObjectGuid != Guid.Empty)
                {
                    mos = SystemInstances.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, mos.ParentObjectGuid);

                    Debug.Assert(mos != null);

                    if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType) ||
                        typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
                    {
                        break;
                    }
                    sb.Insert(0, mos.Name + ".");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the signature name by object GUID.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="gdObject">The GUID object.</param>
        /// <returns></returns>
        static string GetSignatureNameByObjectGuid(int nProjectHandle, Guid gdObject)
        {
            // Searches every precompile context. A context matches when its LibraryPath equals the
            // project's Id, or, for the primary project, when its LibraryPath is empty. The first
            // signature found for the object supplies OrgName.
            IProject project = SystemInstances.Engine.Projects.GetProjectByHandle(nProjectHandle);

            if (project != null)
            {
                IPreCompileContext[] ipcc = SystemInstances.LanguageModelMgr.AllPreCompileContexts(true, true);

                foreach (IPreCompileContext p in ipcc)
                {
                    if (p.LibraryPath == project.Id ||
                        project.Handle == SystemInstances.Engine.Projects.PrimaryProject.Handle && p.LibraryPath == "")
                    {
                        ISignature sig = ((ICompileContextCommon)p).GetSignature(gdObject);
                        if (sig != null)
                        {
                            return sig.OrgName;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the parent device object GUID for an application.
        /// </summary>
        /// <param name="nProjectHandle">The project handle.</param>
        /// <param name="appObjectGuid">The app object GUID.</param>
        /// <returns></returns>
        static Guid GetDeviceObjectGuid(int nProjectHandle, Guid appObjectGuid)
        {
            // Returns the nearest ancestor whose stub type is a device. The starting object itself
            // is never returned, and Guid.Empty means no device lies above it.
            IMetaObjectStub mos = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, appObjectGuid);

            Debug.Assert(mos != null);

            while (mos.ParentObjectGuid != Guid.Empty)
            {
                mos = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, mos.ParentObjectGuid);

                Debug.Assert(mos != null);

                if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType))
                    return mos.ObjectGuid;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Finds the signature.
        /// </summary>
        /// <param name="comcon">The ICompileContext.</param>
        /// <param name="mos">The IMetaObjectStub.</param>
        /// <returns></returns>
        static ISignature FindSignature(ICompileContext comcon, IMetaObjectStub mos)
        {
            // First asks the compile context for a signature of the object itself. Failing that,
            // it looks among the sub-signatures of the parent, provided the parent has its own
            // signature.
            Debug.Assert(comcon != null);
            Debug.Assert(mos != null);

            ISignature result = ((ICompileContextCommon)comcon).GetSignature(mos.ObjectGuid);

            if (result != null)
            {
                return result;
            }

            // Both the non-empty parent GUID and the parent's own signature are required before
            // its sub-signatures are scanned.
            if (mos.ParentObjectGuid != Guid.Empty && ((ICompileContextCommon)comcon).GetSignature(mos.ParentObjectGuid) != null)
            {
                ISignature[] subSigs = ((ICompileContextCommon)comcon).GetSubSignatures(mos.ParentObjectGuid);

                if (subSigs != null)
                {
                    foreach (ISignature sig in subSigs)
                    {
                        // Sub-signatures are matched by object GUID, and the first match is
                        // returned.
                        if (sig.ObjectGuid == mos.ObjectGuid)
                            return sig;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the application node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>The application node or null.</returns>
        private ISVNode GetApplicationNode(ISVNode node)
        {
            // Depth-first, pre-order search: the node itself wins over its children, and earlier
            // children win over later ones.
            if (typeof(IApplicationObject).IsAssignableFrom(node.ObjectType))
            {
                return node;
            }

            foreach (ISVNode child in node.Children)
            {
                ISVNode applicationNode = GetApplicationNode(child);
                if (applicationNode != null)
                    return applicationNode;
            }

            return null;
        }

        /// <summary>
        ///   Login the selected application.
        /// </summary>
        private void LoginSelectedApplication(System.Action invalidCommunicationSettingsDelegate)
        {
            // The busy flag is raised before anything else, and the finally block always clears it
            // again.
            this.lengthyOperationModel.IsActive = true;

            Guid loginGuid = new Guid("{d796bf41-64f2-400d-bff7-6ac496ba2ffc}");

            // When the engine lacks IEngine2 or the message service lacks IMessageService4, no
            // watcher is installed, but the login command still runs.
            IEngine2 engine = SystemInstances.Engine as IEngine2;
            IMessageService4 msgSvc = SystemInstances.Engine.MessageService as IMessageService4;

            try
            {
                // While the login runs, its prompt about invalid communication settings is
                // watched for and hands over to the delegate.
                if (engine != null && msgSvc != null)
                    engine.SetMessageService(new MessageServiceWatchForCommunicationSetting(msgSvc, invalidCommunicationSettingsDelegate));

                ICommandManager cmdMngr = SystemInstances.Engine.CommandManager;

                // If the command manager does not implement ICommandManager2, no login happens and
                // nothing is reported.
                if (cmdMngr != null && cmdMngr is ICommandManager2)
                {
                    (cmdMngr as ICommandManager2).ExecuteCommand(loginGuid, new string[] { });
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the user is not prompted.
                Log.Error(e.Message);
            }
            finally
            {
                // The message service captured before the login command is restored afterwards, so
                // the watching service does not outlive it.
                if (engine != null)
                    engine.SetMessageService(msgSvc);

                this.lengthyOperationModel.IsActive = false;
            }
        }

        /// <summary>
        /// Logout the selected application.
        /// </summary>
        private void LogoutSelectedApplication()
        {
            // The command is created from the instance factory with the newest-version constraint
            // and run with no arguments. Failures are not caught here and reach the caller of
            // LogoutApplication.
            Guid logoutGuid = new Guid("{ad6955d2-2713-4828-9d6c-1c0cf20abdbe}");
            ICommand standardCommand = (ICommand) ComponentManager.Singleton.InstanceFactory.CreateInstance(
                logoutGuid, new NewestVersionConstraint());
            standardCommand.ExecuteBatch(new string[] { });
        }

        /// <summary>
        /// Gets all online applications.
        /// </summary>
        /// <returns> List of all online applications.</returns>
        public List<OnlineApplication> GetOnlineApplicationsTestVersion()
        {
            // Uses its own online manager instance created through the component manager, not
            // SystemInstances.OnlineMgr.
            Guid guid = new Guid("3e3236f8-9606-4f4d-83c9-7ef6c7feb81e");
            ComponentManager componentManager = ComponentManager.Singleton;
            IOnlineManager onlineManager = (IOnlineManager) componentManager.CreateInstance(guid);

            IGateway[] oGateways = onlineManager.GetGateways();

            Domain.IProject primaryProject = this.projectService.PrimaryProject;
            List<OnlineApplication> allApplications = new List<OnlineApplication>();
            IStructuredView structuredView = SystemInstances.ObjectMgr.GetStructuredView(primaryProject.Handle,
                                                                                         CoDeSys.Properties.
                                                                                             StructuredView.
                                                                                             FOLDER_DEVICE_GUID);

            // A FIFO queue, so the devices view is walked breadth-first: all root nodes first,
            // then their children level by level.
            Queue<ISVNode> stack = new Queue<ISVNode>();

            foreach (ISVNode node in structuredView.Children)
            {
                stack.Enqueue(node);
            }

            while (stack.Count > 0)
            {
                ISVNode node = stack.Dequeue();
                foreach (ISVNode childNode in node.Children)
                {
                    stack.Enqueue(childNode);
                }

                // Every application node is added, whatever GetApplication returns for it. This
                // differs from GetAllOnlineApplications, which skips applications without an
                // IOnlineApplication6 object.
                if (typeof (IApplicationObject).IsAssignableFrom(node.ObjectType))
                {
                    // PLC Application.
                    IOnlineApplication onlineApp = onlineManager.GetApplication(node.ObjectGuid);

                    allApplications.Add(new OnlineApplication(node.GetObjectToRead().Object as IApplicationObject, onlineApp));
                }
            }

            return allApplications;
        }

        /// <summary>
        /// The device GUID, as a string, is the command's only batch argument. Failures are logged
        /// and written to the debug output but not rethrown.
        /// </summary>
        public void ConnectDevice(Guid deviceGuid)
        {
            Guid connectGuid = new Guid("{f112e292-5944-49c0-bf7f-e67658573eb9}");
            ICommand standardCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(connectGuid, new NewestVersionConstraint());
            try
            {
                standardCommand.ExecuteBatch(new string[] { deviceGuid.ToString() });
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Logs in without selecting a node first, so the command acts on whatever the engine
        /// treats as active. ApplicationException is shown to the user; other exceptions are only
        /// logged.
        /// </summary>
        public void LoginActiveApplication()
        {
            Guid loginGuid = new Guid("{c7a2dcea-d175-45b1-a85b-4d589bcdbcbe}");

            try
            {
                ICommandManager cmdMngr = SystemInstances.Engine.CommandManager;

                if (cmdMngr != null && cmdMngr is ICommandManager2)
                {
                    (cmdMngr as ICommandManager2).ExecuteCommand(loginGuid, new string[] { });
                }
            }
            catch (ApplicationException ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }
        }

        /// <summary>
        /// A null argument set from CreateBatchArguments ends the call quietly. Only
        /// ApplicationException is caught; other exceptions reach the caller, and the busy flag is
        /// not touched.
        /// </summary>
        public void DownloadAll()
        {
            Guid downloadCommand = new Guid("{FFEF079B-F66E-4770-A004-6E60ABBBE425}");

            ICommand standardCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(downloadCommand, new NewestVersionConstraint());

            try
            {
                string[] commandArguments = ((IStandardCommand)standardCommand).CreateBatchArguments();
                if (commandArguments == null)
                    return;

                standardCommand.ExecuteBatch(commandArguments);
            }
            catch (ApplicationException ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
        }


        /// <summary>
        /// The busy flag wraps the whole call and is cleared in finally, including after the early
        /// return when the command manager supplies no arguments.
        /// </summary>
        public void MultipleDownload()
        {
            Guid downloadCommand = new Guid("{fe09b175-5f71-413a-b5ed-253520184b64}");

            this.lengthyOperationModel.IsActive = true;

            try
            {
                ICommandManager cmdMngr = SystemInstances.Engine.CommandManager;

                if (cmdMngr != null && cmdMngr is ICommandManager3)
                {
                    // The default batch arguments come from the command manager. The second
                    // parameter is passed as false.
                    string[] commandArguments = (cmdMngr as ICommandManager3).CreateStandardCommandBatchArguments(downloadCommand, false);
                    if (commandArguments == null)
                        return;
                    (cmdMngr as ICommandManager3).ExecuteCommand(downloadCommand, commandArguments);
                }
            }
            catch (ApplicationException ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }
            finally
            {
                this.lengthyOperationModel.IsActive = false;
            }
        }

        /// <summary>
        /// False when the command manager lacks ICommandManager3 or when the query throws. The
        /// command GUID must stay the same as the one in SourceDownload.
        /// </summary>
        public bool SourceDownloadEnabled()
        {
            Guid downloadCommand = new Guid("{42545c70-5715-41de-b98d-cc3fec79f536}");

            try
            {
                ICommandManager cmdMngr = SystemInstances.Engine.CommandManager;

                if (cmdMngr != null && cmdMngr is ICommandManager3)
                {
                    return (cmdMngr as ICommandManager3).GetCommandEnabled(downloadCommand);
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Same shape as MultipleDownload, but it runs the command whose enabled state
        /// SourceDownloadEnabled reports.
        /// </summary>
        public void SourceDownload()
        {
            Guid downloadCommand = new Guid("{42545c70-5715-41de-b98d-cc3fec79f536}");

            this.lengthyOperationModel.IsActive = true;

            try
            {
                ICommandManager cmdMngr = SystemInstances.Engine.CommandManager;

                if (cmdMngr != null && cmdMngr is ICommandManager3)
                {
                    string[] commandArguments = (cmdMngr as ICommandManager3).CreateStandardCommandBatchArguments(downloadCommand, false);
                    if (commandArguments == null)
                        return;
                    (cmdMngr as ICommandManager3).ExecuteCommand(downloadCommand, commandArguments);
                }
            }
            catch (ApplicationException ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }
            finally
            {
                this.lengthyOperationModel.IsActive = false;
            }
        }

        /// <summary>
        /// The hard cast throws InvalidCastException if the created component does not implement
        /// IOptionEditor.
        /// </summary>
        public IOptionEditor CreateSourceDownloadOptionEditor()
        {
            Guid sourceDownloadOptionEditorGuid = new Guid("{C35CA7DD-84A8-4ecc-A972-F1C8D070A075}");
            object instance = ComponentManager.Singleton.CreateInstance(sourceDownloadOptionEditorGuid);

            IOptionEditor instanceDownload = (IOptionEditor)instance;
            return instanceDownload;
        }

        /// <summary>
        /// The flag is raised inside the outer try, so the finally block also clears it when
        /// creating the command throws. Exceptions other than the two caught types reach the caller
        /// after the flag is reset.
        /// </summary>
        public void SourceUpload()
        {
            try
            {
                this.lengthyOperationModel.IsActive = true;

                Guid uploadCommand = new Guid("{5637cd44-cb3d-4f7c-ba9a-80e81482cd7b}");

                ICommand standardCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(uploadCommand, new NewestVersionConstraint());

                try
                {
                    // A null result from CreateBatchArguments returns through the outer finally,
                    // which still clears the busy flag.
                    string[] commandArguments = ((IStandardCommand)standardCommand).CreateBatchArguments();
                    if (commandArguments == null)
                        return;

                    standardCommand.ExecuteBatch(commandArguments);
                }
                catch (OnlineManagerException ex)
                {
                    Log.Error(ex);
                    UserMessage.PromptError(ex.Message);
                }
                catch (ApplicationException ex)
                {
                    Log.Error(ex);
                    UserMessage.PromptError(ex.Message);
                }
            }
            finally
            {
                this.lengthyOperationModel.IsActive = false;
            }
        }

        /// <summary>
        /// Starting requires the application to be logged in, which is why the logout check is
        /// reused. Selection has to succeed before the command runs.
        /// </summary>
        public void StartApplication(int projectHandle, Guid applicationGuid)
        {
            if (!CanLogout(applicationGuid))
                return;

            ISVNode nodeApp = SelectApplicationNode(projectHandle, applicationGuid);

            if (nodeApp == null)
                return;

            StartSelectedApplication();
        }

        /// <summary>
        /// Same guards as StartApplication: the application must be logged in and its node
        /// selectable.
        /// </summary>
        public void StopApplication(int projectHandle, Guid applicationGuid)
        {
            if (!CanLogout(applicationGuid))
                return;

            ISVNode nodeApp = SelectApplicationNode(projectHandle, applicationGuid);

            if (nodeApp == null)
                return;

            StopSelectedApplication();
        }

        /// <summary>
        /// A missing or non-int timing value counts as on-demand only. Otherwise only the stored
        /// value 4 returns true.
        /// </summary>
        public bool AllowsSourceDownloadOnlyOnDemand()
        {
            IOptionKey downloadOptionKey = SystemInstances.OptionStorage.GetRootKey(OptionRoot.Current).CreateSubKey(SOURCEDOWNLOAD_SUB_KEY);

            if (!downloadOptionKey.HasValue(SOURCEDOWNLOAD_TIMING, typeof(int)))
                return true;

            return ((int)downloadOptionKey[SOURCEDOWNLOAD_TIMING]) == 4; //  4: On demand only
        }

        /// <summary>
        /// Guid.Empty when no device is stored, or when the stored value is not a Guid.
        /// </summary>
        public Guid GetSourceDownloadDevice()
        {
            IOptionKey downloadOptionKey = SystemInstances.OptionStorage.GetRootKey(OptionRoot.Current).CreateSubKey(SOURCEDOWNLOAD_SUB_KEY);

            if (downloadOptionKey.HasValue(SOURCEDOWNLOAD_DEVICE, typeof(Guid)))
                return (Guid)downloadOptionKey[SOURCEDOWNLOAD_DEVICE];

            return Guid.Empty;
        }

        /// <summary>
        /// Runs with the command's own default arguments and skips the run when there are none.
        /// Exceptions are not caught and reach the caller.
        /// </summary>
        private void StartSelectedApplication()
        {
            Guid startCommand = new Guid("{a8c25d44-4b83-4d05-8bcb-574e64eae4a1}");

            ICommand standardCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(startCommand, new NewestVersionConstraint());
            string[] commandArguments = ((IStandardCommand)standardCommand).CreateBatchArguments();

            if (commandArguments != null)
            {
                standardCommand.ExecuteBatch(commandArguments);
            }
        }

        /// <summary>
        /// Same pattern as StartSelectedApplication, for the stop command.
        /// </summary>
        private void StopSelectedApplication()
        {
            Guid stopCommand = new Guid("{d8ee4c28-e09b-4ace-ad55-600a8a3c906f}");

            ICommand standardCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(stopCommand, new NewestVersionConstraint());
            string[] commandArguments = ((IStandardCommand)standardCommand).CreateBatchArguments();

            if (commandArguments != null)
            {
                standardCommand.ExecuteBatch(commandArguments);
            }
        }

        /// <summary>
        /// The command's default arguments must be exactly two entries. They are overwritten in the
        /// order client file first, then device file; any other count returns without running.
        /// </summary>
        public void FileTransferDownload(string filenameDevice, string filenameClient)
        {
            Guid downloadCommand = new Guid("{ede62c94-9e06-4d0e-b713-01c9c66351eb}");

            ICommand standardCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(downloadCommand, new NewestVersionConstraint());

            try
            {
                string[] commandArguments = ((IStandardCommand)standardCommand).CreateBatchArguments();

                if (commandArguments == null || commandArguments.Length != 2)
                    return;

                commandArguments[0] = filenameClient;
                commandArguments[1] = filenameDevice;

                standardCommand.ExecuteBatch(commandArguments);
            }
            catch (ApplicationException ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same argument order as FileTransferDownload, client file first and device file
        /// second, even though the transfer runs the other way.
        /// </summary>
        public void FileTransferUpload(string filenameDevice, string filenameClient)
        {
            Guid uploadCommand = new Guid("{b099ed07-d6d3-4e2b-aed2-bf15b59c2f35}");

            ICommand standardCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(uploadCommand, new NewestVersionConstraint());

            try
            {
                string[] commandArguments = ((IStandardCommand)standardCommand).CreateBatchArguments();

                if (commandArguments == null || commandArguments.Length != 2)
                    return;

                commandArguments[0] = filenameClient;
                commandArguments[1] = filenameDevice;

                standardCommand.ExecuteBatch(commandArguments);
            }
            catch (ApplicationException ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
        }

        /// <summary>
        /// Returns without calling the callback when the device does not implement IOnlineDevice2.
        /// Every failure after that is logged and rethrown as ApplicationException with the cause
        /// kept as the inner exception.
        /// </summary>
        public void CopyFileFromClientToDevice(Guid deviceGuid, string filenameDevice, string filenameClient, AsyncCallback callback)
        {
            IOnlineDevice2 onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(deviceGuid) as IOnlineDevice2;

            if (onlineDevice == null)
                return;

            Stream inputStream = null;
            bool closeInCallback = false;

            try
            {
                // FileMode.Open requires the client file to exist. A missing file throws and ends
                // up wrapped in the ApplicationException.
                inputStream = new FileStream(filenameClient, FileMode.Open);

                IFileDownload fileDownload = onlineDevice.CreateFileDownload(inputStream, filenameDevice);

                // The completion callback closes the stream only when the download finished
                // asynchronously. A synchronous completion is handled below, and the finally block
                // closes the stream.
                IAsyncResult result = fileDownload.BeginDownload(true, ar =>
                {
                    if (!ar.CompletedSynchronously)
                    {
                        inputStream.Close();
                    }
                    if (callback != null)
                    {
                        callback(ar);
                    }
                }, null);
                // Records who owns closing the stream. Only an asynchronous download leaves it
                // open after this method returns.
                closeInCallback = !result.CompletedSynchronously;

                if (result.CompletedSynchronously)
                {
                    // On synchronous completion the caller's callback is invoked here directly
                    // with the begin result.
                    callback(result);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw new ApplicationException("File download failed.", ex);
            }
            finally
            {
                // The input stream is closed in finally, unless the download was started
                // asynchronously, in which case the download callback closes it.
                if (inputStream != null && !closeInCallback)
                {
                    inputStream.Close();
                }
            }
        }

        public void CopyFileFromDeviceToClient(Guid deviceGuid, string filenameDevice, string filenameClient)
        {
            IOnlineDevice2 onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(deviceGuid) as IOnlineDevice2;

            if (onlineDevice == null)
                return;

            // The client file is created, or truncated, before the device is asked for anything.
            // So a missing upload still leaves an empty file behind.
            Stream outputStream = new FileStream(filenameClient, FileMode.Create);

            // A fresh abortable operation is started before the busy flag is raised, so an earlier
            // abort request does not cancel this upload.
            this.lengthyOperationModel.StartNewAbortable();
            this.lengthyOperationModel.IsActive = true;
            try
            {
                // If the created upload does not implement IFileUpload2, the method returns early;
                // the finally block still closes the stream and resets the model.
                IFileUpload2 fileUpload = onlineDevice.CreateFileUpload(outputStream, filenameDevice) as IFileUpload2;

                if (fileUpload == null)
                    return;

                // No callback is passed; completion is found by polling IsCompleted in the loop
                // below.
                IAsyncResult result = fileUpload.BeginUpload(true, null, null);

                try
                {
                    // Holds the byte count at the previous poll, so progress is reported as
                    // increments. For example, polls at 1000 and 2500 bytes report 1000 and then
                    // 1500.
                    long oldValue = 0;
                    while (!result.IsCompleted)
                    {
                        UploadProgress uploadProgress = default(UploadProgress);
                        long totalSize = 0, writtenSoFar = 0;

                        fileUpload.GetProgress(result, ref uploadProgress, ref writtenSoFar, ref totalSize);

                        switch (uploadProgress)
                        {
                            case UploadProgress.InitializeUpload:
                                this.lengthyOperationModel.ShowProgress("Initialize", 0);
                                break;
                            case UploadProgress.Upload:
                                // The increment is cast to int, which assumes a single poll step
                                // stays within int range.
                                this.lengthyOperationModel.ShowProgress("Upload", (int)(writtenSoFar - oldValue));
                                oldValue = writtenSoFar;
                                break;
                            case UploadProgress.FinishUpload:
                                this.lengthyOperationModel.ShowProgress("Finish", 0);
                                break;
                        }
                        // An abort request only asks for cancellation. The loop keeps polling
                        // until the upload reports completion.
                        if (this.lengthyOperationModel.Aborting)
                            fileUpload.CancelUpload(result);
                    }

                    // Collects the upload's outcome. A failed or cancelled transfer that throws
                    // here lands in the catch below.
                    fileUpload.EndUpload(result);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    // A failure during the transfer removes the client file and is reported
                    // with its own message; the caller then finds no archive to extract.
                    outputStream.Close();
                    // The stream is closed before the delete so the file is no longer held open.
                    File.Delete(filenameClient);
                    UserMessage.Error(ex.Message);
                }
            }
            finally
            {
                // Runs on every exit, including the early return. Closing the output stream again
                // after the catch is harmless because closing an already closed FileStream does
                // nothing.
                this.lengthyOperationModel.Finish();
                this.lengthyOperationModel.IsActive = false;
                outputStream.Close();
            }
        }

        /// <summary>
        /// Opens the archive twice: once to list its contents, then again to extract what the user
        /// chose. The out path stays empty when the dialog is cancelled or any step fails.
        /// </summary>
        public void ExtractFromArchive(string filenameArchive, out string stProjectFilePath)
        {
            Stream archiveStream = null;
            stProjectFilePath = string.Empty;

            try
            {
                IProjectArchiveService projectArchiveService =
                    (IProjectArchiveService)
                    ComponentManager.Singleton.CreateInstance(new Guid("{F23B52AD-F5EC-4785-BC13-F1FB7F998DB5}"));

                // The braces that follow only form a nested block for local variables and have no
                // effect on when the stream closes.
                archiveStream = new FileStream(filenameArchive, FileMode.Open);
                {
                    string stOriginalProjectFilePath;

                    IEnumerable<IProjectArchiveItem> projectArchiveItems;
                    IEnumerable<string> devices;
                    string stArchiveMainPath;

                    projectArchiveService.LoadArchiveFile(archiveStream, out stOriginalProjectFilePath, out projectArchiveItems, out devices, out stArchiveMainPath);

                    // Closed before the modal dialog, so the archive file is not held open while
                    // the user decides. The null assignment keeps the finally block from closing
                    // it a second time.
                    archiveStream.Close();
                    archiveStream = null;

                    IEnumerable<IProjectArchiveItem> archiveItemsToExtract = null;
                    IDictionary<string, string> deviceMappingToExtract = null;

                    // The dialog is owned by the main frame form. It fills the target project
                    // path, the items to extract and the device mapping through ref parameters.
                    if (projectArchiveService.SelectArchiveContentsToExtract(
                            SystemInstances.Engine.Frame.Form, stOriginalProjectFilePath, projectArchiveItems, devices,
                            stArchiveMainPath, ref stProjectFilePath, ref archiveItemsToExtract,
                            ref deviceMappingToExtract)
                            == DialogResult.OK)
                    {
                        archiveStream = new FileStream(filenameArchive, FileMode.Open);

                        projectArchiveService.ExtractArchiveFile(
                            archiveStream, stProjectFilePath, archiveItemsToExtract, deviceMappingToExtract,
                            new ExtractProjectArchiveNotifyHandler());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A failure after the dialog resets the path, so callers see an empty string
                // rather than a project that may be incomplete.
                stProjectFilePath = string.Empty;
            }
            finally
            {
                // Closes the second stream, opened for extraction, when it is still open.
                if (archiveStream != null)
                {
                    archiveStream.Close();
                }
            }
        }

        /// <summary>
        /// Gives "ObjectName (DeviceInfoName)", for example "PLC1 (SomeDevice)". A negative handle
        /// or a missing object falls back to the GUID's string form. The cast requires the object
        /// to be a device.
        /// </summary>
        public string GetDeviceName(int projectHandle, Guid deviceObjectGuid)
        {
            if (projectHandle >= 0 && SystemInstances.ObjectMgr.ExistsObject(projectHandle, deviceObjectGuid))
            {
                IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, deviceObjectGuid);
                IDeviceObject deviceObject = (IDeviceObject)metaObject.Object;

                return string.Format("{0} ({1})", metaObject.Name, deviceObject.DeviceInfo.Name);
            }

            return deviceObjectGuid.ToString();
        }

        /// <summary>
        /// An application is up to date when the language model says so and, if it has a parent
        /// application with a non-empty precompile context, that parent is up to date too. The
        /// check repeats recursively up the chain. bOnlineChangePossible keeps the value written by
        /// the last call that ran.
        /// </summary>
        public bool IsUpToDate(Guid appObjectGuid, out bool bOnlineChangePossible)
        {
            if (!SystemInstances.LanguageModelMgr.IsUpToDate(appObjectGuid, out bOnlineChangePossible))
                return false;

            // Despite its name, the helper returns the application's ParentApplicationGuid;
            // Guid.Empty ends the check as up to date.
            Guid deviceObjectGuid = GetParentObjectGuid(appObjectGuid);

            if (deviceObjectGuid == Guid.Empty)
                return true;

            IPreCompileContext ppc = SystemInstances.LanguageModelMgr.GetPrecompileContext(deviceObjectGuid);

            if (ppc != null && ppc.IsEmpty() == false)
            {
                return IsUpToDate(deviceObjectGuid, out bOnlineChangePossible);
            }

            return true;
        }

        /// <summary>
        /// Returns Guid.Empty for an empty input, a missing primary project, an object that is not
        /// an online application object, or any exception.
        /// </summary>
        internal static Guid GetParentObjectGuid(Guid appObjectGuid)
        {
            try
            {
                if (appObjectGuid != Guid.Empty)
                {
                    IProject primaryProject = SystemInstances.Engine.Projects.PrimaryProject;
                    if (primaryProject != null)
                    {
                        IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(primaryProject.Handle, appObjectGuid);
                        Debug.Assert(metaObject != null);

                        IOnlineApplicationObject oao = metaObject.Object as IOnlineApplicationObject;
                        if (oao == null)
                            return Guid.Empty;

                        return oao.ParentApplicationGuid;
                    }
                }
                return Guid.Empty;
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Asks the user before acting; declining returns false. An already stopped service returns
        /// true. If another process with this process's name is running, or the service cannot be
        /// stopped, it returns true without stopping anything.
        /// </summary>
        public bool StopGateway()
        {
            string thisProcess = Process.GetCurrentProcess().ProcessName;

            ServiceController gatewayService = new ServiceController(GardeNor.Frame.Plugin.Properties.Settings.Default.GatewayService);

            // The localised question text receives the service name as its only format argument.
            var result = UserMessage.PromptWithCancel(string.Format(new Loc("Commissioning:OnlineService_Stop_Gateway_Question").Text, gatewayService.ServiceName));

            if (result != PromptResult.OK)
            {
                return false;
            }

            if (gatewayService.Status == ServiceControllerStatus.Stopped)
                return true;

            try
            {
                // Stops the service only when exactly one process with this name exists and the
                // service accepts stop requests.
                if (Process.GetProcessesByName(thisProcess).Length == 1 && gatewayService.CanStop)
                {
                    gatewayService.Stop();
                    // Waits at most five seconds. WaitForStatus throws a timeout exception when
                    // the service has not stopped by then, and the catch below turns that into
                    // false.
                    gatewayService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 5));
                    // Refresh rereads the status, because ServiceController otherwise reports the
                    // value it cached earlier.
                    gatewayService.Refresh();
                    // The info message is shown for Stopped and StopPending, but the method
                    // returns true only for Stopped.
                    if (gatewayService.Status == ServiceControllerStatus.Stopped || gatewayService.Status == ServiceControllerStatus.StopPending)
                    {
                        UserMessage.Info(string.Format(new Loc("Commissioning:OnlineService_Stopped_Gateway_Info").Text, gatewayService.ServiceName));
                    }

                    return gatewayService.Status == ServiceControllerStatus.Stopped;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exeption catched in StopGateway.", ex);
                return false;
            }
        }

        /// <summary>
        /// Compares all plc applictions in the current project with the online
        /// applications. The result is an empty list if all applications have
        /// the same version. Otherwise, hints to the user are returned.
        /// </summary>
        /// <returns>Hints or an empty list.</returns>
        public List<string> CheckAllApplictionVersion()
        {
            // Reads the primary project's handle directly, so it needs an open primary project.
            ArrayList projectAppsGuid = new ArrayList();

            GetAllAppObjectGuids(SystemInstances.Engine.Projects.PrimaryProject.Handle, projectAppsGuid);
            List<string> sbWarning = new List<string>();

            // Each online application is compared against the project's application GUIDs.
            // Matching applications are checked for the same download context; applications not in
            // the project are always reported.
            List<OnlineApplication> onlineApplications = GetAllOnlineApplications();
            // GetAllOnlineApplications returns null when any object lookup throws, so an empty
            // list is used then.
            foreach (OnlineApplication app in onlineApplications ?? new List<OnlineApplication>())
            {
                // ArrayList.Contains compares with Equals, so a boxed Guid matches an equal Guid
                // value.
                if (projectAppsGuid.Contains(app.ApplicationGuid))
                {
                    bool isSameApplication = HasSameDownloadContext(app.GetOnlineApplication());
                    if (isSameApplication == false)
                    {
                        sbWarning.Add(
                            string.Format("{0} : version on device is not the same. State on Device: {1}.", app.Name,
                                          app.ApplicationStateText));
                    }
                }
                else
                {
                    sbWarning.Add(
                        string.Format("{0} : Not part of the current project, but exists on device with state: {1}.",
                                      app.Name, app.ApplicationStateText));
                }
            }
            return sbWarning;
        }

        /// <summary>
        /// Check the application version for given online application
        /// returns if the application is the same as the expected one else returns
        /// false.
        /// </summary>
        /// <param name="app"> Online application to check.</param>
        /// <returns>If the application is the same.</returns>
        private bool HasSameDownloadContext(IOnlineApplication app)
        {
            // True only when the online code id and the expected code id are both non-empty and
            // equal, the data ids are equal, and IsUpToDate holds. For example, equal code ids
            // with differing data ids give false.
            Guid onlineAppCodeId = app.CodeId;
            Guid onlineAppDataId = app.DataId;

            Guid expectedCodeId = Guid.Empty;
            Guid expectedDataId = Guid.Empty;

            // The expected ids start as Guid.Empty and stay empty if the language model does not
            // set them, which makes the comparison fail.
            SystemInstances.LanguageModelMgr.GetDownloadIds(app.ApplicationGuid, ref expectedCodeId, ref expectedDataId);
            bool hasToDownloadChange;
            bool upToDate = IsUpToDate(app.ApplicationGuid, out hasToDownloadChange);
            return !(onlineAppCodeId.Equals(Guid.Empty) || expectedCodeId.Equals(Guid.Empty) || !onlineAppCodeId.Equals(expectedCodeId)
                    || !onlineAppDataId.Equals(expectedDataId)) && upToDate;
        }

        /// <summary>
        /// True when the active application's device is online as an IOnlineDevice3 and can create
        /// a directory function service. The service is created only to test for it and is then
        /// discarded.
        /// </summary>
        public bool ActiveDeviceHasFileSystem(IProject primaryProject)
        {
            if (primaryProject == null || primaryProject.ActiveApplication == Guid.Empty)
                return false;

            Guid deviceObjectGuid = GetDeviceObjectGuid(primaryProject.Handle, primaryProject.ActiveApplication);

            if (deviceObjectGuid == Guid.Empty)
                return false;

            var onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(deviceObjectGuid) as IOnlineDevice3;

            if (onlineDevice == null)
                return false;

            var service = onlineDevice.CreateDirFunctionService();

            if (service == null)
                return false;

            return true;
        }

        /// <summary>
        /// Null for a missing project, no active application or no device above it. Otherwise the
        /// online device is passed on as is, and it is null when the device does not implement
        /// IOnlineDevice3.
        /// </summary>
        public IRemoteFileSystem GetRemoteFileSystem(Domain.IProject project, string pathOnFileSystem)
        {
            if (project == null || project.ActiveApplication == Guid.Empty)
                return null;

            Guid deviceObjectGuid = GetDeviceObjectGuid(project.Handle, project.ActiveApplication);

            if (deviceObjectGuid == Guid.Empty)
                return null;

            var onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(deviceObjectGuid) as IOnlineDevice3;

            return new RemoteFileSystem(onlineDevice, pathOnFileSystem);
        }

        /// <summary>
        /// Returns the first runtime info entry whose StatusAvailable is true, or null when none
        /// has a status.
        /// </summary>
        public IModuleRuntimeInfo TryGetOnlineStatus(Domain.IProject project, Guid deviceGuid)
        {
            var deviceController =
                (IDeviceController)
                ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof (IDeviceController).FullName);

            IModuleRuntimeInfo[] moduleRuntimeInfo = deviceController.GetDeviceInfo(project.Handle, deviceGuid);

            IModuleRuntimeInfo info =
                moduleRuntimeInfo.ToList()
                                 .FirstOrDefault(
                                     (_3S.CoDeSys.DeviceObject.IModuleRuntimeInfo runtimeInfo) => runtimeInfo.StatusAvailable);
            if (info != null)
            {
                return info;
            }

            return null;
        }

        internal static class Common
        {
            //people have usually more than 3 identifiers under a device, Device[x].PLC_PRG is not allowed. 
            //Does not make problems for our extraction of things like Alias.Pou, DO.Pou and so on
            private static readonly char[] DOT = new char[] { '.' };

            /// <summary>
            /// Check is there is an application with given device and application names.
            /// </summary>
            /// <param name="stDevice"> Device name.</param>
            /// <param name="stApplication"> Application name.</param>
            /// <returns>If such application exist.</returns>
            private static bool ExistsApplication(string stDevice, string stApplication, out Guid applicationGuid)
            {
                // GetAllObjects is filtered by the application name. The first application object
                // whose device stub name equals stDevice, compared case-sensitively, gives the
                // GUID.
                Debug.Assert(stDevice != null);
                Debug.Assert(stApplication != null);

                int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                Guid[] objGuids = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle, stApplication);

                foreach (Guid go in objGuids)
                {
                    IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, go);

                    if (mo != null && mo.Object is IApplicationObject)
                    {
                        IApplicationObject ao = (IApplicationObject)mo.Object;
                        Guid deviceGuid = ao.DeviceGuid;

                        if (deviceGuid != Guid.Empty)
                        {
                            IMetaObjectStub dos = SystemInstances.ObjectMgr.GetMetaObjectStub(nProjectHandle, deviceGuid);

                            // string.Equals compares ordinally and case-sensitively, so "plc" does
                            // not match "PLC".
                            if (dos != null && dos.Name.Equals(stDevice))
                            {
                                applicationGuid = go;
                                return true;
                            }
                        }
                    }
                }

                applicationGuid = Guid.Empty;
                return false;
            }

            /// <summary>
            /// Get the CoDeSys device object with given name.
            /// </summary>
            /// <param name="stDevice"> The name of the device to look for.</param>
            /// <returns>The device object, or null.</returns>
            private static IDeviceObject GetDeviceObject(string stDevice)
            {
                // Returns the first object with the given name that is a device, or null. Objects
                // of other types with the same name are skipped.
                Debug.Assert(stDevice != null);

                int nProjectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                Guid[] guids = SystemInstances.ObjectMgr.GetAllObjects(nProjectHandle, stDevice);
                Debug.Assert(guids != null);

                foreach (Guid guid in guids)
                {
                    IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guid);
                    Debug.Assert(mo != null);

                    if (mo.Object is IDeviceObject)
                    {
                        return (IDeviceObject)mo.Object;
                    }
                }

                return null;
            }

            /// <summary>
            /// Splits the instance path in the format "EthernetAdapter.ROBOT.PCH"
            ///  or "EthernetAdapter.PCH" when there is no application.
            /// </summary>
            /// <param name="stInstancePath">The instance path.</param>
            /// <param name="stDevice">The device.</param>
            /// <param name="stApplication">The application.</param>
            /// <param name="applicationGuid">The application GUID.</param>
            internal static void SplitInstancePath(string stInstancePath, out string stDevice, out string stApplication, out Guid applicationGuid)
            {
                // Needs at least three dot-separated parts; shorter paths leave every output null
                // or Guid.Empty. The third part keeps any further dots: "Dev.App.PRG.fb" splits
                // into "Dev", "App" and "PRG.fb".
                Debug.Assert(stInstancePath != null);

                stDevice = null;
                stApplication = null;
                applicationGuid = Guid.Empty;

                string[] astInstancePath = stInstancePath.Split(DOT, 3);

                if (astInstancePath.Length >= 3)
                {
                    stDevice = astInstancePath[0];
                    // When the second part names an application on that device, it becomes
                    // stApplication together with that application's GUID.
                    if (ExistsApplication(stDevice, astInstancePath[1], out applicationGuid))
                    {
                        stApplication = astInstancePath[1];
                    }
                    else
                    {
                        // Otherwise the path is treated as having no application, for example
                        // "Dev.PRG.x". stApplication stays null, and applicationGuid receives the
                        // device object's GUID, or stays empty if no device of that name exists.
                        IDeviceObject device = GetDeviceObject(stDevice);

                        if (device != null)
                        {
                            applicationGuid = device.MetaObject.ObjectGuid;
                        }
                    }
                }
            }
        }
    }
}
