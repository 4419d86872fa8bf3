using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    /// <summary>
    /// This selectable item can hold a whole collection of ISelectableConnector's.
    /// This class corresponds to the EditDeviceParameterModel.SelectableSlotCollection, which represents
    /// the Slot enumeration, whereas this class represents Connectors,
    /// and the EditDeviceParameterModel.SelectableSlotModule class, which represents the other available modules.
    /// </summary>
    class SelectableConnectorCollection : SelectableConnector, ISelectableConnectorCollection
    {
        private ObservableCollection<ISelectable> children = new ObservableCollection<ISelectable>();

        public SelectableConnectorCollection(IConnectorDescription connectorDescription, ISelectable parent, IPLCParameterControl plcParameterControl, int projectHandle) 
            : base(connectorDescription, parent, plcParameterControl, projectHandle)
        {
        }
        
        public override ICollection<ISelectable> AllMyChildren()
        {
            return this.children;
        }
        
        /// <summary>
        /// Add a new child indexed to the collection.
        /// </summary>
        /// <param name="child">The new child to add.</param>
        public void AddChildIndexed(ISelectableConnector child)
        {
            if (this.children.Count == 0)
            {
                this.children.Add(child);
                return;
            }

            int i = 0;

            // Assumes every child is an ISelectableConnector; any other child would throw here.
            foreach(ISelectableConnector selectable in this.children)
            {
                if (selectable.Index >= child.Index)
                {
                    break;
                }

                ++i;
            }
            
            this.children.Insert(i, child);
        }

        #region ISelectableConnectorCollection

        public string CollectionId
        {
            get
            {
                // Uses the parent's Id; a collection without a parent uses "top".
                if (this.parent != null)
                {
                    return this.parent.Id;
                }
                
                return "top";
            }
        }

        public ICollection<ISelectable> Children
        {
            get
            {
                return this.AllMyChildren();
            }
        }
        #endregion

    }
}
