/*
 * Wraps a report project as the root node of an expandable report tree. The constructor takes over
 * the project's children, expands the root and collapses every descendant, so the tree opens
 * showing only the first level. ExpandAll and CollapseAllChildren walk the tree recursively, and
 * IsCompletelyCollapsed checks only the direct children.
 */
using System.Linq;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Report;

namespace GardeNor.Frame.Plugin.ViewModel.Report
{
    public class ReportProjectModel : AbstractReportModel
    {
        private readonly IReportProject reportProject;

        public ReportProjectModel(IReportProject reportProject)
        {
            this.reportProject = reportProject;
            AdoptChildren(reportProject.Children);
            IsExpanded = true;
            this.CollapseAllChildren();
        }

        public IReportProject ReportProject
        {
            get { return reportProject; }
        }

        public IProject DomainObject
        {
            get { return reportProject.Project; }
        }

        public bool IsCompletelyCollapsed
        {
            get
            {
                // True when there are no children, and it ignores expanded grandchildren under a
                // collapsed child.
                return !Children.Any(child => child.IsExpanded);
            }
        }

        public void ExpandAll()
        {
            ExpandAll(this);
        }

        /// <summary>
        /// Sets the node, then recurses depth-first into each child, so every level below ends up
        /// expanded.
        /// </summary>
        private static void ExpandAll(AbstractReportModel model)
        {
            model.IsExpanded = true;
            // ToList iterates over a copy of the children, not the live collection.
            model.Children.ToList().ForEach(ExpandAll);
        }

        /// <summary>
        /// Leaves this node's own IsExpanded unchanged; only descendants are collapsed.
        /// </summary>
        public void CollapseAllChildren()
        {
            Children.ToList().ForEach(CollapseAllChildren);
        }

        private static void CollapseAllChildren(ReportProjectItemModel item)
        {
            item.IsExpanded = false;
            item.Children.ToList().ForEach(CollapseAllChildren);
        }
    }
}
