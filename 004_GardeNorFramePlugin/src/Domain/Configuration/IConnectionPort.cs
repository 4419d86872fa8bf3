/*
 * Contract for a connection point on a device. It carries a screen Position, a connection type and
 * colour, and the IPortManager it belongs to. That manager can be read directly, by name, or
 * through PortManagerLambda, and AllPortManagers returns a list of managers. Before two ports are
 * joined, ConnectionBetweenPortsCanBeCreated returns a string, and
 * CheckIfPortsHaveCompatibleParameterValues returns a bool plus conflict details.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public interface IConnectionPort : IExplicitAndImplicitConnector
    {
        System.Windows.Point Position { get; set; }

        event EventHandler ControlPositionChanging;
        void OnControlPositionChanging();

        NetworkConnectionTypes ConnectionType { get; }

        bool IsAlreadyConnected { get; set; }
        void SetParametersFromPort(IConnectionPort connectionPortToSetParametersFrom);
        IPortManager PortManager { get; }
        string PortManagerName { get; }
        Color PortColor { get; }
        string TooltipText { get; set; }
        string ChildDeviceName { get; set; }
        void OnPortManagerChanged();
        event PropertyChangedEventHandler PropertyChanged;
        string ConnectionBetweenPortsCanBeCreated(IConnectionPort portToConnectTo);
        /// <summary>
        /// The language requires every implementation to assign conflictsInformationObject before
        /// returning, even when the bool reports that the ports are compatible.
        /// </summary>
        bool CheckIfPortsHaveCompatibleParameterValues(IConnectionPort portToCheckWith, out IConflictsInformationObject conflictsInformationObject);

        bool PortIsCopiedFromChildDevice { get; set; }
        Guid RootDeviceGuid { get; set; }
        Func<IPortManager> PortManagerLambda { get; }
        /// <summary>
        /// This method returns all <see cref="IPortManager"/> objects that this <see cref="IConnectionPort"/> has. (Sub devices)
        /// </summary>
        List<IPortManager> AllPortManagers();

    }
}
