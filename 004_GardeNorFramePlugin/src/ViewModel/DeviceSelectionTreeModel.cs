/*
 * Builds the device-selection tree from the device catalogue: vendor nodes holding family group
 * nodes and device leaves. The tree covers either every vendor under an unnamed root or only the
 * vendor whose ID is in the constant. GetDeviceSelectionTreeStructure chooses which of the two
 * paths to take. CreateDevicesTreeStructure walks one vendor's devices through a callback and uses
 * a family-key dictionary so each family node is built once. When a device's family is not built
 * yet, CreateParentNodesInDeviceSelectionTreeStructure creates that family's chain of ancestors.
 */
using System.Collections.Generic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel
{
    public class DeviceSelectionTreeModel : IDeviceSelectionTreeModel
    {
        /// <summary>
        /// Vendor ID looked up when allVendors is false.
        /// </summary>
        private const int ZallanexVendorID = 4122;

        private readonly IDevicesService _devicesService;
        public DeviceSelectionTreeModel(IDevicesService devicesService)
        {
            _devicesService = devicesService;
        }

        /// <summary>
        /// With allVendors false, the vendor name for the constant ID is looked up. If the
        /// catalogue has no name for it, the all-vendors tree is built instead. With allVendors
        /// true, vendorName stays null, so the all-vendors branch is taken.
        /// </summary>
        public IDeviceSelectionTreeGroupeNode GetDeviceSelectionTreeStructure(bool allVendors, bool addHMI, bool onlyNewestVersion)
        {
            IDeviceListWrapper deviceListWrapper = _devicesService.GetDevicesListWrapper();
            IDeviceSelectionTreeGroupeNode deviceTreeNode = null;
            
            string vendorName = null;
            if(!allVendors)
            {
                vendorName = deviceListWrapper.GetVendorName(ZallanexVendorID);
            }

            if(vendorName == null)
            {
                deviceTreeNode = GetAllDevicesOfAllVendors(deviceListWrapper, addHMI, onlyNewestVersion);
            }
            else
            {
                deviceTreeNode = GetAllDevicesOfVendor(vendorName, deviceListWrapper, addHMI, onlyNewestVersion);
            }

            return deviceTreeNode;
        }

        /// <summary>
        /// A vendor is attached to the empty-named root only when its node has a non-null Devices
        /// or SubGroups collection. A null wrapper yields null rather than an empty root.
        /// </summary>
        private IDeviceSelectionTreeGroupeNode GetAllDevicesOfAllVendors(IDeviceListWrapper deviceListWrapper, bool addHMI, bool onlyNewestVersion)
        {
            IDeviceSelectionTreeGroupeNode rootNode = null;
            if(deviceListWrapper != null)
            {
                rootNode = new DeviceSelectionTreeGroupeNode("");
                string[] vendorNames = deviceListWrapper.GetAllVendors();
                foreach(string vendorName in vendorNames)
                {
                    IDeviceSelectionTreeGroupeNode vendorNode = CreateDevicesTreeStructure(vendorName, deviceListWrapper, addHMI, onlyNewestVersion);
                    if(vendorNode != null && (vendorNode.Devices != null  || vendorNode.SubGroups != null))
                    {
                        rootNode.AddChild(vendorNode);
                    }
                }
            }

            return rootNode;
        }

        private IDeviceSelectionTreeGroupeNode GetAllDevicesOfVendor(string vendorName, IDeviceListWrapper deviceListWrapper, bool addHMI, bool onlyNewestVersion)
        {
            IDeviceSelectionTreeGroupeNode vendorNode = null;
            if (deviceListWrapper != null)
            {
                vendorNode = CreateDevicesTreeStructure(vendorName, deviceListWrapper, addHMI, onlyNewestVersion);    
            }

            return vendorNode;
        }

        private IDeviceSelectionTreeGroupeNode CreateDevicesTreeStructure(string vendorName, IDeviceListWrapper deviceListWrapper, bool addHMI, bool onlyNewestVersion)
        {
            DeviceSelectionTreeGroupeNode vendorNode = new DeviceSelectionTreeGroupeNode(vendorName);
            // Local to one vendor, so the same family key under two vendors gives two separate
            // nodes.
            Dictionary<string, IDeviceSelectionTreeGroupeNode> createdFamilyNodes = new Dictionary<string, IDeviceSelectionTreeGroupeNode>();
            deviceListWrapper.TraverseAllCatalogueDevicesOfVendor(vendorName, addHMI, onlyNewestVersion,
                (metaDevice, familyKey) =>
                    {
                        DeviceSelectionTreeNode deviceNode = new DeviceSelectionTreeNode(metaDevice);
                        // Devices with a null family key go straight under the vendor node.
                        if (familyKey != null)
                        {
                            IDeviceSelectionTreeGroupeNode familyNode = null;
                            createdFamilyNodes.TryGetValue(familyKey, out familyNode);
                            if (familyNode != null)
                            {
                                familyNode.AddChild(deviceNode);
                            }
                            else
                            {
                                // On success, familyNode holds the topmost newly created node. It
                                // is null when the chain hooked onto an ancestor that was already
                                // cached, so nothing new is attached to the vendor. On failure the
                                // family name could not be resolved, and the device is placed
                                // directly under the vendor.
                                if (CreateParentNodesInDeviceSelectionTreeStructure(createdFamilyNodes, familyKey, deviceNode, deviceListWrapper, out familyNode))
                                {
                                    if (familyNode != null)
                                    {
                                        vendorNode.AddChild(familyNode as DeviceSelectionTreeGroupeNode);
                                    }
                                }
                                else
                                {
                                    vendorNode.AddChild(deviceNode);
                                }
                            }
                        }
                        else
                        {
                            vendorNode.AddChild(deviceNode);
                        }
                    });
            if (vendorNode != null)
            {
                // Runs only after traversal has placed every device, passing the localized name
                // for the default family group.
                vendorNode.MoveUngroupedDevicesToDefaultGroupe(new Loc("Project:CreateDevicesTree_DefaultFamilyName_txt").Text);
            }
            return vendorNode;
        }

        /// <summary>
        /// Creates the node for familyKey and its uncached ancestors, and reports the node the
        /// caller must attach to the vendor. Example: a device in family C, whose parent is B and
        /// B's parent A, none cached, creates C holding the device, then B holding C, then A
        /// holding B. A has no parent, so A is returned as top level. A later device in family D
        /// with parent B finds B cached, goes under it, and the top-level result stays null.
        /// </summary>
        private static bool CreateParentNodesInDeviceSelectionTreeStructure(
            Dictionary<string, IDeviceSelectionTreeGroupeNode> createdFamilyNodes,
            string familyKey,
            DeviceSelectionTreeBaseNode childNode,
            IDeviceListWrapper deviceListWrapper,
            out IDeviceSelectionTreeGroupeNode newTopLevelFamilyNode)
        {
            bool res = true;
            newTopLevelFamilyNode = null;
            string parentKey;
            // A null familyName makes the method return false without creating or caching
            // anything.
            string familyName = deviceListWrapper.GetFamilyName(familyKey, out parentKey);
            if (familyName != null)
            {
                DeviceSelectionTreeGroupeNode newFamilyNode = new DeviceSelectionTreeGroupeNode(familyName);
                // The node is registered before recursing so later devices of this family find it.
                // If an ancestor name cannot be resolved, this node becomes a top-level family so
                // every cached node stays attached to the tree.
                createdFamilyNodes.Add(familyKey, newFamilyNode);
                newFamilyNode.AddChild(childNode);
                if (parentKey != null)
                {
                    IDeviceSelectionTreeGroupeNode parentFamilyNode;
                    // A cached parent is reused instead of recursing, so createdFamilyNodes.Add
                    // never receives a key that is already present.
                    if (!createdFamilyNodes.TryGetValue(parentKey, out parentFamilyNode))
                    {
                        if (!CreateParentNodesInDeviceSelectionTreeStructure(createdFamilyNodes, parentKey, newFamilyNode, deviceListWrapper, out newTopLevelFamilyNode))
                        {
                            newTopLevelFamilyNode = newFamilyNode;
                        }
                    }
                    else
                    {
                        if (parentFamilyNode != null)
                        {
                            parentFamilyNode.AddChild(newFamilyNode);
                        }
                    }
                }
                else
                {
                    newTopLevelFamilyNode = newFamilyNode;
                }
            }
            else
            {
                res = false;
            }
            return res;
        }
    }
}
