/*
 * Contract for one node of a selection tree: parent link, Id, children, selection flag, clearing
 * of siblings, and opaque snapshot, restore and lookup of the selection state.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel
{
    interface ISelectable : INotifyPropertyChanged
    {
        ISelectable Parent { set; }

        string Id { get; }

        ICollection<ISelectable> AllMyChildren();

        bool IsSelected { get; set; }

        void UnselectAllChildrenExceptMe(ISelectable me);

        object GetSelectionState();
        void ApplySelection(object state);
        ISelectable GetSelected(object state);
    }
}
