/*
 * Keeps a tree of selectable nodes: selecting a node asks its parent to clear all its siblings,
 * and clearing a node clears its whole subtree, so each parent keeps at most one selected child.
 * GetSelectionState copies the live flags into nested State objects keyed by Id. ApplySelection
 * writes such a snapshot back onto nodes with matching Ids, and GetSelected walks a snapshot to
 * find the selected node. Subclasses supply only Id and AllMyChildren, and the parent link is set
 * from outside through Parent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel
{
    abstract class Selectable : ISelectable
    {
        protected ISelectable parent;
        private bool isSelected;

        /// <summary>
        /// Snapshot of one node: its Id, its flag and its children's snapshots keyed by child Id.
        /// </summary>
        private class State
        {
            public string Id { get; set; }
            public bool IsSelected { get; set; }

            public Dictionary<string, State> ChildStates { get; set; }
        }

        public abstract ICollection<ISelectable> AllMyChildren();

        public abstract string Id { get; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                if (isSelected)
                {
                    // Selecting does not set the parent's own flag; it only clears the siblings.
                    if (parent != null)
                    {
                        parent.UnselectAllChildrenExceptMe(this);
                    }
                }
                else
                {
                    // Each child set to false runs this same branch, so the whole subtree clears
                    // and every node raises IsSelected.
                    var children = AllMyChildren();
                    if (children != null)
                    {
                        children.ToList().ForEach(child => child.IsSelected = false);
                    }
                    
                }

                NotifyPropertyChanged("IsSelected");
            }
        }

        public void UnselectAllChildrenExceptMe(ISelectable me)
        {
            var children = AllMyChildren();
            if (children != null)
            {
                // Siblings are matched by Id, not by reference, so a sibling that shares the
                // caller's Id stays selected.
                children.Where(child => child.Id != me.Id)
                    .ToList()
                    .ForEach(sibling => sibling.IsSelected = false);
            }
        }

        public ISelectable Parent
        {
            set
            {
                parent = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public object GetSelectionState()
        {
            var childStatesMap = new Dictionary<string, State>();
            var children = AllMyChildren();
            if (children != null)
            {
                foreach (var child in children)
                {
                    var childState = child.GetSelectionState();
                    if (childState != null)
                    {
                        // Dictionary.Add throws if two children share an Id, and the cast requires
                        // each child's snapshot to be a State.
                        childStatesMap.Add(child.Id, (State) childState);
                    }
                }
            }

            return new State
            {
                Id = Id,
                IsSelected = IsSelected,
                ChildStates = childStatesMap
            };
        }

        public void ApplySelection(object state)
        {
            var me = (State) state;

            if (me.Id == Id)
            {
                // This writes the field, not the property, so a restore raises no notification,
                // clears no siblings and does not cascade; children missing from the snapshot keep
                // their flags, and a snapshot whose Id differs is ignored.
                isSelected = me.IsSelected;

                var children = AllMyChildren();
                if (children != null)
                {
                    foreach (var child in children)
                    {
                        if (me.ChildStates.ContainsKey(child.Id))
                        {
                            var childState = me.ChildStates[child.Id];
                            child.ApplySelection(childState);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reads flags from the snapshot but returns live nodes; children are visited after the
        /// node, in AllMyChildren order, so the last selected one wins: if a node and its second
        /// child are both selected, the second child is returned. A non-State argument gives null.
        /// </summary>
        public ISelectable GetSelected(object state)
        {
            ISelectable result = null;
            var me = state as State;

            if (me != null)
            {
                if (me.IsSelected)
                {
                    result = this;
                }

                var children = AllMyChildren();
                if (children != null)
                {

                    foreach (var child in children)
                    {
                        if (me.ChildStates.ContainsKey(child.Id))
                        {
                            var childState = me.ChildStates[child.Id];
                            var selectedChild = child.GetSelected(childState);
                            if (selectedChild != null)
                            {
                                result = selectedChild;
                            }
                        }
                    }
                }

            }

            return result;
        }
    }
}
