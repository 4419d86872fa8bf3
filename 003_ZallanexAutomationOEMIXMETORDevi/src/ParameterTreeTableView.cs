/*
 * The page of ControllerEditor and ModuleEditor: the parameter tree that ParamTreeTableModelBuilder
 * builds from the editor's frame and from the rule plug-in the device description's editor tag
 * names, with the selected row's description and the rule's custom button below. A parameter that
 * changes outside the page is refreshed in its row, unless the page itself is saving it. A row can
 * be edited when its access right allows writing (the online right while an application of the
 * device, or of the controller it is plugged under, is logged in); the page rebuilds when the
 * online state changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.MxxxCore;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    public class ParameterTreeTableView : UserControl, IEditorPage
    {
        /// <summary>
        /// Set only by the ControllerEditor constructor; Reload checks it before the module editor,
        /// so it wins if both are set.
        /// </summary>
        private readonly ControllerEditor _controllerEditor;
        /// <summary>
        /// Set only by the ModuleEditor constructor, which passes the editor as its
        /// IXMETORBasicConnectorEditor; the page reads its ConnectorEditorFrame and ConnectorId on
        /// each Reload.
        /// </summary>
        private readonly IXMETORBasicConnectorEditor _connectorEditor;
        private readonly TreeTableView _treeTableView = new TreeTableView();
        private readonly CustomButtonPanel _customButtonPanel = new CustomButtonPanel();
        /// <summary>
        /// Replaced on every Reload by the model's checker when that checker implements
        /// IDeviceCustomButton; null otherwise, and clicks are then ignored.
        /// </summary>
        private IDeviceCustomButton _customButton;
        /// <summary>
        /// The frame whose OnlineStateChanged this page is subscribed to, or null; it becomes null
        /// when the current frame is not an IDeviceEditorFrame.
        /// </summary>
        private IDeviceEditorFrame _onlineFrame;

        public ParameterTreeTableView(ControllerEditor editor) : this()
        {
            _controllerEditor = editor;
        }

        public ParameterTreeTableView(ModuleEditor editor) : this()
        {
            _connectorEditor = editor;
        }

        /// <summary>
        /// The tree is added before the bottom panel so that docking gives the panel its strip
        /// first and the tree fills what remains.
        /// </summary>
        private ParameterTreeTableView()
        {
            _treeTableView.Dock = DockStyle.Fill;
            _treeTableView.GridLines = true;
            _treeTableView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            _treeTableView.Indent = 20;
            _treeTableView.MultiSelect = false;
            _treeTableView.OpenEditOnDblClk = true;
            _treeTableView.SelectionChanged += TreeTableView_SelectionChanged;
            _customButtonPanel.Dock = DockStyle.Bottom;
            _customButtonPanel.CustomButtonVisible = false;
            _customButtonPanel.CustomButtonClick += CustomButtonPanel_CustomButtonClick;
            Controls.Add(_treeTableView);
            Controls.Add(_customButtonPanel);
        }

        public Control Control { get { return this; } }

        public Icon Icon { get { return null; } }

        public string PageName { get { return Resources.IXMETORDeviceEditor.Configuration; } }

        public string PageIdentifier { get { return "IXMETORParameterPage"; } }

        public void Reload()
        {
            // If neither editor has a frame yet, model stays null: the tree is emptied, the button
            // hidden and the online subscription dropped.
            ParamTreeTableModel model = null;
            IDeviceObject device = null;
            object editorFrame = null;
            if (_controllerEditor != null && _controllerEditor.DeviceEditorFrame != null)
            {
                IDeviceEditorFrame frame = _controllerEditor.DeviceEditorFrame;
                device = frame.GetDeviceObject(false);
                Guid modelGuid = ZallanexInstances.ModulesConfiguration.GetModelGuid(device);
                model = ParamTreeTableModelBuilder.CreateModel(frame, modelGuid);
                editorFrame = frame;
            }
            else if (_connectorEditor != null && _connectorEditor.ConnectorEditorFrame != null)
            {
                IConnectorEditorFrame frame = _connectorEditor.ConnectorEditorFrame;
                IConnector connector = frame.GetConnector(_connectorEditor.ConnectorId, false);
                device = connector.GetDeviceObject();
                Guid modelGuid = ZallanexInstances.ModulesConfiguration.GetModelGuid(device, connector);
                model = ParamTreeTableModelBuilder.CreateModel(frame, _connectorEditor.ConnectorId, modelGuid);
                editorFrame = frame;
            }
            // Done on every reload so a changed frame moves the subscription; the same frame is
            // not subscribed twice.
            ListenToOnlineState(editorFrame as IDeviceEditorFrame);
            if (model != null)
            {
                bool online = IsLoggedIn(device);
                foreach (ParamTreeTableNode node in model.GetNodes())
                {
                    // Editability follows the current online state, for example a parameter whose
                    // offline access has Write but whose online access does not is locked while
                    // logged in.
                    node.Editable = ((online ? node.InitialOnLineAccess : node.InitialOffLineAccess) & AccessRight.Write) != 0;
                }
            }

            // Model swap and ExpandAll are batched so the tree repaints once.
            _treeTableView.BeginUpdate();
            _treeTableView.Model = model;
            _treeTableView.ExpandAll();
            _treeTableView.EndUpdate();

            _customButton = model != null ? model.ModelChecker as IDeviceCustomButton : null;
            _customButtonPanel.CustomButtonVisible = _customButton != null && _customButton.Visible();
            if (_customButton != null)
            {
                _customButtonPanel.CustomButtonText = _customButton.Text();
            }
            // The old selection's text no longer belongs to the new model.
            _customButtonPanel.Description = string.Empty;
        }

        /// <summary>
        /// Refreshes the row of a parameter changed outside the page. Skipped while the row's own
        /// edit is being saved, so the unsaved value is not read back.
        /// </summary>
        public void ConnectorEditorFrame_ParameterChanged(object sender, ParameterChangedEventArgs e)
        {
            // Model is null before the first Reload, and such events are dropped.
            ParamTreeTableModel model = _treeTableView.Model as ParamTreeTableModel;
            if (model == null || !ParamTreeTableModelBuilder.IsReloadAllowed(model, e.Parameter, e.Path))
            {
                return;
            }
            // An empty path updates just the parameter's own row, if it is found; any other path
            // refreshes the table under that path.
            if (e.Path == string.Empty)
            {
                ParamTreeTableNode node = model.FindNode(e.Parameter, e.Path);
                if (node != null)
                {
                    ParamTreeTableModelBuilder.UpdateNode(model, node, e.Parameter);
                }
            }
            else
            {
                ParamTreeTableModelBuilder.UpdateTable(model, e.Parameter, e.Path);
            }
        }

        private void ListenToOnlineState(IDeviceEditorFrame frame)
        {
            // Same frame means nothing to change; passing null only unsubscribes.
            if (frame == _onlineFrame)
            {
                return;
            }
            if (_onlineFrame != null)
            {
                _onlineFrame.OnlineStateChanged -= Frame_OnlineStateChanged;
            }
            _onlineFrame = frame;
            if (_onlineFrame != null)
            {
                _onlineFrame.OnlineStateChanged += Frame_OnlineStateChanged;
            }
        }

        /// <summary>
        /// A full rebuild is needed because each row's Editable flag depends on the online state.
        /// </summary>
        private void Frame_OnlineStateChanged(object sender, EventArgs e)
        {
            Reload();
        }

        /// <summary>Whether an application of the device, or of a device it is plugged under, is logged in.</summary>
        private static bool IsLoggedIn(IDeviceObject device)
        {
            // Walks from the device up through its parents; at each level it checks the children
            // of each sub-object for application objects and returns true at the first logged-in
            // one. A null device or reaching an empty parent guid gives false.
            IMetaObject meta = device == null ? null : device.MetaObject;
            while (meta != null)
            {
                foreach (Guid logic in meta.SubObjectGuids)
                {
                    foreach (Guid child in SystemInstances.ObjectMgr.GetMetaObjectStub(meta.ProjectHandle, logic).SubObjectGuids)
                    {
                        if (typeof(IApplicationObject).IsAssignableFrom(SystemInstances.ObjectMgr.GetMetaObjectStub(meta.ProjectHandle, child).ObjectType)
                            && SystemInstances.OnlineMgr.GetApplication(child).IsLoggedIn)
                        {
                            return true;
                        }
                    }
                }
                // An empty parent guid marks the top of the tree and ends the walk.
                meta = meta.ParentObjectGuid == Guid.Empty ? null : SystemInstances.ObjectMgr.GetObjectToRead(meta.ProjectHandle, meta.ParentObjectGuid);
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes so the frame no longer calls Reload on a disposed control.
                ListenToOnlineState(null);
            }
            base.Dispose(disposing);
        }

        private void TreeTableView_SelectionChanged(object sender, EventArgs e)
        {
            var selectedNodes = _treeTableView.SelectedNodes;
            // MultiSelect is off, so only the first selected row matters; its Description cell
            // fills the panel, and no selection clears it.
            _customButtonPanel.Description = selectedNodes.Count == 0 ? string.Empty : selectedNodes[0].CellValues[(int)Constants.ColumnIndex.Description].ToString();
            _customButtonPanel.Refresh();
        }

        private void CustomButtonPanel_CustomButtonClick(object sender, EventArgs e)
        {
            if (_customButton != null)
            {
                // The rule's own handler; this page does not reload after it.
                _customButton.OnClick();
            }
        }
    }
}
