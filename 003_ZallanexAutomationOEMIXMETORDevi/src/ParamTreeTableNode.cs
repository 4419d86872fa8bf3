using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using System.Collections.Generic;
using System;
using Rescoll = Zallanex.Automation.OEM.IXMETORDeviceEditor.Resources.IXMETORDeviceEditor;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    /// <summary>
    /// Represent one node which must display in a ParamTreeTableModel inside a Pdoeditor
    /// </summary>
    class ParamTreeTableNode : ITreeTableNode
    {
        /// <summary>
        /// Object containing rules applied to strings and/or values handle by the UI the current node is linked to
        /// If a parameter is 'invalid' (hidden for instance), it should not be written to the device
        /// </summary>
        private IBaseDeviceParameterRules _modelChecker;

        /// <summary>
        /// type of the node
        /// </summary>
        private IconNodeType _nodeType;

        /// <summary>
        /// Ref PDO or module
        /// </summary>
        private string _parameter;

        /// <summary>
        /// Value the node is representing
        /// </summary>
        private GenericCellTreeTableViewCellData _value;

        /// <summary>
        /// Parameter type
        /// </summary>
        private string _type;

        /// <summary>
        /// Default parameter value
        /// </summary>
        private string _defaultValue;

        /// <summary>
        /// Parameter unit
        /// </summary>
        private string _unit;

        /// <summary>
        /// Description
        /// </summary>
        private string _description;

        /// <summary>
        /// Id of the linked parameter (see P3ID_XXXXX enum values)
        /// magical number to allow for correct mapping with an infamous Oem tag which never change...
        /// </summary>
        private long _parameterId;

        /// <summary>
        /// field linked to this node
        /// This name is copied verbatim in the OEM tag
        /// </summary>
        private string _fieldName;

        /// <summary>
        /// Model containing this node
        /// </summary>
        private ParamTreeTableModel _model;

        /// <summary>
        /// Parent node
        /// </summary>
        private ITreeTableNode _parent;

        /// <summary>
        /// Children nodes
        /// </summary>
        private List<ITreeTableNode> _children;

        // if true, editing is allowed (cell value can be updated)
        private bool _editable = true;

        // define node access right upon running node attached to the parameter
        private AccessRight _initialOffLineAccess;

        // define node access right upon running node attached to the parameter
        private AccessRight _initialOnLineAccess;

        /// <summary>
        /// Position filled upon modules config sorting (see ParamTreeTableModel.SortModules)
        /// indicate the position in the board
        /// </summary>
        private long _position;


        /// <summary>
        /// Allow for not updating the instance value upon reload when value is not saved
        /// process change not persited internally to ParamTreeTableModel.modelChecker
        /// so value and turned back to the data fetched from the OEM tag
        /// </summary>
        private static bool _isReloadAllowed = true;

        /// <summary>
        /// Type of node,defining icon to use when displaying the node
        /// </summary>
        public enum IconNodeType
        {
            /// <summary>
            /// Identify Section (PDO in, PDO out, etc)
            /// </summary>
            Section = 0,

            /// <summary>
            /// Identify a parameter (DO, AI, etc)
            /// </summary>
            Parameter,

            /// <summary>
            /// Parent signal(s)
            /// </summary>
            Parent,

            /// <summary>
            /// Signal
            /// </summary>
            Child,

            /// <summary>
            /// Programmable signal
            /// </summary>
            ChildProgrammable
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ParamTreeTableNode()
            : base()
        {
            _parameterId = -1;
            _fieldName = String.Empty;

            _nodeType = IconNodeType.Child;
            _parameter = String.Empty;
            _type = String.Empty;
            _defaultValue = String.Empty;
            _unit = String.Empty;
            _description = String.Empty;
            _children = new List<ITreeTableNode>();
            _position = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ParamTreeTableNode(ParamTreeTableModel model, string name, ITreeTableNode parent) : this()
        {
            _model = model;
            _parent = parent;
            _parameter = name;
        }

        /// <summary>
        /// Id accessor
        /// </summary>
        public long ParameterId
        {
            get{ return _parameterId; }
            set{ _parameterId = value; }
        }

        /// <summary>
        /// FieldName accessor
        /// </summary>
        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        public bool IsReloadAllowed
        {
            get { return _isReloadAllowed; }
        }

        /// <summary>
        /// Accessor property for _modelChecker
        /// </summary>
        public IBaseDeviceParameterRules ModelChecker
        {
            get { return _modelChecker; }
            set { _modelChecker = value; }
        }

        /// <summary>
        /// Accessor property for _editable
        /// </summary>
        public bool Editable
        {
            get { return _editable; }
            set { _editable = value; }
        }

        /// <summary>
        /// Accesors for access right savers
        /// </summary>
        public AccessRight InitialOffLineAccess {
            get { return _initialOffLineAccess; }
            set { _initialOffLineAccess = value; }
        }

        public AccessRight InitialOnLineAccess {
            get { return _initialOnLineAccess; }
            set { _initialOnLineAccess = value; }
        }

        /// <summary>
        /// Accessor property for _nodeType
        /// </summary>
        public IconNodeType NodeType { set { _nodeType = value; } }

        /// <summary>
        /// Accessor property for _parameter
        /// </summary>
        public string Parameter { set { _parameter = value; } }

        /// <summary>
        /// Accessor property for _type
        /// </summary>
        public string Type { set { _type = value; } }

        /// <summary>
        /// Accessor property for _defaultValue
        /// </summary>
        public string DefaultValue { set { _defaultValue = value; } }

        /// <summary>
        /// Accessor property for _unit
        /// </summary>
        public string Unit { set { _unit = value; } }

        /// <summary>
        /// Accessor property for _description
        /// </summary>
        public string Description { set { _description = value; } }

        /// <summary>
        /// Accessor property for _position
        /// </summary>
        public long Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Accessor method for _value
        /// </summary>
        /// <param name="intValue"></param>
        public void Value(string intValue)
        {
            string type = "";
            long min = Int32.MinValue;
            long max = Int32.MaxValue;
            bool signed = true;

            ExtractTypeInformation(ref type, ref min, ref max, ref signed);

            _value = new Range32CellTreeTableViewCellData(intValue, min, max, signed, null);
        }

        /// <summary>
        /// Accessor method for _value
        /// </summary>
        /// <param name="selection"></param>
        /// <param name="items"></param>
        public void Value(int selection, ICollection<IFixedChoiceData> items)
        {
            _value = new FixedChoiceCellTreeTableViewCellData(selection,
                new List<IFixedChoiceData>(items));
        }

        public bool IsEnable()
        {
            if (null != ModelChecker)
            {
                bool enable = ModelChecker.IsEnabled(ParameterId, FieldName);
                return enable;
            }
            else return true;
        }

        #region Private methods

        /// <summary>
        /// Extract type information into fields
        /// </summary>
        /// <param name="lType"></param>
        /// <param name="lMin"></param>
        /// <param name="lMax"></param>
        /// <param name="lSigned"></param>
        private void ExtractTypeInformation(ref string lType, ref long lMin, ref long lMax, ref bool lSigned)
        {
            const int TYPEPART = 0;
            const int MINPART = 1;
            const int MAXPART = 2;
            string typedecl = "(";

            int state = TYPEPART;
            int currentPos = 0;
            int prevPos = 0;
            while ((currentPos = _type.IndexOf(typedecl, prevPos)) > -1)
            {
                switch (state)
                {
                    case TYPEPART:
                        lType = _type.Substring(prevPos, currentPos - prevPos);
                        prevPos = currentPos + 1;
                        typedecl = ".";
                        state++;
                        break;
                    case MINPART:
                        lMin = Int64.Parse(_type.Substring(prevPos, currentPos - prevPos));
                        prevPos = currentPos + 2;
                        typedecl = ")";
                        state++;
                        break;
                    case MAXPART:
                        lMax = Int64.Parse(_type.Substring(prevPos, currentPos - prevPos));
                        prevPos = currentPos + 1;
                        break;
                }
            }

            if (state == TYPEPART)
            {
                lType = _type;
            }

            // BYTE, WORD, DWORD, LWORD, USINT, UINT, UDINT, ULINT => unsigned

            if ((lType == "BYTE")
                || (lType == "WORD")
                || (lType == "DWORD")
                || (lType == "USINT")
                || (lType == "UINT")
                || (lType == "UDINT")
                || (lType == "LWORD")
                || (lType == "ULINT"))
            {
                lSigned = false;
            }
        }

        #endregion Private methods



        #region ITreeTableNode Members

        /// <summary>
        /// Add a child node to _children
        /// </summary>
        /// <param name="child"></param>
        public void addChild(ITreeTableNode child) { _children.Add(child); }

        /// <summary>
        /// Accessor property for _children.Count
        /// </summary>
        public int ChildCount { get { return _children.Count; } }

        /// <summary>
        /// Accessor method for _children[index]
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ITreeTableNode GetChild(int index) { return _children[index]; }

        /// <summary>
        /// Returns _children.IndexOf(node)
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public int GetIndex(ITreeTableNode node) { return _children.IndexOf(node); }

        /// <summary>
        /// Returns the cell content for the given column
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public object GetValue(int columnIndex)
        {
            // Display a label in column 0 with an icon corresponding to the node status
            switch (columnIndex)
            {
                case 0:
                    switch (_nodeType)
                    {
                        case IconNodeType.Section:
                            return new IconLabelTreeTableViewCellData(Rescoll.img_directory, _parameter);
                        case IconNodeType.Parent:
                            return new IconLabelTreeTableViewCellData(Rescoll.img_parent, _parameter);
                        case IconNodeType.ChildProgrammable:
                            return new IconLabelTreeTableViewCellData(Rescoll.img_child2, _parameter);
                        default:
                            return new IconLabelTreeTableViewCellData(Rescoll.img_child, _parameter);
                    };
                case 1:
                    // if filter strings enabled, hiding button display the informative string
                    if ((null != ModelChecker) && (ModelChecker is IDeviceParameterFilterStrings))
                    {
                        return ((IDeviceParameterFilterStrings)ModelChecker).FilterTypeString(ParameterId, FieldName, _type);
                    }

                    return _type;
                case 2:
                    if (null == _value)
                    {
                        return string.Empty;
                    }

                    return _value;
                case 3:
                    // Set the selected value in the combo box
                    if ((null != _value) && (_value.Type == GenericCellDataType.FixedChoice))
                    {
                        FixedChoiceCellTreeTableViewCellData cbNode = _value as FixedChoiceCellTreeTableViewCellData;
                        foreach (object item in cbNode.Items)
                        {
                            IFixedChoiceData data = item as IFixedChoiceData;
                            if ((null != data) && data.Value.Equals(_defaultValue.ToString()))
                            {
                                return data.VisibleName;
                            }
                        }
                        
                    }
                    return _defaultValue;
                case 4:
                    return _unit;
                case 5:
                    return _description;
                default:
                    throw new ArgumentOutOfRangeException("columnIndex");
            }
        }

        /// <summary>
        /// Is node has at least a child ?
        /// </summary>
        public bool HasChildren { get { return ChildCount != 0; } }

        /// <summary>
        /// Call the _modelChecker's predicates to use rules related to each parameter upon creation of the widget
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public bool IsEditable(int columnIndex)
        {
            return _editable
                &&
                (
                    (_nodeType == IconNodeType.Child) ||
                    (_nodeType == IconNodeType.Parameter) ||
                    (_nodeType == IconNodeType.ChildProgrammable)
                )
                && IsEnable();
        }

        /// <summary>
        /// Accessor property for _parent
        /// </summary>
        public ITreeTableNode Parent { get { return _parent; } }

        /// <summary>
        /// Save the parameter value and raise event with parent node to force the rebuild
        /// </summary>
        /// <param name="columnIndex"></param>
        /// <param name="value"></param>
        public void SetValue(int columnIndex, object value)
        {
            if (columnIndex == 2)
            {
                // checks the rules to know if the value is valid
                if (null != ModelChecker)
                {
                    bool success = ModelChecker.CheckRules(ParameterId, FieldName, value);

                    // avoid changing value when validation returns false
                    if (!success)
                    {
                        return;
                    }
                }
            }

            switch (columnIndex)
            {
                case 0:
                    Parameter = (string)value;
                    break;
                case 1:
                    Type = (string)value;
                    break;
                case 2:
                    // Set the new value
                    _value = ((GenericCellTreeTableViewCellData)value);

                    if (null != ModelChecker)
                    {
                        // check if data must be extracted from a selection from a combo
                        object saveValue;
                        if (_value.Type == GenericCellDataType.FixedChoice)
                        {
                            FixedChoiceCellTreeTableViewCellData fixedChoice = _value as FixedChoiceCellTreeTableViewCellData;
                            saveValue = fixedChoice.Items[fixedChoice.Selection];
                        }
                        else
                        {
                            saveValue = _value;
                        }

                        
                        // no reload beacause of change notification (would loss the unsaved parameter)
                        _isReloadAllowed = false;
                        
                        // and save the value
                        ModelChecker.SaveValue(ParameterId, FieldName, saveValue);

                        _isReloadAllowed = true;
                    }

                    break;
                case 3:
                    DefaultValue = (string)value;
                    break;
                case 4:
                    Unit = (string)value;
                    break;
                case 5:
                    Description = (string)value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("columnIndex");
            }

            // updating model will redisplay whole tree control
            _model.RaiseChanged(new TreeTableModelEventArgs(
                Parent, (Parent != null ? Parent.GetIndex(this) : -1), this));
        }

        /// <summary>
        /// Swap children _children at index1 and index2
        /// </summary>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        public void SwapChildren(int index1, int index2)
        {
            ITreeTableNode aTmpNode = _children[index1];
            _children[index1] = _children[index2];
            _children[index2] = aTmpNode;
        }

        #endregion
    }
}
