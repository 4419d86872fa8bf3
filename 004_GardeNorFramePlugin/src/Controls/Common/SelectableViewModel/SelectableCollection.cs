/*
 * An observable collection of selectables that is itself selectable. It delegates selection state,
 * parent links, ids and saved selection state to a private Selector built on Selectable. The
 * selector receives the collection's Items through a delegate, so it always sees the current
 * contents rather than a snapshot. Each item added becomes a child of this collection before
 * change listeners are notified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel
{
    /// <summary>
    /// This collections is Selectable. If the collection is selected, all children are selected and vice versa.
    /// </summary>
    internal class SelectableCollection : ObservableCollection<ISelectable>, ISelectable
    {
        private readonly Selector selector;

        public SelectableCollection(string collectionId)
        {
            // The lambda reads Items at call time, so later additions and removals reach the
            // selector without any extra synchronisation.
            selector = new Selector(() => Items, collectionId);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for Remove, Reset and Move-less changes, so only added or replaced
            // items get their parent set.
            if (e.NewItems != null)
            {
                foreach (ISelectable item in e.NewItems)
                {
                    item.Parent = this;
                }
            }
            // Parents are set before the base notification, so handlers already see the new
            // parent.
            base.OnCollectionChanged(e);
        }

        public bool IsSelected
        {
            get { return selector.IsSelected; }
            set
            {
                // The selector is updated first, and then the change is raised for this collection
                // itself.
                selector.IsSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public void UnselectAllChildrenExceptMe(ISelectable selectable)
        {
            selector.UnselectAllChildrenExceptMe(selectable);
        }

        public ICollection<ISelectable> AllMyChildren()
        {
            return selector.AllMyChildren();
        }

        /// <summary>
        /// Write-only. The parent is stored in the selector, not in this collection.
        /// </summary>
        public ISelectable Parent
        {
            set
            {
                selector.Parent = value;
            }
        }

        public string Id
        {
            get { return selector.Id; }
        }

        public object GetSelectionState()
        {
            return selector.GetSelectionState();
        }

        public void ApplySelection(object state)
        {
            selector.ApplySelection(state);
        }

        public ISelectable GetSelected(object state)
        {
            return selector.GetSelected(state);
        }

        /// <summary>
        /// Adapts the delegate and id to the abstract members of Selectable, so the collection can
        /// reuse Selectable's selection logic through composition.
        /// </summary>
        private class Selector : Selectable
        {
            private readonly Func<ICollection<ISelectable>> allMyChildren;
            private readonly string id;

            public Selector(Func<ICollection<ISelectable>> allMyChildren, string id)
            {
                this.allMyChildren = allMyChildren;
                this.id = id;
            }

            public override ICollection<ISelectable> AllMyChildren()
            {
                return this.allMyChildren();
            }

            public override string Id
            {
                get { return this.id; }
            }
        }
    }
}
