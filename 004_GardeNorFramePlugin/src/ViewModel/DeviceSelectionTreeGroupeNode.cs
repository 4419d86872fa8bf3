/*
 * Represents a group in a device-selection tree: a node holding child groups and device nodes in
 * two separate, lazily created collections, each kept in case-insensitive name order as items are
 * inserted. AddChild builds the tree. The CopyDevicesToList and CopyDeviceNamesToList overloads,
 * SearchDevice and MoveUngroupedDevicesToDefaultGroupe then walk it recursively, visiting
 * sub-groups before the node's own devices. The culture captured at construction is used for every
 * name comparison, so ordering within one node stays consistent even if the current culture later
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.ViewModel
{
    class DeviceSelectionTreeGroupeNode : DeviceSelectionTreeBaseNode,IDeviceSelectionTreeGroupeNode
    {
        /// <summary>
        /// Stays null until the first group child is added and is set back to null by
        /// ClearSubGroups. Readers must handle null, as HasSubGroups does; the same holds for the
        /// device collection below.
        /// </summary>
        private ObservableCollection<IDeviceSelectionTreeBaseNode> _subGroupeNodes = null;
        private ObservableCollection<IDeviceSelectionTreeBaseNode> _devicesNodes = null;

        private readonly CultureInfo _culture;

        public DeviceSelectionTreeGroupeNode(string name)
            : base(name)
        {

            _culture = System.Globalization.CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// List of child nodes
        /// </summary>
        public ObservableCollection<IDeviceSelectionTreeBaseNode> SubGroups
        {
            get { return _subGroupeNodes; }
        }

        /// <summary>
        /// Returns true if there are child nodes
        /// </summary>
        public bool HasSubGroups
        {
            get { return _subGroupeNodes != null && _subGroupeNodes.Count > 0; } 
        }

        /// <summary>
        /// List of child nodes
        /// </summary>
        public ObservableCollection<IDeviceSelectionTreeBaseNode> Devices
        {
            get { return _devicesNodes; }
        }

        /// <summary>
        /// Returns true if there are child nodes
        /// </summary>
        public bool HasDevices
        {
            get { return _devicesNodes != null && _devicesNodes.Count > 0; }
        }

        /// <summary>
        /// Add a child node to the current node
        /// </summary>
        /// <param name="child">new child node</param>
        public void AddChild(IDeviceSelectionTreeBaseNode child)
        {
            // Children are routed by interface type: group nodes go to the sub-group collection
            // and device nodes to the device collection. A child implementing neither is dropped
            // without error. A child implementing both counts as a group, because that test comes
            // first.
            if (child is IDeviceSelectionTreeGroupeNode)
            {
                if (_subGroupeNodes == null)
                {
                    _subGroupeNodes = new ObservableCollection<IDeviceSelectionTreeBaseNode>();
                }
                InsertAlphasorted(child, _subGroupeNodes);
            }
            else if (child is IDeviceSelectionTreeNode)
            {
                if (_devicesNodes == null)
                {
                    _devicesNodes = new ObservableCollection<IDeviceSelectionTreeBaseNode>();
                }
                InsertAlphasorted(child, _devicesNodes);
            }
        }

        /// <summary>
        /// Builds a new flat list of the direct children only, sub-groups first and then devices,
        /// each part already in name order. The list holds the same node references that the
        /// collections hold.
        /// </summary>
        public IList<IDeviceSelectionTreeBaseNode> CopyToList()
        {
            IList<IDeviceSelectionTreeBaseNode> childsNodes = new List<IDeviceSelectionTreeBaseNode>();

            IDeviceSelectionTreeBaseNode childNode;

            if (_subGroupeNodes != null && _subGroupeNodes.Count > 0)
            {
                foreach (IDeviceSelectionTreeBaseNode node in _subGroupeNodes)
                {
                    childNode = node;
                    childsNodes.Add(childNode);
                }
            }

            if (_devicesNodes != null && _devicesNodes.Count > 0)
            {
                foreach (IDeviceSelectionTreeBaseNode node in _devicesNodes)
                {
                    childNode = node;
                    childsNodes.Add(childNode);
                }
            }

            return childsNodes;
        }

        /// <summary>
        /// Collects the MetaDevice of every device node in this subtree. Sub-groups are descended
        /// into first, then this node's devices are inserted. Because each insert is sorted, the
        /// target ends in name order whatever the traversal order, provided it was sorted to begin
        /// with. A null target does nothing.
        /// </summary>
        public void CopyDevicesToList(IList<IMetaDevice> devicesList)
        {
            if (devicesList != null)
            {
                IDeviceSelectionTreeBaseNode childNode;

                if (_subGroupeNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _subGroupeNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeGroupeNode)
                        {
                            (childNode as IDeviceSelectionTreeGroupeNode).CopyDevicesToList(devicesList);
                        }
                    }
                }

                if (_devicesNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _devicesNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeNode)
                        {
                            InsertAlphasorted(childNode, devicesList);  
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree the same way as the IList overload. An
        /// ObservableCollection&lt;IMetaDevice&gt; also implements IList&lt;IMetaDevice&gt;, so the
        /// sorted insert used here is the MetaDevice one.
        /// </summary>
        public void CopyDevicesToList(ObservableCollection<IMetaDevice> devicesList)
        {
            if (devicesList != null)
            {
                IDeviceSelectionTreeBaseNode childNode;

                if (_subGroupeNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _subGroupeNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeGroupeNode)
                        {
                            (childNode as IDeviceSelectionTreeGroupeNode).CopyDevicesToList(devicesList);
                        }
                    }
                }

                if (_devicesNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _devicesNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeNode)
                        {
                            InsertAlphasorted(childNode, devicesList);  
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree the same way, but inserts the device nodes themselves into the target
        /// using the node-to-node name comparison.
        /// </summary>
        public void CopyDevicesToList(ObservableCollection<IDeviceSelectionTreeBaseNode> devicesList)
        {
            if (devicesList != null)
            {
                IDeviceSelectionTreeBaseNode childNode;

                if (_subGroupeNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _subGroupeNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeGroupeNode)
                        {
                            (childNode as IDeviceSelectionTreeGroupeNode).CopyDevicesToList(devicesList);
                        }
                    }
                }

                if (_devicesNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _devicesNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeNode)
                        {
                            InsertAlphasorted(childNode, devicesList);  
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree the same way, collecting device names as strings in sorted order.
        /// </summary>
        public void CopyDeviceNamesToList(ObservableCollection<string> deviceNamesList)
        {
            if (deviceNamesList != null)
            {
                IDeviceSelectionTreeBaseNode childNode;

                if (_subGroupeNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _subGroupeNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeGroupeNode)
                        {
                            (childNode as IDeviceSelectionTreeGroupeNode).CopyDeviceNamesToList(deviceNamesList);
                        }
                    }
                }

                if (_devicesNodes != null)
                {
                    foreach (IDeviceSelectionTreeBaseNode node in _devicesNodes)
                    {
                        childNode = node;

                        if (childNode is IDeviceSelectionTreeNode)
                        {
                            InsertAlphasorted(childNode, deviceNamesList);  
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Depth-first search that returns the first device node whose MetaDevice has the given
        /// Type and DeviceId. Sub-groups are searched before this node's own devices, so a match
        /// inside an earlier sub-group wins over one held directly here. A null deviceID returns
        /// null, as does a tree with no match.
        /// </summary>
        public IDeviceSelectionTreeBaseNode SearchDevice(string deviceID, int deviceType)
        {
            IDeviceSelectionTreeBaseNode result = null;
            IDeviceSelectionTreeBaseNode childNode;

            if (deviceID != null && _subGroupeNodes != null)
            {
                foreach (IDeviceSelectionTreeBaseNode node in _subGroupeNodes)
                {
                    childNode = node;

                    if (childNode is IDeviceSelectionTreeGroupeNode)
                    {
                        result = (childNode as IDeviceSelectionTreeGroupeNode).SearchDevice(deviceID, deviceType);

                        if (result != null)
                            break;
                    }
                }
            }

            if (deviceID != null && result == null && _devicesNodes != null)
            {
                foreach (IDeviceSelectionTreeBaseNode node in _devicesNodes)
                {
                    childNode = node;

                    if (childNode is IDeviceSelectionTreeNode)
                    {
                        IDeviceSelectionTreeNode deviceTreeNode = childNode as IDeviceSelectionTreeNode;

                        // Device nodes without a MetaDevice are skipped. DeviceId is compared with
                        // string equality, so case matters.
                        if (deviceTreeNode.MetaDevice != null && deviceTreeNode.MetaDevice.Type == deviceType &&
                            deviceTreeNode.MetaDevice.DeviceId == deviceID)
                        {
                            result = deviceTreeNode;
                            break;
                        }
                    }
                }
            }

            return result; 
        }

        public void ClearSubGroups()
        {
            // Clearing before dropping the reference lets anything bound to the old collection see
            // it emptied. Setting the field to null makes HasSubGroups false and lets the next
            // AddChild start a new collection.
            SubGroups.Clear();
            _subGroupeNodes = null;
        }

        public void ClearDevices()
        {
            Devices.Clear();
            _devicesNodes = null;
        }

        /// <summary>
        /// Acts only on nodes that have sub-groups. After recursing into each of them, any devices
        /// held directly on this node are moved into a new sub-group named defaultGroupeName. For
        /// example, a group with sub-group A and devices d1 and d2 ends with sub-groups A and the
        /// new group, placed by name; the new group holds d1 and d2, and the node keeps no direct
        /// devices. A node with devices but no sub-groups keeps its devices.
        /// </summary>
        public void MoveUngroupedDevicesToDefaultGroupe(string defaultGroupeName)
        {
            if (SubGroups != null && SubGroups.Count > 0)
            {
                foreach (IDeviceSelectionTreeBaseNode node in SubGroups)
                {
                    if (node is IDeviceSelectionTreeGroupeNode)
                    {
                        (node as IDeviceSelectionTreeGroupeNode).MoveUngroupedDevicesToDefaultGroupe(defaultGroupeName);
                    }
                }

                if (Devices != null && Devices.Count > 0)
                {
                    DeviceSelectionTreeGroupeNode subGroupe = new DeviceSelectionTreeGroupeNode(defaultGroupeName);
                    // Added only after the recursion loop has finished, because adding to
                    // SubGroups while enumerating it would make ObservableCollection's enumerator
                    // throw. As a result, the new group is not visited by the recursion.
                    this.AddChild(subGroupe);

                    foreach (IDeviceSelectionTreeBaseNode node in Devices)
                    {
                        subGroupe.AddChild(node);
                    }
                    // Runs after the loop over Devices, because the collection cannot be cleared
                    // while it is being enumerated.
                    this.ClearDevices();
                }
            }
        }

        /// <summary>
        /// Linear insertion: the element goes before the first entry whose name compares greater,
        /// ignoring case, otherwise at the end. For "alpha", "Gamma", inserting "beta" passes
        /// alpha, stops at Gamma and lands at index 1. Equal names go after the existing ones, so
        /// insertion order is kept among equals.
        /// </summary>
        private void InsertAlphasorted(IDeviceSelectionTreeBaseNode newElement, ObservableCollection<IDeviceSelectionTreeBaseNode> list)
        {
            int i = 0;
            bool newElementInserted = false;

            foreach (IDeviceSelectionTreeBaseNode node in list)
            {
                if (string.Compare(newElement.Name, node.Name, true, _culture) < 0)
                {
                    list.Insert(i, newElement);
                    newElementInserted = true;
                    break;
                }
                i++;
            }

            if (!newElementInserted)
            {
                list.Add(newElement);
            }
        }

        /// <summary>
        /// Compares the node's Name against each listed device's OriginalDeviceName and inserts the
        /// node's MetaDevice at that point. Nodes that are not device nodes are ignored.
        /// </summary>
        private void InsertAlphasorted(IDeviceSelectionTreeBaseNode newElement, IList<IMetaDevice> devicesList)
        {
            int index = 0;
            bool newElementInserted = false;

            if (newElement is IDeviceSelectionTreeNode)
            {
                foreach(IMetaDevice metaDevice in devicesList)
                {
                    if (string.Compare(newElement.Name, metaDevice.OriginalDeviceName, true, _culture) < 0)
                    {
                        devicesList.Insert(index, (newElement as IDeviceSelectionTreeNode).MetaDevice);
                        newElementInserted = true;
                        break;
                    }
                    index++;
                }

                if (!newElementInserted)
                {
                    devicesList.Add((newElement as IDeviceSelectionTreeNode).MetaDevice);
                }
            }
        }

        /// <summary>
        /// Inserts the node's Name before the first name that compares greater. When none does, the
        /// MetaDevice's OriginalDeviceName is appended instead. Nodes that are not device nodes are
        /// ignored.
        /// </summary>
        private void InsertAlphasorted(IDeviceSelectionTreeBaseNode newElement, ObservableCollection<string> deviceNamesList)
        {
            int i = 0;
            bool insertElement = false;

            if (newElement is IDeviceSelectionTreeNode)
            {
                foreach (string deviceName in deviceNamesList)
                {
                    if (string.Compare(newElement.Name, deviceName, true, _culture) < 0)
                    {
                        deviceNamesList.Insert(i, newElement.Name);
                        insertElement = true;
                        break;
                    }
                    i++;
                }

                if (!insertElement)
                {
                    deviceNamesList.Add((newElement as IDeviceSelectionTreeNode).MetaDevice.OriginalDeviceName);
                }
            }
        }
    }
}
