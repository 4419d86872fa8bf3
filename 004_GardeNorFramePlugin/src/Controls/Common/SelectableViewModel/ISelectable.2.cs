using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel
{
	/// <summary>
	/// A node in a selection tree that can save and restore its selection through an opaque state
	/// object.
	/// </summary>
	internal interface ISelectable
	{
		bool IsSelected { get; set; }

		/// <summary>
		/// Clears selection on the other children and keeps the given one selected.
		/// </summary>
		void UnselectAllChildrenExceptMe(ISelectable selectable);

		ICollection<ISelectable> AllMyChildren();

		ISelectable Parent { set; }

		string Id { get; }

		/// <summary>
		/// The object returned here is what ApplySelection and GetSelected accept.
		/// </summary>
		object GetSelectionState();

		void ApplySelection(object state);

		ISelectable GetSelected(object state);
	}
}
