/*
 * Tree node whose children form an observable collection of project items that can itself be
 * replaced.
 */
using System.Collections.ObjectModel;
using _3S.CoDeSys;
using
GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain
{
    public interface IProjectTreeNode
    {
        ObservableCollection<IProjectItem> Children { get; set; }
    }
}
