/*
 * Node of the project tree that can be selected, ordered and re-parented. It wraps an underlying
 * object that is tested with UnderlyingObjectIsOfType and fetched with GetUnderlyingObject.
 */
using System;
using System.ComponentModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;


namespace GardeNor.Frame.Plugin.Domain
{
    public interface IProjectItem : IProjectTreeNode, INotifyPropertyChanged
    {
        bool Selected { get; set; }

        string Name { get; }

        IProjectItem Parent { get; set; }

        Guid Id { get; }

        IProject Project { get; }

        int Order { get; set; }

        bool UnderlyingObjectIsOfType<T>();
        T GetUnderlyingObject<T>() ;
    }
}
