using System;
using System.ComponentModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    /// <summary>
    /// Any item that is part of the machine configuration editor: e.g. <see cref="IDeviceModel"/> and <see cref="IConnectionModel"/>.
    /// Callers subscribe to its property changes through this interface.
    /// </summary>
    public interface IMachineConfigurationItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The position of the item in its <see cref="DependencyObject"/> <see cref="Panel"/>
        /// </summary>
        Point Position { get; set; }

        /// <summary>
        /// The z Index of the item in its <see cref="DependencyObject"/> <see cref="Panel"/>
        /// </summary>
        int ZIndex { get; set; }
    }
}
