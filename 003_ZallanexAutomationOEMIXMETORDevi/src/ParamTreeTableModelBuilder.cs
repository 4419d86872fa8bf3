using System;
using System.Collections.Generic;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Components;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    /// <summary>
    /// This class is used to build a model of type ParamTreeTableModel
    /// from a parameter set (with or without EDS extensions)
    /// </summary>
    internal class ParamTreeTableModelBuilder
    {
        private IBaseDeviceParameterRules _modelChecker;

        #region Private routines

        /// <summary>
        /// Constructor on an object of the class IConnectorEditorFrame
        /// </summary>
        /// <param name="connectorEditorFrame">
        /// An instance of the class IConnectorEditorFrame from which the model is built.
        /// </param>
        private ParamTreeTableModelBuilder(IConnectorEditorFrame connectorEditorFrame, int connectorId, Guid modelGuid)
        {
            if (connectorEditorFrame == null)
            {
                throw new ArgumentNullException("connectorEditorFrame");
            }
            // Guid.Empty means no rule plug-in is wanted, and the model is built without
            // filtering, sorting or validation.
            if (modelGuid != Guid.Empty)
            {
                try
                {
                    // With "as", a component of the wrong interface gives null and is silently
                    // ignored rather than failing.
                    IExpansionParameterRules expInstance = ComponentManager.Singleton.CreateInstance(modelGuid) as IExpansionParameterRules;
                    if (expInstance != null)
                    {
                        expInstance.Initialize(connectorEditorFrame, connectorId);
                        this._modelChecker = expInstance;
                    }
                }
                catch (TypeNotFoundException exc)
                {
                    System.Console.WriteLine("Error: no plugin matching ModelGUI in devdesc");
                    System.Console.WriteLine(exc.Message);
                }
            }
        }

        /// <summary>
        /// Constructor on an object of the class IDeviceEditorFrame
        /// </summary>
        /// <param name="deviceEditorFrame">
        /// An instance of the class IDeviceEditorFrame from which the model is built.
        /// </param>
        private ParamTreeTableModelBuilder(IDeviceEditorFrame deviceEditorFrame, Guid modelGuid)
        {
            if (deviceEditorFrame == null)
            {
                throw new ArgumentNullException("deviceEditorFrame");
            }
            if (modelGuid != Guid.Empty)
            {
                // Unlike the connector constructor, TypeNotFoundException is not caught here. It
                // reaches CreateModel, which returns null for the whole model.
                IControllerParameterRules devInstance = ComponentManager.Singleton.CreateInstance(modelGuid) as IControllerParameterRules;
                if (devInstance != null)
                {
                    devInstance.Initialize(deviceEditorFrame);
                    this._modelChecker = devInstance;
                }
            }
        }

        /// <summary>
        /// Constructor on an object of the class IHardwareObjectEditorFrame
        /// </summary>
        /// <param name="hardwareEditorFrame">
        /// An instance of the class IHardwareObjectEditorFrame from which the model is built.
        /// </param>
        private ParamTreeTableModelBuilder(IHardwareObjectEditorFrame hardwareEditorFrame, int counter, Guid modelGuid)
        {
            if (hardwareEditorFrame == null)
            {
                throw new ArgumentNullException("hardwareEditorFrame");
            }
            if (modelGuid != Guid.Empty)
            {
                IHardwareObjectParameterRules hardInstance = ComponentManager.Singleton.CreateInstance(modelGuid) as IHardwareObjectParameterRules;
                if (hardInstance != null)
                {
                    hardInstance.Initialize(hardwareEditorFrame, counter);
                    this._modelChecker = hardInstance;
                }
            }
        }

        #endregion

        #region Public routines

        /////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Create a treetable model from the desired editor frame
        /// </summary>
        /// <param name="connectorEditorFrame">An instance of a connector editor frame object</param>
        /// <param name="modelGuid">A GUID of a model checker object</param>
        /// <returns>An instance of a ParamTreeTableModel object</returns>
        public static ParamTreeTableModel CreateModel(IConnectorEditorFrame connectorEditorFrame, int iConnectorID, Guid modelGuid)
        {
            bool showConfigParameter = true;

            if (connectorEditorFrame == null)
            {
                throw new ArgumentNullException("connectorEditorFrame");
            }

            IConnector connector = connectorEditorFrame.GetConnector(iConnectorID, false);
            foreach (ICustomItem item in connector.CustomItems)
            {
                // A single custom item whose name starts with "se:" is enough to switch off the
                // "Delay" rule in InitializeModel. Without one, that parameter is hidden.
                if (item.Name.StartsWith("se:"))
                {
                    showConfigParameter = false;
                    break;
                }
            }

            // The check below only covers a null parameter set. A null connector from GetConnector
            // has already thrown on CustomItems above.
            IParameterSet parameterSet = connector.HostParameterSet;
            if (parameterSet == null)
            {
                return null;
            }

            ParamTreeTableModelBuilder builder;

            // Create the EDS extension parameter model checker class
            try
            {
                // This only raises ArgumentNullException or errors from the rule plug-in's
                // Initialize. TypeNotFoundException is caught inside the constructor, so a missing
                // plug-in still builds the model, just without a model checker.
                builder = new ParamTreeTableModelBuilder(connectorEditorFrame, iConnectorID, modelGuid);
            }
            catch (Exception clsException)
            {
                System.Console.WriteLine("Error while creating ModelBuilder");
                System.Console.WriteLine(clsException.Message);
                return null;
            }

            // Initialize parameter ParamTreeTableModel

            ParamTreeTableModel ttm = builder.InitializeModel(parameterSet, showConfigParameter);
            // The model checker is null when no GUID was given or the plug-in does not implement
            // the expected interface. The model must cope with no rule plug-in.
            ttm.ModelChecker = builder._modelChecker;

            return ttm;
        }

        /// <summary>
        /// Create a treetable model from the desired editor frame
        /// </summary>
        /// <param name="deviceEditorFrame">An instance of a device editor frame object</param>
        /// <param name="modelGuid">A GUID of a model checker object</param>
        /// <returns>An instance of a ParamTreeTableModel object</returns>
        public static ParamTreeTableModel CreateModel(IDeviceEditorFrame deviceEditorFrame, Guid modelGuid)
        {
            if (deviceEditorFrame == null)
            {
                throw new ArgumentNullException("deviceEditorFrame");
            }

            // GetDeviceObject(false) is dereferenced directly, so a null device object throws
            // rather than returning null.
            IParameterSet parameterSet = deviceEditorFrame.GetDeviceObject(false).DeviceParameterSet;

            if (parameterSet == null)
            {
                return null;
            }

            ParamTreeTableModelBuilder builder;
            
            // Create the EDS extension parameter model checker class
            try
            {
                builder = new ParamTreeTableModelBuilder(deviceEditorFrame, modelGuid);
            }
            catch (Exception clsException)
            {
                System.Console.WriteLine("Error while creating ModelBuilder");
                System.Console.WriteLine(clsException.Message);
                return null;
            }

            // Initialize parameter ParamTreeTableModel
            ParamTreeTableModel ttm = builder.InitializeModel(parameterSet);
            ttm.ModelChecker = builder._modelChecker;

            return ttm;
        }

        /// <summary>
        /// Create a treetable model from the desired editor frame
        /// </summary>
        /// <param name="hardwareEditorFrame">An instance of a hardware object editor frame object</param>
        /// <param name="modelGuid">A GUID of a model checker object</param>
        /// <returns>An instance of a ParamTreeTableModel object</returns>
        public static ParamTreeTableModel CreateModel(IHardwareObjectEditorFrame hardwareEditorFrame, int counter, Guid modelGuid)
        {
            if (hardwareEditorFrame == null)
            {
                throw new ArgumentNullException("hardwareEditorFrame");
            }

            ParamTreeTableModelBuilder builder;

            // Create the EDS extension parameter model checker class
            try
            {
                builder = new ParamTreeTableModelBuilder(hardwareEditorFrame, counter, modelGuid);
            }
            catch (Exception clsException)
            {
                System.Console.WriteLine("Error while creating ModelBuilder");
                System.Console.WriteLine(clsException.Message);
                return null;
            }

            // Initialize parameter ParamTreeTableModel
            ParamTreeTableModel ttm = builder.InitializeModel(hardwareEditorFrame, counter);
            ttm.ModelChecker = builder._modelChecker;

            return ttm;
        }

        /// <summary>
        /// InitializeModel from a parameter set
        /// </summary>
        /// <param name="parameterSet">A reference to a parameter set</param>
        /// <returns>An instance of a ParamTreeTableModel object</returns>
        protected ParamTreeTableModel InitializeModel(IParameterSet parameterSet)
        {
            return InitializeModel(parameterSet, false);
        }

        /// <summary>
        /// InitializeModel from a parameter set
        /// </summary>
        /// <param name="parameterSet">A reference to a parameter set</param>
        /// <returns>An instance of a ParamTreeTableModel object</returns>
        protected ParamTreeTableModel InitializeModel(IParameterSet parameterSet, bool showConfigParameter)
        {
            ParamTreeTableModel ttm = new ParamTreeTableModel();

            if (_modelChecker != null)
            {
                // The handler is attached before any node exists, so events raised while nodes are
                // built reach the model during population.
                _modelChecker.parameterModified += new ParameterModified(ttm.modelChecker_parameterModified);
            }

            Dictionary<SectionZallanex, ParamTreeTableNode> rootNodes = new Dictionary<SectionZallanex, ParamTreeTableNode>();

            ICollection<IParameter> parameters = null;
            // A sorter can remove parameters or change their order. The order it returns is the
            // display order, and it decides which parent sections get created first.
            IDeviceParameterSetSorting sorter = _modelChecker as IDeviceParameterSetSorting;
            if (sorter != null)
            {
                parameters = sorter.FilterParameters(parameterSet);
            }
            else
            {
                parameters = new List<IParameter>();
                foreach (IParameter param in parameterSet)
                {
                    parameters.Add(param);
                }
            }

            // Build the root nodes
            foreach (IParameter2 param in parameters)
            {
                // Only parameters that can be read offline are shown. Write-only and no-access
                // ones are skipped.
                if (param.GetAccessRight(false) != AccessRight.None && param.GetAccessRight(false) != AccessRight.Write)
                {
                    // Only parameters that are not channels
                    if (param.ChannelType == ChannelType.None)
                    {
                        if (param.DiagType != DiagType.None)
                        {
                            // Diagnostic parameters are not displayed
                            continue;
                        }

                        // The Delay parameter is hidden when configuration parameters are shown
                        if (showConfigParameter == true && param.VisibleName == "Delay")
                        {
                            continue;
                        }
                        ITreeTableNode treeTableNode = BuildParameterModel(ttm, param);
                        if (treeTableNode != null)
                        {
                            IParameterSection section = param.Section;

                            if (section != null)
                            {
                                // A section node is only ever reached through the dictionary, so
                                // every child of the same section, named by its full dotted path,
                                // lands under one node, even when the parameters are not listed
                                // together.
                                GetSectionNode(ttm, rootNodes, section).addChild(treeTableNode);
                            }
                            else
                            {
                                ttm.AddRootNode(treeTableNode);
                            }
                        }
                    }
                }
            }

            // FinalizePopulate must follow every AddRootNode and addChild call.
            ttm.FinalizePopulate();

            return ttm;
        }

        /// <summary>
        /// Builds a dotted path from the top section down, for example "Module.Inputs.Analog" for
        /// section Analog under Inputs under Module.
        /// </summary>
        private static string GetSectionFullName(IParameterSection parameterSection)
        {
            if (parameterSection.Section == null)
            {
                // Top level section 
                return parameterSection.Name;
            }
            else
            {
                return GetSectionFullName(parameterSection.Section) + "." + parameterSection.Name;
            }
        }

        /// <summary>
        /// Returns the node of a section, creating it and its missing parent sections if needed.
        /// Sections are matched by full path, not by short name: two sections both named
        /// "General" under different parents get separate nodes, while the node text shows only
        /// the short name ("Inputs" even when the key is "Module.Inputs").
        /// </summary>
        private static ParamTreeTableNode GetSectionNode(ParamTreeTableModel ttm, Dictionary<SectionZallanex, ParamTreeTableNode> rootNodes, IParameterSection section)
        {
            SectionZallanex ssection = new SectionZallanex(GetSectionFullName(section), section.Name);
            ParamTreeTableNode current;
            if (!rootNodes.TryGetValue(ssection, out current))
            {
                current = new ParamTreeTableNode(ttm, ssection.ToString(), null);
                current.NodeType = ParamTreeTableNode.IconNodeType.Section;
                rootNodes.Add(ssection, current);
                if (section.Section == null)
                {
                    ttm.AddRootNode(current);
                }
                else
                {
                    GetSectionNode(ttm, rootNodes, section.Section).addChild(current);
                }
            }
            return current;
        }

        /// <summary>
        /// InitializeModel from a hardware object
        /// </summary>
        /// <param name="hardwareEditorFrame">A reference to the hardware object editor frame</param>
        /// <returns>An instance of a ParamTreeTableModel object</returns>
        protected ParamTreeTableModel InitializeModel(IHardwareObjectEditorFrame hardwareEditorFrame, int counter)
        {
            ParamTreeTableModel ttm = new ParamTreeTableModel();
            if (this._modelChecker != null)
            {
                this._modelChecker.parameterModified += new ParameterModified(ttm.modelChecker_parameterModified);
            }

            // Sections here are keyed by short name only, and nested sections are flattened to
            // roots. Only one parameter is added, so no sibling sections can clash.
            Dictionary<string, ParamTreeTableNode> rootNodes = new Dictionary<string, ParamTreeTableNode>();

            IHardwareObject hardwareObject = hardwareEditorFrame.GetHardwareObject(false);
            if (hardwareObject == null)
            {
                return ttm;
            }

            // For each parameter
            IParameter param = hardwareObject.GetParameterToRead(counter);
            IParameter2 param2 = param as IParameter2;
            // Only non-diagnostic parameters that are not channels
            if (param != null && param.ChannelType == ChannelType.None && param2.DiagType == DiagType.None)
            {
                ITreeTableNode treeTableNode = BuildParameterModel(ttm, param);
                if (treeTableNode != null)
                {
                    // Find the parent parameter
                    IParameterSection section = param.Section;

                    if (section != null)
                    {
                        if (!rootNodes.ContainsKey(section.Name))
                        {
                            ParamTreeTableNode current = new ParamTreeTableNode(ttm, section.Name, null);
                            current.NodeType = ParamTreeTableNode.IconNodeType.Section;
                            ttm.AddRootNode(current);

                            rootNodes[section.Name] = current;
                        }

                        rootNodes[section.Name].addChild(treeTableNode);
                    }
                    else
                    {
                        ttm.AddRootNode(treeTableNode);
                    }
                }
            }

            ttm.FinalizePopulate();

            return ttm;
        }

        /// <summary>
        /// Recursively read all informations of the parameter.
        /// </summary>
        /// <param name="ttm">The current tree table model</param>
        /// <param name="param">The parameter to parse</param>
        /// <returns>Return the model containing informations about the parameter</returns>
        private ITreeTableNode BuildParameterModel(ParamTreeTableModel ttm, IParameter param)
        {   
            // The node is built fully before it is attached to a parent. Callers add it
            // themselves.
            ParamTreeTableNode current = new ParamTreeTableNode(ttm, param.VisibleName, null);
            current.NodeType = ParamTreeTableNode.IconNodeType.Parameter;
            current.Type = param.GetTypeString();
            current.DefaultValue = param.DefaultValue;
            current.Description = param.Description;
            current.Unit = param.Unit;
            current.ParameterId = param.Id;
            current.InitialOffLineAccess = param.GetAccessRight(false);
            current.InitialOnLineAccess = param.GetAccessRight(true);

            // Add the tag and the link
            IDataElement2 elementWithPosition = param as IDataElement2;
            if (elementWithPosition != null)
            {
                current.Position = elementWithPosition.LanguageModelPositionId;
            }
            if (param.HasSubElements)
            {
                // For a structure, analyze recursively 
                current.NodeType = ParamTreeTableNode.IconNodeType.Parent;
                current.ParameterId = param.Id;

                // Get subelements
                List<IDataElement> subelements = null;
                IDeviceParameterSorting sorter = _modelChecker as IDeviceParameterSorting;
                if (sorter != null)
                {
                    // If FilterSubElement returns null, the whole structured parameter is dropped.
                    // current becomes null and the caller adds nothing.
                    subelements = sorter.FilterSubElement(param.Id, string.Empty, param.SubElements);
                    if (subelements == null)
                    {
                        current = null;
                    }
                }
                else
                {
                    subelements = new List<IDataElement>();
                    foreach (IDataElement element in param.SubElements)
                    {
                        subelements.Add(element);
                    }
                }

                if (subelements != null)
                {
                    //need to pass group information
                    Dictionary<string, ParamTreeTableNode> groupNodes = new Dictionary<string, ParamTreeTableNode>();
                    foreach (IDataElement ide in subelements)
                    {
                        if (ide != null)
                        {
                            ParamTreeTableNode parent = current;
                            if (sorter != null)
                            {
                                // A null or empty group puts the sub-element directly under the
                                // parameter. Each distinct group name gets one intermediate node,
                                // created when that name first appears, in sorter order.
                                string group = sorter.SubElementGroup(param.Id, ide.Identifier);
                                if (group != null && group != string.Empty)
                                {
                                    if (!groupNodes.ContainsKey(group))
                                    {
                                        //create group parent node
                                        ParamTreeTableNode groupnode = new ParamTreeTableNode(ttm, group, null);
                                        groupnode.NodeType = ParamTreeTableNode.IconNodeType.Parent;

                                        //keep reference
                                        groupNodes[group] = groupnode;
                                        parent.addChild(groupNodes[group]);
                                    }
                                    parent = groupNodes[group];
                                }
                            }

                            // BuildParameterChild gets the group node as its parent, so the
                            // child's parent link matches the node it is added to.
                            ParamTreeTableNode paramChild = BuildParameterChild(ttm, parent, param.Id, ide);
                            // Every child carries the parent parameter's Id plus its own
                            // identifier as FieldName. FindNode and UpdateTable use that pair to
                            // locate the row again.
                            paramChild.ParameterId = param.Id;
                            paramChild.FieldName = ide.Identifier;
                            parent.addChild(paramChild);
                        }
                    }
                }
            }
            else
            {
                if (param.IsEnumeration)
                {
                    // if the parameter is a enumeration type
                    IEnumerationDataElement enumtype = param as IEnumerationDataElement;
                    if (enumtype != null)
                    {
                        // set the value enumeration and the description list
                        int valueEnumeration = enumtype.GetValueEnumerationIndex();
                        IList<IFixedChoiceData> fixedChoiceList = ConvertToEnumValue(enumtype);

                        IDeviceParameterFiltering filter = _modelChecker as IDeviceParameterFiltering;
                        if (filter != null)
                        {
                            // The list is filtered before the index. The index the filter returns
                            // must refer to the filtered list, not the original enumeration.
                            fixedChoiceList = filter.FilterChoiceData(param.Id, string.Empty, fixedChoiceList);
                            valueEnumeration = filter.FilterChoiceIndex(param.Id, string.Empty, valueEnumeration);
                        }
                        current.Value(valueEnumeration, fixedChoiceList);
                    }
                }
                else if (param.BaseType == "BOOL")
                {
                    // The parameter is a boolean, insert a list of a boolean
                    int baseValue = GetValueEnumerationIndex(param);
                    IList<IFixedChoiceData> refList = BuildBooleanEnumeration();
                    current.Value(baseValue, refList);
                }
                else
                {
                    // Else, update the value
                    current.Value(param.Value);
                }

                // Only leaf parameter nodes get the model checker. Structure nodes keep none.
                current.ModelChecker = _modelChecker;
            }

            return current;
        }

        /// <summary>
        /// Build children for an installed module
        /// </summary>
        /// <param name="ttm">The current tree table model</param>
        /// <param name="treeTableNode">The current tree table node</param>
        /// <param name="paramID">The group-identifier of the parameter</param>
        /// <param name="ide">The current on line description element</param>
        /// <returns>Update the current tree table node</returns>
        private ParamTreeTableNode BuildParameterChild(ParamTreeTableModel ttm, ITreeTableNode treeTableNode, long paramID, IDataElement ide)
        {
            ParamTreeTableNode current = new ParamTreeTableNode(ttm, ide.VisibleName, treeTableNode);

            bool bHasProgrammableTag = false;

            foreach (ICustomItem item in ide.CustomItems)
            {
                if (item.Name == Constants.CustomProgrammable)
                {
                    bHasProgrammableTag = true;
                }
            }

            if (bHasProgrammableTag)
            {
                // Programmable channel
                current.NodeType = ParamTreeTableNode.IconNodeType.ChildProgrammable;

            }
            else
            {
                current.NodeType = ParamTreeTableNode.IconNodeType.Child;
            }

            current.Type = ide.GetTypeString();
            current.DefaultValue = ide.DefaultValue;
            current.Description = ide.Description;
            current.Unit = ide.Unit;
            current.ModelChecker = _modelChecker;
            current.InitialOffLineAccess = ide.GetAccessRight(false);
            current.InitialOnLineAccess = ide.GetAccessRight(true);

            // Add the tag and the link
            IDataElement2 elementWithPosition = ide as IDataElement2;
            if (elementWithPosition != null)
            {
                current.Position = elementWithPosition.LanguageModelPositionId;
            }
            // Initialize value
            InitializeValue(paramID, ide, current, _modelChecker as IDeviceParameterFiltering);
            
            return current;
        }

        /// <summary>
        /// Initialize the current element inside the tree table node
        /// </summary>
        /// <param name="parameterId">The identifier of the parameter</param>
        /// <param name="ide">The on line description element to initialize</param>
        /// <param name="current">Update the tree table node</param>
        private static void InitializeValue(long parameterId, IDataElement ide, ParamTreeTableNode current, IDeviceParameterFiltering filter)
        {
            if (ide.IsEnumeration)
            {
                // if the parameter is a enumeration type
                IEnumerationDataElement enumtype = ide as IEnumerationDataElement;
                if (enumtype != null)
                {
                    // set the value enumeration and the description list
                    int valueEnumeration = enumtype.GetValueEnumerationIndex();
                    IList<IFixedChoiceData> fixedChoiceList = ConvertToEnumValue(enumtype);

                    if (filter != null)
                    {
                        // The default value is turned into its visible name before filtering, so
                        // it can still be found even if the filter hides or renumbers that choice.
                        if (ide.Identifier == Constants.ScopeEnum || ide.Identifier == Constants.OutputScopeEnum)
                        {
                            // To handle the translation in UpdateModel for those parameters
                            foreach (IFixedChoiceData enumdata in fixedChoiceList)
                            {
                                // to find translation of defalult value
                                if (enumdata.Value == ide.DefaultValue)
                                {
                                    current.DefaultValue = enumdata.VisibleName;
                                }
                            }
                        }

                        // Hide some enumeration value or renumber the value list
                        fixedChoiceList = filter.FilterChoiceData(parameterId, ide.Identifier, fixedChoiceList);
                        valueEnumeration = filter.FilterChoiceIndex(parameterId, ide.Identifier, valueEnumeration);

                        if (ide.Identifier == Constants.UpDownCountMode)
                        {
                            // To handle the translation in UpdateModel for those parameters
                            current.DefaultValue = fixedChoiceList[0].VisibleName;
                        }
                    }

                    current.Value(valueEnumeration, fixedChoiceList);
                }
            }
            else if (ide.BaseType == "BOOL")
            {
                // The parameter is a boolean, insert a list of a boolean
                int baseValue = GetValueEnumerationIndex(ide);
                IList<IFixedChoiceData> refList = BuildBooleanEnumeration();
                current.Value(baseValue, refList);
            }
            else
            {
                // Else, update the value
                current.Value(ide.Value);
            }
        }

        /// <summary>
        /// Build a boolean enumeration
        /// </summary>
        /// <returns>The boolean enumeration list</returns>
        private static IList<IFixedChoiceData> BuildBooleanEnumeration()
        {
            // The order must match GetValueEnumerationIndex: index 0 is FALSE and index 1 is TRUE.
            IList<IFixedChoiceData> enumerationList = new List<IFixedChoiceData>();
            enumerationList.Add(new EnumData("FALSE", "0"));
            enumerationList.Add(new EnumData("TRUE", "1"));
            return enumerationList;
        }

        /// <summary>
        /// Get the value enumeration of a dataelement
        /// </summary>
        /// <param name="dataElement">The data element</param>
        /// <returns>The value enumeration; 0 = FALSE, 1 = TRUE</returns>
        private static int GetValueEnumerationIndex(IDataElement dataElement)
        {
            // Any value other than exactly "FALSE", including "0", "false" or an empty string,
            // maps to index 1 (TRUE).
            return (dataElement.Value == "FALSE") ? 0 : 1;
        }

        /// <summary>
        /// Convert the value enumeration into a real element in a list of choice
        /// </summary>
        /// <param name="iede">The enumeration data element</param>
        /// <returns>The list of choice</returns>
        private static IList<IFixedChoiceData> ConvertToEnumValue(IEnumerationDataElement iede)
        {
            IList<IFixedChoiceData> enumDataList = new List<IFixedChoiceData>();
            // For each enumeration value
            foreach (IEnumerationValue iev in iede.EnumerationValues)
            {
                // Create a new enumeration data
                enumDataList.Add(new EnumData(iev.VisibleName, iede.GetValueForEnumeration(iev)));
            }
            return enumDataList;
        }

        #endregion

        #region Update routines

        /// <summary>
        /// This function updates a specific node in parameter tree through.
        /// </summary>
        /// <param name="treeTableModel">the treetable model to be refreshed</param>
        /// <param name="param">The parameter to refresh</param>
        /// <param name="path">the sub element or element path of the parameter to update</param>
        public static void UpdateTable(ITreeTableModel treeTableModel, IParameter param, string path)
        {
            ParamTreeTableModel ptrModel = treeTableModel as ParamTreeTableModel;
            if (ptrModel != null)
            {
                ParamTreeTableNode current = ptrModel.FindNode(param, path);
                if (current != null)
                {
                    // Uses the node's FieldName to index the parameter, so the node must be a
                    // sub-element child. A row that is a plain parameter has no FieldName set.
                    UpdateNode(treeTableModel, current, param[current.FieldName]);
                }
            }
        }

        /// <summary>
        /// Update a specific node in tree table model by finding a parameter in parameter set
        /// </summary>
        /// <param name="iTreeTableModel">the current treetable model to be refreshed</param>
        /// <param name="node">the node to update</param>
        /// <param name="ide">the element to update</param>
        public static void UpdateNode(ITreeTableModel iTreeTableModel, ParamTreeTableNode node, IDataElement ide)
        {
            // Runs the same value setup as the initial build, so filtering and default-value
            // translation are applied again on refresh.
            InitializeValue(node.ParameterId, ide, node, node.ModelChecker as IDeviceParameterFiltering);

            // The tree node has changed
            iTreeTableModel.RaiseChanged(new TreeTableModelEventArgs(node.Parent,
                                                                     (node.Parent != null) ? node.Parent.GetIndex(node) : -1,
                                                                     node));
        }

        /// <summary>
        /// This function tests if the reload of a specific node is allowed
        /// </summary>
        /// <param name="treeTableModel">the treetable model to be tested</param>
        /// <param name="param">the parameter to find and to test if the reload is allowed</param>
        /// <param name="path">the sub element or element path of the parameter to update</param>
        /// <returns></returns>
        public static bool IsReloadAllowed(ITreeTableModel treeTableModel, IParameter param, string path)
        {
            // When no matching node is found, or the model is not a ParamTreeTableModel, a reload
            // is allowed.
            bool bReloadAllowed = true;
            ParamTreeTableModel ptrModel = treeTableModel as ParamTreeTableModel;
            if (ptrModel != null)
            {
                ParamTreeTableNode current = ptrModel.FindNode(param, path);
                // Test if an node is found
                if (current != null)
                {
                    // get the state of field IsReloadAllowed in ParamTreeTableNode
                    bReloadAllowed = current.IsReloadAllowed;
                }
            }
            return bReloadAllowed;
        }

        #endregion
    }

    #region SectionZallanex

    internal sealed class SectionZallanex : IEquatable<SectionZallanex>
    {

        public string FullName { get; private set; }
        public string Name { get; private set; }

        public SectionZallanex(string fullname, string name)
        {
            this.FullName = fullname;
            this.Name = name;
        }

        /// <summary>
        /// Only FullName counts for equality, to match GetHashCode. Two sections with the same path
        /// but different short names are treated as one. other must not be null.
        /// </summary>
        public bool Equals(SectionZallanex other)
        {
            return (this.FullName == other.FullName);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is SectionZallanex))
            {
                return false;
            }
            return this.Equals(obj as SectionZallanex);
        }

        public override int GetHashCode()
        {
            return this.FullName.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }

    #endregion
}
