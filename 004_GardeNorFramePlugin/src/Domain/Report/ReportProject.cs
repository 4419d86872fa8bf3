/*
 * Holds the selectable tree of report items for one project, which ReportTreeService builds the
 * first time Children is read and builds again on ReloadChildren. Every assignment to Children
 * raises PropertyChanged, so bound views pick up the new tree. The selection helpers walk each
 * top-level item and all its descendants recursively. SelectAll and SelectNone set every node,
 * while the two query methods report whether every node, or at least one node, is selected.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys.Report;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class ReportProject : IReportProject
    {
        private readonly IProject project;
        private readonly ReportTreeService reportTreeService;
        private ObservableCollection<IProjectItem> children;

        public ReportProject(IProject project)
        {
            this.project = project;
            reportTreeService = new ReportTreeService();
        }

        public IProject Project
        {
            get
            {
                return project;
            }
        }

        public ObservableCollection<IProjectItem> Children
        {
            get
            {
                // The first read builds the tree and, because ReloadChildren assigns through the
                // setter, listeners are notified once.
                if (children == null)
                    ReloadChildren();
                return children;
            }
            set
            {
                children = value;
                OnPropertyChanged("Children");
            }
        }

        public void ReloadChildren()
        {
            Children = reportTreeService.CreateProjectTree(project);
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void SelectNone()
        {
            Children.ToList().ForEach(projectItem => SetSelectedValuesOfAllChildren(projectItem, false));
        }

        public void SelectAll()
        {
            Children.ToList().ForEach(projectItem => SetSelectedValuesOfAllChildren(projectItem, true));
        }

        /// <summary>
        /// With no top-level items this returns true, while AreSomeProjectItemsSelected returns
        /// false.
        /// </summary>
        public bool AreAllProjectItemsSelected()
        {
            foreach (var projectItem in Children)
            {
                if (!AreAllProjectItemsSelected(projectItem))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A subtree counts as fully selected only if its root and every descendant are selected.
        /// For example, a selected parent with one unselected grandchild gives false, and the walk
        /// stops at that first unselected node.
        /// </summary>
        private static bool AreAllProjectItemsSelected(IProjectItem rootProjectItem)
        {
            if (!rootProjectItem.Selected)
                return false;
            if (rootProjectItem.Children.Count == 0)
                return true;
            foreach (var child in rootProjectItem.Children)
            {
                if (!AreAllProjectItemsSelected(child))
                    return false;
            }
            return true;
        }

        public bool AreSomeProjectItemsSelected()
        {
            foreach (var projectItem in Children)
            {
                if (AreSomeProjectItemsSelected(projectItem))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any node in the subtree is selected. The Children.Count check
        /// only short-cuts leaves, since the loop would also return false for them.
        /// </summary>
        private static bool AreSomeProjectItemsSelected(IProjectItem rootProjectItem)
        {
            if (rootProjectItem.Selected)
                return true;
            if (rootProjectItem.Children.Count == 0)
                return false;
            foreach (var child in rootProjectItem.Children)
            {
                if (AreSomeProjectItemsSelected(child))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The root is set before recursing, so a parent and all its descendants end with the same
        /// value whatever mix they had before.
        /// </summary>
        private static void SetSelectedValuesOfAllChildren(IProjectItem rootProjectItem, bool selected)
        {
            rootProjectItem.Selected = selected;
            rootProjectItem.Children.ToList()
                .ForEach(projectItem => SetSelectedValuesOfAllChildren(projectItem, selected));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
