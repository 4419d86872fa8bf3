/*
 * Contract for a connection drawn between two ports in the machine configuration editor. It holds
 * its start and end IConnectionPort, its type and colour, its selection state, its conflict state
 * and a PathGeometry. SetPathGeometry rebuilds the path through an IPathFinder.
 * TriggerInvalidateRouting sits beside the RoutingInvalidated event, which passes the model
 * itself, so one handler can serve many connections.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public interface IConnectionModel : IMachineConfigurationItem, IHitable
    {
        string Description { get; }

        IConnectionPort EndConnectionPort { get; set; }
        IConnectionPort StartConnectionPort { get; set; }

        NetworkConnectionTypes ConnectionType { get; }
        Color ConnectionColor { get; }

        /// <summary>
        /// HasAddressConflict has a public setter, so code that finds a conflict stores the flag on
        /// the model.
        /// </summary>
        bool HasAddressConflict { get; set; }

        PathGeometry PathGeomerty { get; set; }

        event EventHandler<EventArgs> ConnectionModelSelectionChanged;
        event Action<IConnectionModel> RoutingInvalidated;

        void TriggerInvalidateRouting();

        IConflictsInformationObject CommunicationConflictsInformation { get; set; }

        bool IsSelected { get; set; }

        /// <summary>
        /// Indicates whether the IConnectionModel should not check for any conflicts.
        /// </summary>
        bool ConsistencyChecksDisabled { get; set; }

        bool HitTest(IDeviceModel deviceModelToTest);

        double Width { get; }
        double Height { get; }

        void SetPathGeometry(Domain.Configuration.Routing.IPathFinder pathFinder);
    }
}
