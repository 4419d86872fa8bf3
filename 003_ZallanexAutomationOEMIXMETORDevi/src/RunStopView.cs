/*
 * Provides an editor page inside a device editor that shows and edits a device's driver settings:
 * stop/reset behaviour with an optional user program, I/O update in stop, always-mapping, force
 * variable creation, the I/O application, the bus cycle task and the enumeration parameter with id
 * 1000. Assigning DeviceEditorFrame connects the page and hooks online state changes and the undo
 * manager's compound action end, and both of these call Reload. Reload copies driver info and
 * target settings into the controls and then refills the I/O application, bus cycle and run/stop
 * lists. User changes reach SaveSettings, which writes every control back and saves the editor.
 * The flags _bReloadActive, _bDuringFillIoApplicationList and _bDuringFillRunStopList stop the
 * change handlers from saving while the code itself is setting control values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.InputAssistant;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.OnlineUI;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.TaskConfig;

using System.Xml;

using _3S.CoDeSys.Core.TargetSettings;
using MxxxCommon;
using Zallanex.Automation.OEM.IXMETORDeviceEditor.Resources;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    /// <summary>
    /// The RunStopView is an editor page that allows to configure the PLC options of a device.
    /// </summary>
    [TypeGuid("{90A4AC5F-BA17-4945-BFF3-E3AB9040F4D7}")]
    public class RunStopView : UserControl, IEditorPage, IEditorPageAppearance
    {
        /// <summary>
        /// Only builds the controls; they show no device data until DeviceEditorFrame is assigned
        /// and Reload runs.
        /// </summary>
        public RunStopView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The host gets this user control itself as the page content.
        /// </summary>
        public Control Control
        {
            get
            {
                return this;
            }
        }

        public Icon Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The same constant identifier is returned on every call.
        /// </summary>
        public string PageIdentifier
        {
            get
            {
                return "MSDPLCOptionsPage";
            }
        }

        /// <summary>
        /// The title is groupBox1's text, which InitializeComponent applies from the localized
        /// resources.
        /// </summary>
        public string PageName
        {
            get
            {
                return this.groupBox1.Text;
            }
        }

        /// <summary>
        /// The DeviceEditorFrame is the holder of this user control. All alterations have to be done in this frame.
        /// Implement this getter and setter to use the control in a device editor.
        /// </summary>
        /// <remarks>If the connection to the editor is lost the value of DeviceEditorFrame will be set to null. Do not throw an exception in this case.</remarks>
        public IDeviceEditorFrame DeviceEditorFrame
        {
            get
            {
                return _deviceEditor;
            }
            // Handlers are removed from the previous frame and undo manager before the new frame
            // is stored, so a page that is reassigned does not react to events from both.
            set
            {
                if (_deviceEditor != null)
                {
                    if (_undoMgr != null)
                    {
                        _undoMgr.AfterEndCompoundAction -= new EventHandler(_undoMgr_AfterEndCompoundAction);
                    }
                    _deviceEditor.OnlineStateChanged -= new EventHandler(OnOnlineStateChanged);
                }

                _deviceEditor = value;
                if (_deviceEditor != null)
                {
                    if (((IEditorView)_deviceEditor).Editor != null)
                    {
                        // The undo manager is looked up by the editor's project handle. The 'as'
                        // cast gives null when the manager is not an IUndoManager2, and then no
                        // undo hook is registered.
                        _undoMgr = _3S.CoDeSys.Core.SystemInstances.ObjectMgr.GetUndoManager(((IEditorView)_deviceEditor).Editor.ProjectHandle) as IUndoManager2;
                        if (_undoMgr != null)
                        {
                            _undoMgr.AfterEndCompoundAction += new EventHandler(_undoMgr_AfterEndCompoundAction);
                        }
                    }
                    // Hooked even when the frame has no Editor, so online changes still refresh
                    // the page.
                    _deviceEditor.OnlineStateChanged += new EventHandler(OnOnlineStateChanged);
                }
            }
        }

        /// <summary>
        /// Refreshes both the values and the enabled state of the controls on every online state
        /// change.
        /// </summary>
        internal void OnOnlineStateChanged(object sender, EventArgs e)
        {
            Reload();
        }

        /// <summary>
        /// Returns the first direct child of the device's meta object whose object is an
        /// IPlcLogicObject, or null when there is no frame, no root or no such child.
        /// FindTaskConfigObject, FillIoApplicationList and FillBusCycleList use the result for its
        /// project handle and its children.
        /// </summary>
        internal IMetaObject GetPlcLogic()
        {
            if (_deviceEditor != null)
            {
                IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(false) as IDeviceObject2;
                IMetaObject root = deviceObject.MetaObject;
                if (root == null)
                    return null;
                foreach (Guid subObject in root.SubObjectGuids)
                {
                    // Each child is fully read so that its Object can be type-tested.
                    IMetaObject obj = SystemInstances.ObjectMgr.GetObjectToRead(root.ProjectHandle, subObject);
                    if (obj.Object is IPlcLogicObject)
                        return obj;
                }
            }
            return null;
        }


        /// <summary>
        /// Reload the values of the user control from the device description.<br></br>
        /// The method has to set also all values to a default value if the data description doesn't contain this value.
        /// </summary>
        public void Reload()
        {
            // Stays set for the whole reload, so the CheckedChanged and SelectedIndexChanged
            // handlers fired by the assignments below skip SaveSettings.
            _bReloadActive = true;
            try
            {
                if (_deviceEditor != null)
                {
                    IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(false) as IDeviceObject2;
                    if (deviceObject != null)
                    {
                        // Enable / Disable STOP/RESET Options, Extra Check Box and Run / Stop Behaviour
                        bool bEnableStopResetBehaviour = false;
                        bool bEnableAdditionalSettings = false;
                        // Settings are looked up by the device identification without simulation.
                        // If none are found, both option flags stay false.
                        ITargetSettings targetSettings = SystemInstances.TargetSettingsMgr.Settings.GetTargetSettingsById((deviceObject as IDeviceObject5).DeviceIdentificationNoSimulation);
                        if (targetSettings != null)
                        {
                            // Keys missing from the settings default to true for the stop program
                            // option and false for additional settings.
                            bEnableStopResetBehaviour = targetSettings.GetBoolValue("deviceconfiguration\\enablePlcOptionsStopProgram", true);
                            bEnableAdditionalSettings = targetSettings.GetBoolValue("deviceconfiguration\\enableAdditionalSettings", false);
                        }
                        // Removes the third stop behaviour entry. The Count > 2 guard keeps later
                        // reloads from removing more entries, and nothing in this class adds the
                        // entry back.
                        if (bEnableStopResetBehaviour == false && this._comboStopBehaviour.Items.Count > 2)
                            _comboStopBehaviour.Items.RemoveAt(2);
                        // Only hidden here; no code in this class makes the group visible again.
                        if (bEnableAdditionalSettings == false)
                            _grpAdditional.Visible = false;

                        // IsOnline searches the object tree on each read. When online, every
                        // editing control is disabled. When offline, the user program box and its
                        // button are not enabled here; stop behaviour index 2 below and
                        // comboBox1_SelectedIndexChanged decide that.
                        if (this.IsOnline == true)
                        {
                            _comboIoApp.Enabled = false;
                            _comboStopBehaviour.Enabled = false;
                            _tbUserProgram.Enabled = false;
                            _btSelectUserProgram.Enabled = false;
                            _ckbUpdateIO.Enabled = false;
                            _cbBusCycle.Enabled = false;
                            _ckbUpdateAll.Enabled = false;
                            comboBoxRunStop.Enabled = false;
                        }
                        else
                        {
                            _comboIoApp.Enabled = true;
                            _comboStopBehaviour.Enabled = true;
                            _ckbUpdateIO.Enabled = true;
                            _cbBusCycle.Enabled = true;
                            _ckbUpdateAll.Enabled = true;
                            comboBoxRunStop.Enabled = true;
                        }

                        // A direct cast, so a DriverInfo that is not an IDriverInfo4 throws. The
                        // catch below swallows it, the remaining controls keep their values, and
                        // the Fill methods still run.
                        IDriverInfo4 driverInfo = (IDriverInfo4)deviceObject.DriverInfo;

                        if (driverInfo != null)
                        {
                            _ckbUpdateIO.Checked = driverInfo.UpdateIOsInStop;
                            // Goes through the helper because always-mapping can come from two
                            // different interfaces.
                            _ckbUpdateAll.Checked = DriverInfo_GetPlcAlwaysMapping(driverInfo);
                            // Enum to index mapping is Normal 0, KeepBusRunning 1, UserProgram 2,
                            // the same order SaveSettings maps back.
                            switch (driverInfo.StopResetBehaviourSetting)
                            {
                                case StopResetBehaviour.Normal:
                                    // Setting SelectedIndex fires comboBox1_SelectedIndexChanged,
                                    // which clears and disables the user program box for index 0
                                    // or 1; no save happens because _bReloadActive is set.
                                    _comboStopBehaviour.SelectedIndex = 0;
                                    break;
                                case StopResetBehaviour.KeepBusRunning:
                                    _comboStopBehaviour.SelectedIndex = 1;
                                    break;
                                case StopResetBehaviour.UserProgram:
                                    // Verify if the current device is allowed to use the 
                                    // Go to STOP / Execute RESET behaviour
                                    // bEnableStopResetBehaviour variable was evaluated before as part of this function

                                    if (bEnableStopResetBehaviour == true)
                                    {
                                        // The text is assigned after the index, and the handler
                                        // does not clear text for index 2, so the stored program
                                        // path stays visible.
                                        _comboStopBehaviour.SelectedIndex = 2;
                                        _tbUserProgram.Text = driverInfo.StopResetBehaviourUserProgram;
                                        _tbUserProgram.Enabled = true;
                                        _btSelectUserProgram.Enabled = true; 
                                    }
                                    else
                                    {
                                        // When the option is disallowed but the driver holds
                                        // UserProgram, the page shows Normal. The driver keeps
                                        // UserProgram until a later save writes index 0 as Normal.
                                        _comboStopBehaviour.SelectedIndex = 0;
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                        // Switch "Create FORCE variables" visible and Property...
                        if (driverInfo is IDriverInfo7)
                        {
                            // Only IDriverInfo7 carries the force variable flag. Otherwise the
                            // checkbox is disabled but keeps its current checked state.
                            _ckbGenForce.Checked = ((IDriverInfo7)driverInfo).CreateForceVariables;
                        }
                        else
                        {
                            _ckbGenForce.Enabled = false;
                        }
                    }
                }
            }
            catch
            {
            }
            // Runs outside the try, so the lists are refilled even after a failed read, still
            // under _bReloadActive. The I/O application list must come first, because
            // FillBusCycleList finds the task config through _comboIoApp's selection.
            FillIoApplicationList();
            FillBusCycleList();
            FillRunStopList();
            _bReloadActive = false;
        }

        #region undo manager
        /// <summary>
        /// Taken from the project of the frame's editor in the DeviceEditorFrame setter; null when
        /// no editor or no IUndoManager2 is available.
        /// </summary>
        private IUndoManager2 _undoMgr;
        /// <summary>
        /// Set while FillIoApplicationList changes _comboIoApp, so _comboIoApp_SelectedIndexChanged
        /// neither writes nor saves.
        /// </summary>
        private bool _bDuringFillIoApplicationList = false;
        /// <summary>
        /// Set while FillRunStopList rebinds comboBoxRunStop, so
        /// comboBoxRunStop_SelectedIndexChanged neither asks for confirmation nor saves.
        /// </summary>
        private bool _bDuringFillRunStopList = false;

        /// <summary>
        /// Component ids passed to ComponentManager.CreateInstance in _btSelectUserProgram_Click,
        /// the first for the input assistant service and the second for its POU category.
        /// </summary>
        private static readonly Guid GUID_INPUTASSISTANTSERVICE = new Guid("{D2F02EDB-8505-46aa-A9FA-C12B12910F74}");
        private static readonly Guid GUID_INPUTASSISTANT_CATEGORY_POUS = new Guid("{D21A3FC9-711A-4446-BC4F-AFDB13D4D084}");

        /// <summary>
        /// Refreshes the page after each compound undo action ends, for example an undo or another
        /// edit. Skipped while a reload is running, and exceptions are swallowed so they do not
        /// escape the undo manager's event.
        /// </summary>
        private void _undoMgr_AfterEndCompoundAction(object sender, EventArgs e)
        {
            if (!_bReloadActive)
            {
                try
                {
                    Reload();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Dispose unhooks the same handler. Removing a delegate that is no longer attached has no
        /// effect, so both paths can run.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (_undoMgr != null)
            {
                _undoMgr.AfterEndCompoundAction -= new EventHandler(_undoMgr_AfterEndCompoundAction);
            }
            base.OnHandleDestroyed(e);
        }

        #endregion

        /// <summary>
        /// True while Reload runs; the change handlers check it to avoid saving values that Reload
        /// itself set.
        /// </summary>
        private bool _bReloadActive;
        /// <summary>
        /// Null while no frame is connected; most methods check it and do nothing when it is null.
        /// </summary>
        private IDeviceEditorFrame _deviceEditor;
        private GroupBox groupBox3;
        private ComboBox comboBoxRunStop;
        private Label label4;

        /// <summary>
        /// Query, if the device is online or not.
        /// </summary>
        internal OnlineState OnlineState
        {
            // Searches two levels below the device: each child of the device's meta object and
            // each child of those. It returns the first application object whose online
            // application is logged in, carrying that application's guid. No match or any
            // exception gives a default OnlineState with no application set.
            get
            {
                try
                {
                    IDeviceObject deviceObject = _deviceEditor.GetDeviceObject(false);
                    if (deviceObject != null && deviceObject.MetaObject != null)
                    {
                        Guid[] subObjects = deviceObject.MetaObject.SubObjectGuids;
                        foreach (Guid guid in subObjects)
                        {
                            IMetaObjectStub stub = SystemInstances.ObjectMgr.GetMetaObjectStub(
                                deviceObject.MetaObject.ProjectHandle, guid);
                            if (stub != null)
                            {
                                Guid[] guids = stub.SubObjectGuids;
                                foreach (Guid guid2 in guids)
                                {
                                    IMetaObjectStub stub2 = SystemInstances.ObjectMgr.GetMetaObjectStub(
                                        deviceObject.MetaObject.ProjectHandle, guid2);
                                    // The type test uses only the stub's ObjectType, so only
                                    // application objects are looked up at the online manager.
                                    if (stub2 != null &&
                                        typeof(IApplicationObject).IsAssignableFrom(stub2.ObjectType))
                                    {
                                        IOnlineApplication onlineApplication =
                                            SystemInstances.OnlineMgr.GetApplication(guid2);

                                        if (onlineApplication != null &&
                                            onlineApplication.IsLoggedIn)
                                        {
                                            return new OnlineState() { OnlineApplication = guid2 };
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                return new OnlineState();
            }
        }

        /// <summary>
        /// True only when a logged-in application was found; each read repeats the whole tree
        /// search.
        /// </summary>
        internal bool IsOnline
        {
            get { return (OnlineState.OnlineApplication != Guid.Empty); }
        }


        #region User interface events and helping methods
        private Button _btSelectUserProgram;
        private ComboBox _cbBusCycle;
        private CheckBox _ckbGenForce;
        private CheckBox _ckbUpdateAll;
        private CheckBox _ckbUpdateIO;
        private ComboBox _comboIoApp;
        private ComboBox _comboStopBehaviour;
        private GroupBox _grpAdditional;
        private Panel _panelIoApplication;
        private TextBox _tbUserProgram;
        IContainer components;
        GroupBox groupBox1;
        GroupBox groupBox2;
        private Label label1;
        private Label label2;
        private Label label3;

        /// <summary>
        /// Unhooks the undo manager here as well, in case the handle was never destroyed before
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_undoMgr != null)
                {
                    _undoMgr.AfterEndCompoundAction -= new EventHandler(_undoMgr_AfterEndCompoundAction);
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Creates the controls, applies the localized resources and wires the change handlers.
        /// _comboStopBehaviour gets three resource items, which Reload may cut to two.
        /// _tbUserProgram is read-only, so a program path only gets there through the select button
        /// or Reload.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunStopView));
            this._ckbUpdateIO = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._ckbUpdateAll = new System.Windows.Forms.CheckBox();
            this._btSelectUserProgram = new System.Windows.Forms.Button();
            this._tbUserProgram = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this._comboStopBehaviour = new System.Windows.Forms.ComboBox();
            this._panelIoApplication = new System.Windows.Forms.Panel();
            this._comboIoApp = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._cbBusCycle = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._grpAdditional = new System.Windows.Forms.GroupBox();
            this._ckbGenForce = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxRunStop = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this._panelIoApplication.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this._grpAdditional.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // _ckbUpdateIO
            // 
            this._ckbUpdateIO.AccessibleDescription = null;
            this._ckbUpdateIO.AccessibleName = null;
            resources.ApplyResources(this._ckbUpdateIO, "_ckbUpdateIO");
            this._ckbUpdateIO.BackgroundImage = null;
            this._ckbUpdateIO.Font = null;
            this._ckbUpdateIO.Name = "_ckbUpdateIO";
            this._ckbUpdateIO.UseVisualStyleBackColor = true;
            this._ckbUpdateIO.CheckedChanged += new System.EventHandler(this._ckbUpdateIO_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this._ckbUpdateAll);
            this.groupBox1.Controls.Add(this._btSelectUserProgram);
            this.groupBox1.Controls.Add(this._tbUserProgram);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._comboStopBehaviour);
            this.groupBox1.Controls.Add(this._ckbUpdateIO);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _ckbUpdateAll
            // 
            this._ckbUpdateAll.AccessibleDescription = null;
            this._ckbUpdateAll.AccessibleName = null;
            resources.ApplyResources(this._ckbUpdateAll, "_ckbUpdateAll");
            this._ckbUpdateAll.BackgroundImage = null;
            this._ckbUpdateAll.Font = null;
            this._ckbUpdateAll.Name = "_ckbUpdateAll";
            this._ckbUpdateAll.UseVisualStyleBackColor = true;
            this._ckbUpdateAll.CheckedChanged += new System.EventHandler(this._ckbUpdateAll_CheckedChanged);
            // 
            // _btSelectUserProgram
            // 
            this._btSelectUserProgram.AccessibleDescription = null;
            this._btSelectUserProgram.AccessibleName = null;
            resources.ApplyResources(this._btSelectUserProgram, "_btSelectUserProgram");
            this._btSelectUserProgram.BackgroundImage = null;
            this._btSelectUserProgram.Font = null;
            this._btSelectUserProgram.Name = "_btSelectUserProgram";
            this._btSelectUserProgram.UseVisualStyleBackColor = true;
            this._btSelectUserProgram.Click += new System.EventHandler(this._btSelectUserProgram_Click);
            // 
            // _tbUserProgram
            // 
            this._tbUserProgram.AccessibleDescription = null;
            this._tbUserProgram.AccessibleName = null;
            resources.ApplyResources(this._tbUserProgram, "_tbUserProgram");
            this._tbUserProgram.BackgroundImage = null;
            this._tbUserProgram.Font = null;
            this._tbUserProgram.Name = "_tbUserProgram";
            this._tbUserProgram.ReadOnly = true;
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // _comboStopBehaviour
            // 
            this._comboStopBehaviour.AccessibleDescription = null;
            this._comboStopBehaviour.AccessibleName = null;
            resources.ApplyResources(this._comboStopBehaviour, "_comboStopBehaviour");
            this._comboStopBehaviour.BackgroundImage = null;
            this._comboStopBehaviour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboStopBehaviour.Font = null;
            this._comboStopBehaviour.FormattingEnabled = true;
            this._comboStopBehaviour.Items.AddRange(new object[] {
            resources.GetString("_comboStopBehaviour.Items"),
            resources.GetString("_comboStopBehaviour.Items1"),
            resources.GetString("_comboStopBehaviour.Items2")});
            this._comboStopBehaviour.Name = "_comboStopBehaviour";
            this._comboStopBehaviour.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // _panelIoApplication
            // 
            this._panelIoApplication.AccessibleDescription = null;
            this._panelIoApplication.AccessibleName = null;
            resources.ApplyResources(this._panelIoApplication, "_panelIoApplication");
            this._panelIoApplication.BackgroundImage = null;
            this._panelIoApplication.Controls.Add(this._comboIoApp);
            this._panelIoApplication.Controls.Add(this.label3);
            this._panelIoApplication.Font = null;
            this._panelIoApplication.Name = "_panelIoApplication";
            // 
            // _comboIoApp
            // 
            this._comboIoApp.AccessibleDescription = null;
            this._comboIoApp.AccessibleName = null;
            resources.ApplyResources(this._comboIoApp, "_comboIoApp");
            this._comboIoApp.BackgroundImage = null;
            this._comboIoApp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboIoApp.Font = null;
            this._comboIoApp.FormattingEnabled = true;
            this._comboIoApp.Name = "_comboIoApp";
            this._comboIoApp.SelectedIndexChanged += new System.EventHandler(this._comboIoApp_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // _cbBusCycle
            // 
            this._cbBusCycle.AccessibleDescription = null;
            this._cbBusCycle.AccessibleName = null;
            resources.ApplyResources(this._cbBusCycle, "_cbBusCycle");
            this._cbBusCycle.BackgroundImage = null;
            this._cbBusCycle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cbBusCycle.Font = null;
            this._cbBusCycle.FormattingEnabled = true;
            this._cbBusCycle.Name = "_cbBusCycle";
            this._cbBusCycle.SelectedIndexChanged += new System.EventHandler(this._cbBusCycle_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this._cbBusCycle);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // _grpAdditional
            // 
            this._grpAdditional.AccessibleDescription = null;
            this._grpAdditional.AccessibleName = null;
            resources.ApplyResources(this._grpAdditional, "_grpAdditional");
            this._grpAdditional.BackgroundImage = null;
            this._grpAdditional.Controls.Add(this._ckbGenForce);
            this._grpAdditional.Font = null;
            this._grpAdditional.Name = "_grpAdditional";
            this._grpAdditional.TabStop = false;
            // 
            // _ckbGenForce
            // 
            this._ckbGenForce.AccessibleDescription = null;
            this._ckbGenForce.AccessibleName = null;
            resources.ApplyResources(this._ckbGenForce, "_ckbGenForce");
            this._ckbGenForce.BackgroundImage = null;
            this._ckbGenForce.Font = null;
            this._ckbGenForce.Name = "_ckbGenForce";
            this._ckbGenForce.UseVisualStyleBackColor = true;
            this._ckbGenForce.CheckedChanged += new System.EventHandler(this._ckbGenForce_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.AccessibleDescription = null;
            this.groupBox3.AccessibleName = null;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.BackgroundImage = null;
            this.groupBox3.Controls.Add(this.comboBoxRunStop);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Font = null;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxRunStop
            // 
            this.comboBoxRunStop.AccessibleDescription = null;
            this.comboBoxRunStop.AccessibleName = null;
            resources.ApplyResources(this.comboBoxRunStop, "comboBoxRunStop");
            this.comboBoxRunStop.BackgroundImage = null;
            this.comboBoxRunStop.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRunStop.Font = null;
            this.comboBoxRunStop.FormattingEnabled = true;
            this.comboBoxRunStop.Name = "comboBoxRunStop";
            this.comboBoxRunStop.SelectedIndexChanged += new System.EventHandler(this.comboBoxRunStop_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Font = null;
            this.label4.Name = "label4";
            // 
            // RunStopView
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this._grpAdditional);
            this.Controls.Add(this._panelIoApplication);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Font = null;
            this.Name = "RunStopView";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this._panelIoApplication.ResumeLayout(false);
            this._panelIoApplication.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this._grpAdditional.ResumeLayout(false);
            this._grpAdditional.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Opens the input assistant limited to programs, scoped to the device's project and the
        /// driver's I/O application. A non-empty returned instance path is put into the text box
        /// and saved at once; a null or empty result changes nothing.
        /// </summary>
        private void _btSelectUserProgram_Click(object sender, EventArgs e)
        {
            Guid ioApplication = Guid.Empty;
            // Stays -1, and ioApplication stays Guid.Empty, when no device object is available;
            // both are passed to the assistant as they are.
            int nProjectHandle = -1;

            if (_deviceEditor != null)
            {
                IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(false) as IDeviceObject2;
                if (deviceObject != null)
                {
                    nProjectHandle = deviceObject.MetaObject.ProjectHandle;
                    IDriverInfo2 driverInfo = (IDriverInfo2)deviceObject.DriverInfo;
                    ioApplication = driverInfo.IoApplication;
                }
                IInputAssistantService inputAssistantService = (IInputAssistantService)ComponentManager.Singleton.CreateInstance(GUID_INPUTASSISTANTSERVICE);
                IInputAssistantCategory[] categories = new IInputAssistantCategory[1];

                IPOUsInputAssistantCategory category = ComponentManager.Singleton.CreateInstance(GUID_INPUTASSISTANT_CATEGORY_POUS) as IPOUsInputAssistantCategory;
                category.Name = "Programs";
                ((IInputAssistantCategory2)category).SetFlag(CategoryFlags.Browsable, false);
                // Only POUs of type Program are offered, and the Browsable flag is cleared on the
                // category.
                category.POUTypes = new Operator[] { Operator.Program };
                categories[0] = category;
                string sInstancePath = inputAssistantService.Invoke(categories, null, null, null, null, null, nProjectHandle, ioApplication, this);
                if (sInstancePath != null && sInstancePath != "")
                {
                    _tbUserProgram.Text = sInstancePath;
                    // SaveSettings stores the text as the user program only while the stop
                    // behaviour index is 2.
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Saves only when the selected task's guid or name differs from what the driver info
        /// holds, so a refill that reselects the stored task causes no save.
        /// </summary>
        private void _cbBusCycle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!_bReloadActive) && (_deviceEditor != null))
            {
                IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(false) as IDeviceObject2;
                if (deviceObject != null)
                {
                    IDriverInfo5 driverInfo = (IDriverInfo5)deviceObject.DriverInfo;
                    // Without driver info there is nothing to compare against, so the list is
                    // rebuilt instead.
                    if (driverInfo == null)
                        FillBusCycleList();
                    else
                    {
                        // Every item that FillBusCycleList adds is a BusTaskItemZallanex,
                        // including the "<unspecified>" entry with Guid.Empty.
                        Guid lastGuid = ((BusTaskItemZallanex)_cbBusCycle.SelectedItem).ObjectGuid;
                        if (driverInfo.BusCycleTaskGuid != lastGuid || driverInfo.BusCycleTask != _cbBusCycle.Text)
                            SaveSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Saves the force variable choice unless Reload set the checkbox.
        /// </summary>
        private void _ckbGenForce_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive == false)
                SaveSettings();
        }

        /// <summary>
        /// Saves always-mapping unless Reload set the checkbox.
        /// </summary>
        private void _ckbUpdateAll_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive == false)
                SaveSettings();
        }

        /// <summary>
        /// Saves the I/O update in stop setting unless Reload set the checkbox.
        /// </summary>
        private void _ckbUpdateIO_CheckedChanged(object sender, EventArgs e)
        {
            if (_bReloadActive == false)
                SaveSettings();
        }

        /// <summary>
        /// Writes the chosen application guid into driver info fetched for writing, then saves,
        /// then always refills the bus cycle list, because the available tasks come from the
        /// selected application's task config. Skipped while FillIoApplicationList is changing the
        /// combo.
        /// </summary>
        private void _comboIoApp_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_bDuringFillIoApplicationList)
                {
                    if (_deviceEditor != null)
                    {
                        IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(true) as IDeviceObject2;
                        if (deviceObject != null)
                        {
                            IDriverInfo2 driverInfo = (IDriverInfo2)deviceObject.DriverInfo;
                            if (driverInfo == null)
                                FillIoApplicationList();
                            else
                            {
                                // Selecting "<None>" stores Guid.Empty as the I/O application.
                                driverInfo.IoApplication = ((IoApplicationItemZallanex)_comboIoApp.SelectedItem).ApplicationGuid;
                                SaveSettings();
                            }
                        }
                    }
                    // the bus cycle needs to be refilled because it depends on the ioApplication selection.
                    FillBusCycleList();
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Index 0 or 1 clears and disables the user program box; index 2 enables it but keeps its
        /// text. For example, switching from 2 to 0 and back to 2 leaves the box empty, so the
        /// program must be picked again. Saves unless Reload caused the change.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (this._comboStopBehaviour.SelectedIndex)
            {
                case 0:
                case 1:
                    this._tbUserProgram.Enabled = false;
                    this._tbUserProgram.Text = string.Empty;
                    this._btSelectUserProgram.Enabled = false;
                    break;
                case 2:
                    this._tbUserProgram.Enabled = true;
                    this._btSelectUserProgram.Enabled = true;
                    break;
                default:
                    break;
            }
            if (this._bReloadActive == false)
                SaveSettings();
        }
        #endregion

        /// <summary>
        /// Prefers the IDriverInfo6 property. Otherwise, if the generic extension offers
        /// "GetPlcAlwaysMapping", it is called with an empty Input element and the result's root
        /// text is parsed by XmlConvert.ToBoolean, which accepts "true" or "1". In every other case
        /// the result is false.
        /// </summary>
        private bool DriverInfo_GetPlcAlwaysMapping(IDriverInfo driverinfo)
        {
            if (driverinfo is IDriverInfo6)
            {
                return (driverinfo as IDriverInfo6).PlcAlwaysMapping;
            }
            if (driverinfo is IGenericInterfaceExtensionProvider && ((IGenericInterfaceExtensionProvider)driverinfo).IsFunctionAvailable("GetPlcAlwaysMapping"))
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateElement("Input"));
                return XmlConvert.ToBoolean(((IGenericInterfaceExtensionProvider)driverinfo).CallFunction("GetPlcAlwaysMapping", doc).DocumentElement.InnerText);
            }
            return false;
        }

        /// <summary>
        /// Mirrors the getter: writes the IDriverInfo6 property, or else calls
        /// "SetPlcAlwaysMapping" with an Input element holding a value element. When neither is
        /// available, the value is not stored anywhere.
        /// </summary>
        private void DriverInfo_SetPlcAlwaysMapping(IDriverInfo driverinfo, bool value)
        {
            if (driverinfo is IDriverInfo6)
            {
                (driverinfo as IDriverInfo6).PlcAlwaysMapping = value;
            }
            else if (driverinfo is IGenericInterfaceExtensionProvider && ((IGenericInterfaceExtensionProvider)driverinfo).IsFunctionAvailable("SetPlcAlwaysMapping"))
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(doc.CreateElement("Input"));
                doc.DocumentElement.AppendChild(doc.CreateElement("value"));
                // XmlConvert.ToString gives "true" or "false".
                doc.DocumentElement["value"].InnerText = XmlConvert.ToString(value);
                ((IGenericInterfaceExtensionProvider)driverinfo).CallFunction("SetPlcAlwaysMapping", doc);
            }
        }

        /// <summary>
        /// Returns the first child stub of the selected I/O application whose type is an
        /// ITaskConfigObject. Returns null when there is no PLC logic, no selection, "&lt;None&gt;"
        /// is selected, or the application stub is not found. The PLC logic supplies only the
        /// project handle.
        /// </summary>
        private IMetaObjectStub FindTaskConfigObject(IDeviceObject3 deviceObject)
        {
            if (deviceObject != null)
            {
                IDriverInfo5 driverInfo = (IDriverInfo5)deviceObject.DriverInfo;
                IoApplicationItemZallanex selectedApplication = (IoApplicationItemZallanex)_comboIoApp.SelectedItem;
                IMetaObject plcLogic = GetPlcLogic();
                if (plcLogic == null)
                    return null;
                // Depends on _comboIoApp's current selection, so FillIoApplicationList must run
                // first.
                if (selectedApplication == null || selectedApplication.ApplicationGuid == Guid.Empty)
                    // no logic application selected
                    return null;
                else
                {
                    // a logic application was selected, find for its TaskConfig object (if any)
                    IMetaObjectStub app = SystemInstances.ObjectMgr.GetMetaObjectStub(plcLogic.ProjectHandle, selectedApplication.ApplicationGuid);
                    if (app == null)
                        // no application found (should not happen, since we could select it)
                        return null;
                    else
                    {
                        foreach (Guid childGuid in app.SubObjectGuids)
                        {
                            IMetaObjectStub childObject = SystemInstances.ObjectMgr.GetMetaObjectStub(plcLogic.ProjectHandle, childGuid);
                            if (typeof(ITaskConfigObject).IsAssignableFrom(childObject.ObjectType))
                                return childObject;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Hides the I/O application panel when the driver cannot set an I/O application or there
        /// is no PLC logic. Otherwise it lists the PLC logic's application children, sorted, with
        /// "&lt;None&gt;" placed first, and selects the driver's current application. Any exception
        /// is swallowed, and the finally clears the fill flag.
        /// </summary>
        private void FillIoApplicationList()
        {
            _bDuringFillIoApplicationList = true;
            try
            {
                if (_deviceEditor != null)
                {
                    IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(false) as IDeviceObject2;
                    if (deviceObject != null)
                    {
                        IDriverInfo2 driverInfo = (IDriverInfo2)deviceObject.DriverInfo;
                        if (driverInfo == null || !driverInfo.CanSetIoApplication)
                        {
                            _panelIoApplication.Hide();
                        }
                        else
                        {
                            IMetaObject plcLogic = GetPlcLogic();
                            if (plcLogic == null)
                            {
                                _panelIoApplication.Hide();
                            }
                            else
                            {
                                IoApplicationItemZallanex selectedItem = null;
                                ArrayList list = new ArrayList();
                                foreach (Guid childGuid in plcLogic.SubObjectGuids)
                                {
                                    IMetaObject childObject = SystemInstances.ObjectMgr.GetObjectToRead(plcLogic.ProjectHandle, childGuid);
                                    if (childObject.Object is IApplicationObject)
                                    {
                                        IoApplicationItemZallanex item = new IoApplicationItemZallanex(childGuid, childObject.Name);
                                        list.Add(item);
                                        if (childGuid == driverInfo.IoApplication)
                                            selectedItem = item;
                                    }
                                }
                                // ArrayList.Sort uses the item type's own comparison. "<None>" is
                                // inserted after sorting so it always comes first.
                                list.Sort();
                                IoApplicationItemZallanex noAppItem = new IoApplicationItemZallanex(Guid.Empty, "<None>");
                                list.Insert(0, noAppItem);
                                if (selectedItem == null)
                                    selectedItem = noAppItem;
                                _comboIoApp.Items.Clear();
                                _comboIoApp.Items.AddRange(list.ToArray());
                                // The change events fired by Clear, AddRange and this assignment
                                // reach _comboIoApp_SelectedIndexChanged while the flag is set, so
                                // they cause no writes.
                                _comboIoApp.SelectedItem = selectedItem;
                                _panelIoApplication.Show();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                _bDuringFillIoApplicationList = false;
            }
        }

        /// <summary>
        /// Lists the tasks under the task config of the selected application, with
        /// "&lt;unspecified&gt;" (Guid.Empty) first, and selects the driver's current task. Without
        /// a task config, only "&lt;unspecified&gt;" is listed. There is no fill flag here: the
        /// selection changes reach _cbBusCycle_SelectedIndexChanged, which saves only outside
        /// Reload and only when the selection differs from the driver info.
        /// </summary>
        private void FillBusCycleList()
        {
            try
            {
                if (_deviceEditor != null)
                {
                    IDeviceObject3 deviceObject = _deviceEditor.GetDeviceObject(false) as IDeviceObject3;
                    if (deviceObject != null)
                    {
                        IMetaObjectStub task = FindTaskConfigObject(deviceObject);
                        IMetaObject plcLogic = GetPlcLogic();
                        if (plcLogic != null)
                        {
                            IDriverInfo5 driverInfo = (IDriverInfo5)deviceObject.DriverInfo;
                            ArrayList list = new ArrayList();
                            BusTaskItemZallanex selectedItem = null;
                            if (task != null)
                            {
                                foreach (Guid prgGuid in task.SubObjectGuids)
                                {
                                    IMetaObject prgObject = SystemInstances.ObjectMgr.GetObjectToRead(plcLogic.ProjectHandle, prgGuid);
                                    if (prgObject.Object is ITaskObject)
                                    {
                                        ITaskObject prg = (ITaskObject)prgObject.Object;
                                        BusTaskItemZallanex item = new BusTaskItemZallanex(prg.MetaObject.ObjectGuid, prg.Name);
                                        list.Add(item);
                                        // Matches by guid or by name, so a task keeps its
                                        // selection if only one of the two changed. If several
                                        // tasks match, the last one wins.
                                        if (driverInfo != null && (driverInfo.BusCycleTaskGuid == prg.MetaObject.ObjectGuid || driverInfo.BusCycleTask == prg.Name))
                                            selectedItem = item;
                                    }
                                }
                            }
                            list.Sort();
                            BusTaskItemZallanex unspItem = new BusTaskItemZallanex(Guid.Empty, "<unspecified>");
                            list.Insert(0, unspItem);
                            if (selectedItem == null)
                                selectedItem = unspItem;
                            _cbBusCycle.Items.Clear();
                            _cbBusCycle.Items.AddRange(list.ToArray());
                            _cbBusCycle.SelectedItem = selectedItem;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Binds comboBoxRunStop to the enumeration of device parameter 1000, using enumeration
        /// value strings as keys and visible names as display text, then selects the parameter's
        /// current value. Any failure, such as a missing or non-enumeration parameter, hides
        /// groupBox3. The early return when there is no frame still clears the flag in finally.
        /// </summary>
        protected void FillRunStopList()
        {
            _bDuringFillRunStopList = true;
            try
            {
                if (_deviceEditor == null)
                {
                    return;
                }
                IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(false) as IDeviceObject2;
                IParameter parameter = deviceObject.DeviceParameterSet.GetParameter(1000);
                IEnumerationDataElement lst = parameter as IEnumerationDataElement;
                Dictionary<string, string> source = new Dictionary<string, string>();
                foreach (IEnumerationValue de in lst.EnumerationValues)
                    source.Add(lst.GetValueForEnumeration(de), de.VisibleName);
                // The BindingSource exposes the dictionary's KeyValuePair entries, which is why
                // DisplayMember is "Value" and ValueMember is "Key".
                comboBoxRunStop.DataSource = new BindingSource(source, null);
                comboBoxRunStop.DisplayMember = "Value";
                comboBoxRunStop.ValueMember = "Key";
                // The selection changes (setting DataSource selects the first entry) arrive
                // while the flag is set, so the change handler neither asks nor saves.
                comboBoxRunStop.SelectedValue = lst.GetValueForEnumeration(parameter.EnumerationValue);
            }
            catch
            {
                this.groupBox3.Visible = false;
            }
            finally
            {
                _bDuringFillRunStopList = false;
            }
        }

        #region CoDeSys step 2.3 device object specialities

        /// <summary>
        /// Reloads the page when an object is added, unless a reload is already running; exceptions
        /// are swallowed.
        /// </summary>
        private void ObjectAdded(object sender, ObjectEventArgs e)
        {
            if (this._bReloadActive == false)
            {
                try
                {
                    Reload();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reloads the page when an object is removed, unless a reload is already running;
        /// exceptions are swallowed.
        /// </summary>
        private void ObjectRemoved(object sender, ObjectRemovedEventArgs e)
        {
            if (this._bReloadActive == false)
            {
                try
                {
                    Reload();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the values of the controls to the driver info and the device parameter set and saves the editor.
        /// </summary>
        private void SaveSettings()
        {
            // Copies every control into driver info fetched for writing, removes the device's
            // language model, writes parameter 1000, saves the editor, and then puts back the
            // language model of the selected application's task config. The catch-all means a
            // failure at any step keeps the earlier writes, skips the later ones and shows no
            // message.
            try
            {
                if (_deviceEditor != null)
                {
                    // here we need the setter in order to kill all pending updates overwritting our changes.
                    IDeviceObject2 deviceObject = _deviceEditor.GetDeviceObject(true) as IDeviceObject2;
                    if (deviceObject != null)
                    {
                        IDriverInfo5 driverInfo = (IDriverInfo5)deviceObject.DriverInfo;
                        // Written before the null check; the 'is' test is false for null, so
                        // nothing happens then.
                        if (driverInfo is IDriverInfo7)
                        {
                            ((IDriverInfo7)driverInfo).CreateForceVariables = _ckbGenForce.Checked;
                        }
                        if (driverInfo != null)
                        {
                            // fill the parameters of the device info
                            driverInfo.UpdateIOsInStop = _ckbUpdateIO.Checked;
                            DriverInfo_SetPlcAlwaysMapping(driverInfo, _ckbUpdateAll.Checked);
                            // With no selection (index -1) the stored behaviour stays unchanged.
                            // The user program text is written only for index 2, so switching to 0
                            // or 1 leaves the old path stored in the driver info.
                            switch (_comboStopBehaviour.SelectedIndex)
                            {
                                case 0:
                                    driverInfo.StopResetBehaviourSetting = StopResetBehaviour.Normal;
                                    break;
                                case 1:
                                    driverInfo.StopResetBehaviourSetting = StopResetBehaviour.KeepBusRunning;
                                    break;
                                case 2:
                                    driverInfo.StopResetBehaviourSetting = StopResetBehaviour.UserProgram;
                                    driverInfo.StopResetBehaviourUserProgram = _tbUserProgram.Text;
                                    break;
                                default:
                                    break;
                            }
                            // Throws when _cbBusCycle has no selection, for example when there is
                            // no PLC logic and the list was never filled. The outer catch then
                            // skips the parameter write and the editor save.
                            driverInfo.BusCycleTaskGuid = ((BusTaskItemZallanex)_cbBusCycle.SelectedItem).ObjectGuid;
                            driverInfo.BusCycleTask = ((BusTaskItemZallanex)_cbBusCycle.SelectedItem).ToString();

                            int projHandle = deviceObject.MetaObject.ProjectHandle;
                            IMetaObject deviceStub = deviceObject.MetaObject;
                            // The device's language model is removed before the save; afterwards
                            // only the task config's model is put back.
                            SystemInstances.LanguageModelMgr.RemoveLanguageModelOfObject(projHandle, deviceStub.ObjectGuid);

                            // set parameters:
                            IParameter lst = deviceObject.DeviceParameterSet.GetParameter(1000);

                            if (lst != null)
                                lst.Value = comboBoxRunStop.SelectedValue.ToString();
                            ((IEditorView)DeviceEditorFrame).Editor.Save(true);

                            // Uses the current _comboIoApp selection, so an application just
                            // picked in _comboIoApp_SelectedIndexChanged is already taken into
                            // account.
                            IMetaObjectStub newTask = FindTaskConfigObject((IDeviceObject3)deviceObject);
                            if (newTask != null)
                            {
                                IMetaObject task = SystemInstances.ObjectMgr.GetObjectToRead(projHandle, newTask.ObjectGuid);
                                if (task != null && task.Object is ITaskConfigObject)
                                {
                                    ITaskConfigObject taskObj = (ITaskConfigObject)task.Object;
                                    SystemInstances.LanguageModelMgr.PutLanguageModel(taskObj, true);
                                }
                            }
                        }
                    }
                    else
                        Reload();
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Choosing the value "2" shows SafetyForm with the run mode warning. On Cancel,
        /// FillRunStopList reselects the stored value, and the save below writes that stored value
        /// back. For example, stored "0", pick "2", Cancel gives "0" again. After confirmation, "2"
        /// is saved.
        /// </summary>
        private void comboBoxRunStop_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this._bDuringFillRunStopList)
            {
                // Fires during FillRunStopList too; neither the confirmation nor the save runs
                // then, as the list passes through its first entry before the stored one.
                switch (this.comboBoxRunStop.SelectedValue.ToString())
                {
                    case "2":

                        using (SafetyForm sf = new SafetyForm(Resources.IXMETORDeviceEditor.RunModeWarningTitle, Resources.IXMETORDeviceEditor.RunModeWarningHeader, Resources.IXMETORDeviceEditor.RunModeWarningText))
                        {
                            if (sf.ShowDialog() == DialogResult.Cancel)
                                FillRunStopList();
                        }
                        break;
                }
            }
            // Saving is also skipped during Reload and during the nested refill, so only the
            // outermost user change saves.
            if (this._bReloadActive == false && !this._bDuringFillRunStopList)
                SaveSettings();
        }
    }
}
