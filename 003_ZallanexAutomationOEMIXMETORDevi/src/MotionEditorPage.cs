/*
 * Shows one device variable's parameters as an editable tree inside an editor frame, with a name
 * box, a description box and an optional device button. Reload builds the tree model from the
 * frame, takes the custom button from the model's checker, subscribes to the frame's mode changes
 * and fills the name box. Mode changes then refresh the matching tree node. The name is checked by
 * pattern on Validating, then written back and saved on Validated. Printing builds a separate
 * model and, when the checker can sort, emits group codes followed by their elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using _3S.CoDeSys;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Controls.Collections;
using _3S.CoDeSys.OnlineUI;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.IXMETORDeviceEditor.Resources;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    /// <summary>
    /// The page is bound to one variable index of the frame's hardware object. Both come from the
    /// two-argument constructor or from the EditorFrame and VariableIdx properties, and both must
    /// be set before Reload.
    /// </summary>
    [TypeGuid("{4D826164-220E-4851-816A-BF2BEC01E9ED}")]
    public class MotionEditorPage : UserControl, IMotionEditorPage
    {
        #region Designer

        private System.ComponentModel.IContainer components;
        private TreeTableView treeTableView;
        private Panel panelTop;
        private TextBox textBoxVariable;
        private Label lblVariable;
        private Panel panelBottom;
        private Panel panelCenter;
        private Button customButton;
        private TextBox lblDescription;
        private Legend legend1;

        /// <summary>
        /// Disposes designer-owned components only when called from Dispose, then lets the base
        /// release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && this._editorFrame != null)
            {
                this._editorFrame.ModeChanged -= new EventHandler<ModeChangedEventArgs>(editorFrame_ModeChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out three docked panels: the name label and box on top, the tree in the center, and
        /// the legend, description box and custom button at the bottom. Sizes and texts come from
        /// the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MotionEditorPage));
            this.treeTableView = new TreeTableView();
            this.panelTop = new Panel();
            this.textBoxVariable = new TextBox();
            this.lblVariable = new Label();
            this.panelBottom = new Panel();
            this.lblDescription = new TextBox();
            this.customButton = new Button();
            this.panelCenter = new Panel();
            this.legend1 = new Legend();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelCenter.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeTableView
            // 
            this.treeTableView.BackColor = SystemColors.Window;
            this.treeTableView.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.treeTableView, "treeTableView");
            this.treeTableView.DoNotShrinkColumnsAutomatically = true;
            this.treeTableView.GridLines = true;
            this.treeTableView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.treeTableView.HideSelection = true;
            this.treeTableView.ImmediateEdit = false;
            this.treeTableView.Indent = 20;
            this.treeTableView.KeepColumnWidthsAdjusted = true;
            this.treeTableView.Model = null;
            this.treeTableView.MultiSelect = false;
            this.treeTableView.Name = "treeTableView";
            this.treeTableView.OpenEditOnDblClk = true;
            this.treeTableView.ReadOnly = false;
            this.treeTableView.Scrollable = true;
            this.treeTableView.ShowLines = true;
            this.treeTableView.ShowPlusMinus = true;
            this.treeTableView.ShowRootLines = true;
            this.treeTableView.SelectionChanged += new EventHandler(this.treeTableView_SelectionChanged);
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.textBoxVariable);
            this.panelTop.Controls.Add(this.lblVariable);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Name = "panelTop";
            // 
            // textBoxVariable
            // 
            resources.ApplyResources(this.textBoxVariable, "textBoxVariable");
            this.textBoxVariable.Name = "textBoxVariable";
            this.textBoxVariable.Validated += new EventHandler(this.textBoxVariable_Validated);
            this.textBoxVariable.Validating += new CancelEventHandler(this.textBoxVariable_Validating);
            // 
            // lblVariable
            // 
            resources.ApplyResources(this.lblVariable, "lblVariable");
            this.lblVariable.Name = "lblVariable";
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.legend1);
            this.panelBottom.Controls.Add(this.lblDescription);
            this.panelBottom.Controls.Add(this.customButton);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.BackColor = SystemColors.Control;
            this.lblDescription.BorderStyle = BorderStyle.None;
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.ReadOnly = true;
            this.lblDescription.TabStop = false;
            // 
            // customButton
            // 
            resources.ApplyResources(this.customButton, "customButton");
            this.customButton.Name = "customButton";
            this.customButton.UseVisualStyleBackColor = true;
            this.customButton.Click += new EventHandler(this.customButton_Click);
            // 
            // panelCenter
            // 
            this.panelCenter.Controls.Add(this.treeTableView);
            resources.ApplyResources(this.panelCenter, "panelCenter");
            this.panelCenter.Name = "panelCenter";
            // 
            // legend1
            // 
            resources.ApplyResources(this.legend1, "legend1");
            this.legend1.Name = "legend1";
            // 
            // MotionEditorPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panelCenter);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelTop);
            this.Name = "MotionEditorPage";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.panelCenter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Last value given to the Editable setter. EnableTextBoxVariable reads it, so the name box
        /// stays disabled on a read-only page even after its text changes.
        /// </summary>
        private bool _editable = true;

        #region Constructor
        public MotionEditorPage()
        {
            InitializeComponent();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MotionEditorPage));
            // The legend texts come from the same resource file as the layout, paired with the two
            // node images used in the tree.
            legend1.SetLegend(resources.GetString("LegendText"), resources.GetString("Legend1"), resources.GetString("Legend2"),
                                IXMETORDeviceEditor.Resources.IXMETORDeviceEditor.img_child2, IXMETORDeviceEditor.Resources.IXMETORDeviceEditor.img_child);
        }

        public MotionEditorPage(IHardwareObjectEditorFrame editor, int variableIdx)
            : this()
        {
            this._editorFrame = editor;
            this._variableIdx = variableIdx;
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Reloads the name from the device and records it as the accepted value first, so a later
        /// failed validation reverts to the name current after the mode change. It then refreshes
        /// the affected tree node.
        /// </summary>
        private void editorFrame_ModeChanged(object sender, ModeChangedEventArgs e)
        {
            this.UpdateTextBoxVariable();
            this._oldVariableName = this.textBoxVariable.Text;
            this._oldVariableName2 = this.textBoxVariable.Text;

            this.RefreshMode(e.CounterIdx, e.FieldName);
        }

        //Editor 화면에서의 항목선택에 대한 Event Hnadler이다.
        private void treeTableView_SelectionChanged(object sender, EventArgs e)
        {
            // The description is the sixth cell of the first selected node. With nothing selected
            // the box is cleared, so stale text does not remain.
            SelectedTreeTableViewNodeCollection selectedNodes = this.treeTableView.SelectedNodes;
            if ( selectedNodes.Count == 0 )
                lblDescription.Text = string.Empty;
            else
                lblDescription.Text = selectedNodes[0].CellValues[5].ToString();
            lblDescription.Refresh();
        }

        //입력 Field에 Text를 임력한 후, 모델에 적용시키기 위한 Event이다.
        private void textBoxVariable_Validated(object sender, EventArgs e)
        {
            // Recording the accepted name first means the next invalid entry reverts to this one.
            this._oldVariableName = this.textBoxVariable.Text;
            this._oldVariableName2 = this.textBoxVariable.Text;
            IHardwareObject hardwareObject = this._editorFrame.GetHardwareObject(true);
            // The name is written through the frame's variable-name parameter. If that throws for
            // any reason, it is written straight to the hardware object instead, and either way
            // the variable is saved afterwards.
            try
            {
                _editorFrame.SetVarNameParameter(_variableIdx, textBoxVariable.Text);
            }
            catch
            {
                hardwareObject.SetVariable(_variableIdx, this.textBoxVariable.Text);
            }
            this._editorFrame.Save(this._variableIdx, true);
        }

        //변수명은 정해진 Rule을 따라야 하며 이로 인해 검색이 필요한지 확인하기 위한 Event이다.
        private void textBoxVariable_Validating(object sender, CancelEventArgs e)
        {
            // The pattern accepts a letter or underscore followed by letters, digits or
            // underscores: "Axis_1" passes, while "1Axis" and "Axis-1" fail. "A__B" passes the
            // pattern but is rejected by the double-underscore check.
            Regex regex = new Regex("^[a-zA-Z_][0-9a-zA-Z_]*$");
            // V3.0.1.1 : IO 카드에서 __을 사용하지 못하도록 수정
            if (!regex.IsMatch(textBoxVariable.Text) || textBoxVariable.Text.IndexOf("__") != -1)
            {
                // Restoring the last accepted name and cancelling keeps focus in the box, so
                // Validated, and with it the save, does not run for the bad text.
                this.textBoxVariable.Text = this._oldVariableName;
                e.Cancel = true;
            }
        }
        // 개별 Device의 버튼 처리를 위한 Evnet Handler
        private void customButton_Click(object sender, EventArgs e)
        {
            // The button does nothing unless Reload found a device button on the model checker.
            if(_customButton != null)
                _customButton.OnClick();
        }
        #endregion

        #region Member

        /// <summary>
        /// Source of the hardware object, the variable-name parameter and the save call; set by the
        /// constructor or the EditorFrame property.
        /// </summary>
        IHardwareObjectEditorFrame _editorFrame;
        /// <summary>
        /// Device-specific button behaviour taken from the model checker in Reload. It stays null
        /// when the checker does not provide one.
        /// </summary>
        IDeviceCustomButton _customButton;
        int _variableIdx;

        /// <summary>
        /// Last name accepted by validation or taken after a mode change. Validating restores it on
        /// invalid input.
        /// </summary>
        string _oldVariableName;
        /// <summary>
        /// Last name shown in the box. UpdateTextBoxVariable prefers the hardware object's variable
        /// over an empty parameter value only when that variable differs from this.
        /// </summary>
        string _oldVariableName2;

        /// <summary>
        /// Set when reading the variable-name parameter failed. It stops Reload from building the
        /// tree and makes the Editable setter do nothing.
        /// </summary>
        bool _unsupportedDevice;
        #endregion

        #region Implementation

        private void EnableTextBoxVariable()
        {
            // The box is disabled when the page is read-only or there is no name to edit, for
            // example when both the parameter value and the hardware variable are empty.
            if (!_editable || this.textBoxVariable.Text.Length == 0)
            {
                this.textBoxVariable.Enabled = false;
            }
            else
            {
                this.textBoxVariable.Enabled = true;  
            }
        }

        private void UpdateTextBoxVariable()
        {
            // With no hardware object the box is only disabled; its text and the stored names are
            // left as they were.
            IHardwareObject hardwareObject = this._editorFrame.GetHardwareObject(false);
            if (hardwareObject == null)
            {
                this.textBoxVariable.Enabled = false;
                return;
            }

            string varName = hardwareObject.GetVariable(_variableIdx);

            try
            {
                // 변수명에서 '를 제거
                string str = _editorFrame.GetVarNameParameterToRead(_variableIdx).Value.Replace("'", "");
                // Example: the parameter value "'Axis1'" becomes "Axis1" and is shown. If the
                // value is empty, the hardware object holds "Axis1" and the last shown name was
                // "", then "Axis1" is shown. If the last shown name was already "Axis1", the empty
                // value is shown instead.
                if (str == string.Empty && varName != string.Empty && varName != _oldVariableName2)
                    this.textBoxVariable.Text = varName;
                else
                    this.textBoxVariable.Text = str;

                this._oldVariableName2 = this.textBoxVariable.Text;
                this.EnableTextBoxVariable();
                this._unsupportedDevice = false;
            }
            catch (NullReferenceException)
            {
                // A null along the parameter read lands here. The hardware variable is shown, an
                // error with the object's name and the index is reported, and the page is locked.
                // Editable is set before the unsupported flag because the setter ignores calls
                // once the flag is true, so this order is what disables the tree nodes.
                this.textBoxVariable.Text = varName;
                this._oldVariableName2 = this.textBoxVariable.Text;

                string s = string.Format(IXMETORDeviceEditor.Resources.IXMETORDeviceEditor.UncompatibilityDevice, hardwareObject.MetaObject.Name, _variableIdx);
                _3S.CoDeSys.Core.SystemInstances.Engine.MessageService.Error(s);
                this.Editable = false;
                _unsupportedDevice = true;
            }
        }

        #endregion

        #region Public Method

        //Editor 정보가 생성자, Property로부터 온다.
        public IHardwareObjectEditorFrame EditorFrame
        {
            get
            {
				return _editorFrame;
            }
            set
            {
                _editorFrame = value;
            }
        }
        public int VariableIdx
        {
            get
            {
                return _variableIdx;
            }
            set
            {
                _variableIdx = value;
            }
        }

        public void Reload()
        {
            // The tree is cleared and rebuilt between BeginUpdate and EndUpdate, so the view
            // redraws once. For an unsupported device the tree is left empty.
            treeTableView.BeginUpdate();
            treeTableView.Clear();

            if (!_unsupportedDevice)
            {

                // Only an IMotionEditor frame supplies the model identifier. Other frames get no
                // model and no custom button, but still get the mode subscription and the name
                // update.
                if (_editorFrame is IMotionEditor)
                {
                    IMotionEditor editor = _editorFrame as IMotionEditor;

                    //Plugin으로부터 Model을 전달받고 Tree view에 세부 정보를 넘겨준다.
                    ParamTreeTableModel Model = ParamTreeTableModelBuilder.CreateModel(_editorFrame, _variableIdx, editor.ModelGUID);

                    if (Model != null)
                    {

                        treeTableView.Model = Model;

                        // 디바이스 단독의 버튼처리가 필요한 경우.
                        _customButton = Model.ModelChecker as IDeviceCustomButton; 

                        // The checker decides whether the button is shown and what it says.
                        if (_customButton != null)
                        {
                            customButton.Visible = _customButton.Visible();
                            customButton.Text = _customButton.Text();
                        }

                    }
                }

                if (this._editorFrame != null)
                {
                    this._editorFrame.ModeChanged -= new EventHandler<ModeChangedEventArgs>(editorFrame_ModeChanged);
                    this._editorFrame.ModeChanged += new EventHandler<ModeChangedEventArgs>(editorFrame_ModeChanged);
                }

                // Runs after the model is set, because a failing read calls the Editable setter,
                // which walks the model's nodes. The name shown counts as accepted, as after a
                // mode change, so an invalid entry reverts to it.
                UpdateTextBoxVariable();
                this._oldVariableName = this.textBoxVariable.Text;

            }
            treeTableView.ExpandAll();
            treeTableView.EndUpdate();
        }

        //주축과 보조축이 구분될 경우 Mode 변경에 따른 정보를 전달한다.
        public void RefreshMode(int variableIdx, string fieldName)
        {
            // A controller editor refreshes on every change. An object editor refreshes only when
            // the change came from a variable index other than this page's. The node is found by
            // field name under this page's root parameter and refreshed from it.
            if (_editorFrame is IHSCControllerEditor
                || (_editorFrame is IHSCObjectEditor && !(this._variableIdx == variableIdx)))
            {
                IHardwareObjectEditorFrame editorFrame = this._editorFrame;
                IHardwareObject hardwareObject = editorFrame.GetHardwareObject(false);
                if (hardwareObject == null)
                    return;
                IParameter rootElement = hardwareObject.GetParameterToRead(this._variableIdx);

                ParamTreeTableModel Model = treeTableView.Model as ParamTreeTableModel;
                if (Model != null)
                    Model.RefreshData(Model.FindNode(rootElement, fieldName), rootElement, fieldName);
            }
        }
        #endregion

        #region IMSDEditorPage

        public string PageIdentifier
        {
            get
            {
                // The same fixed identifier is returned for every instance of this page.
                return "MxxxMotionEditor";
            }
        }

        /// <summary>
        /// Setter only. It applies the value to every node of the current model, then updates the
        /// name box and repaints. When the tree holds no ParamTreeTableModel, no nodes are changed.
        /// </summary>
        public bool Editable
        {
            set
            {
                if (!_unsupportedDevice)
                {
                    ParamTreeTableModel Model = treeTableView.Model as ParamTreeTableModel;

                    List<ParamTreeTableNode> aList = Model != null ? Model.GetNodes() : new List<ParamTreeTableNode>();

                    foreach (ParamTreeTableNode node in aList)
                    {
                        node.Editable = value;
                    }
                    _editable = value;
                    EnableTextBoxVariable();
                    this.Refresh();
                }
            }
        }

        #endregion

        #region IEditorPage Member

        /// <summary>
        /// Positions are not supported, so selection requests always report failure.
        /// </summary>
        public bool TrySelect(long lPosition, int nOffset, int nLength)
        {
            return false;
        }

        public Control Control
        {
            get { return this; }
        }

        public Icon Icon
        {
            get { return null; }
        }

        public string PageName
        {
            get 
            {
                string str = String.Empty;
                // Example: a format of "Axis {0}" with index 2 gives "Axis 2". Frames that are not
                // IMotionEditor get an empty name.
                if (_editorFrame != null && _editorFrame is IMotionEditor)
                {
                    IMotionEditor editor = _editorFrame as IMotionEditor;
                    str = String.Format(editor.PageNameBaseFormat, this._variableIdx);
                }

                return str;
            }
        }
        #endregion IEditorPage Member


        #region IPrintableEx Member

        public IPrintPainterEx CreatePrintPainter(long nPosition, int nLength)
        {
            // Starts from an empty printer. That printer is returned when the frame is not a
            // motion editor, no model is built, the checker cannot sort, or there is no hardware
            // object.
            MXXXPrint.Printer printer = new MXXXPrint.Printer();
            if (_editorFrame != null && _editorFrame is IMotionEditor)
            {
                IMotionEditor editor = _editorFrame as IMotionEditor;

                //Plugin으로부터 Model을 전달받고 Raw data를 받아와 RawData List를 만들어 준다.
                ParamTreeTableModel Model = ParamTreeTableModelBuilder.CreateModel(_editorFrame, _variableIdx, editor.ModelGUID);

                if (Model != null)
                {
                    if (Model.ModelChecker is IDeviceParameterSorting)
                    {
                        IDeviceParameterSorting Sorting = Model.ModelChecker as IDeviceParameterSorting;
                        if (Sorting != null) // Need RawData Sorting
                        {   // Try, Catch로 하지 않고 NULL검사를 하는 이유는 최초의 에러인 Dialog나 Log가 제대로 되지 않기 때문이다.
                            IHardwareObjectEditorFrame editorFrame = this._editorFrame;
                            IHardwareObject hardwareObject = editorFrame.GetHardwareObject(false);
                            if (hardwareObject == null)
                                return printer;
                            IParameter rootElement = hardwareObject.GetParameterToRead(this._variableIdx);

                            // The checker filters the root's sub-elements, and the loop then
                            // interleaves group codes with elements. Example: elements E1, E2, E3
                            // in groups "G1", "G1", "G2" give ["G1", E1, E2, "G2", E3]. Leading
                            // elements whose group is empty get no header, because the running
                            // code starts empty.
                            IList<IDataElement> lstRaw = Sorting.FilterSubElement(rootElement.Id, String.Empty, rootElement.SubElements);

                            List<object> lstRawData = new List<object>();
                            String tmpGroupCode = String.Empty;
                            foreach (IDataElement element in lstRaw)
                            {
                                String groupCode = Sorting.SubElementGroup(rootElement.Id, element.Identifier);
                                if (groupCode != tmpGroupCode)
                                {
                                    tmpGroupCode = groupCode;
                                    lstRawData.Add(tmpGroupCode);
                                }
                                lstRawData.Add(element);
                            }

                            printer = new MXXXPrint.Printer(lstRawData);
                        }
                    }
                }
            }

            return printer;
        }

        #endregion
    }
}
