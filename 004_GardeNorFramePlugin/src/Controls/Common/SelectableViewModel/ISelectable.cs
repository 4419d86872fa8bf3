/*
 * Contract for one node of a selection tree: parent link, Id, children, selection flag, clearing
 * of siblings, and opaque snapshot, restore and lookup of the selection state.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel
{
	/// <summary>
	/// A node in a selection tree that can save and restore its selection through an opaque state
	/// object.
	/// </summary>
    interface ISelectable : INotifyPropertyChanged
    {
        ISelectable Parent { set; }

        string Id { get; }

        ICollection<ISelectable> AllMyChildren();

        bool IsSelected { get; set; }

		/// <summary>
		/// Clears selection on the other children and keeps the given one selected.
		/// </summary>
        void UnselectAllChildrenExceptMe(ISelectable me);

		/// <summary>
		/// The object returned here is what ApplySelection and GetSelected accept.
		/// </summary>
        object GetSelectionState();
        void ApplySelection(object state);
        ISelectable GetSelected(object state);
    }
}
