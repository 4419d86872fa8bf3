/*
 * Report view of a project tree, with reloadable children, select-all and select-none actions, and
 * queries for whether all or some items are selected.
 */
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public interface IReportProject : IProjectTreeNode, INotifyPropertyChanged
    {
        void ReloadChildren();

        void SelectNone();
        void SelectAll();

        bool AreAllProjectItemsSelected();
        bool AreSomeProjectItemsSelected();
        IProject Project { get; }
    }
}
