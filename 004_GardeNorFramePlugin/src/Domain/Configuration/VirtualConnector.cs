 /*
  * Supplies a virtual connection point for a newly appended device. The display name is built once
  * from the device's custom name, while the automation id, device guid and project handle are read
  * from the device model on each access. The interface name, empty parameter list, parent role and
  * flags are fixed. The parameter setters do nothing, and the connector image is created on first
  * read and then reused.
  */
 using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;
using System.Windows.Controls;
using _3S.CoDeSys;
using System.Windows.Media.Imaging;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    /// <summary>
    /// Implements <see cref="IExplicitAndImplicitConnector"/>. Used for a virtual connection.
    /// </summary>
    public class VirtualConnector : IExplicitAndImplicitConnector, GardeNor.Frame.Plugin.CoDeSys.IConnector
    {
        /// <summary>
        /// Kept so that several properties can read the device's current values on each access.
        /// </summary>
        private readonly IDeviceModel deviceModel;
        private readonly int connectorId;
        private Image connectorImage;
        private string name;

        /// <summary>
        /// Creates a new instance for a virtual connection to a newly appended <paramref name="deviceModel"/>.
        /// </summary>
        /// <param name="deviceModel">Used to create a name for the connector</param>
        /// <param name="connectorId"><see cref="_3S.CoDeSys.DeviceObject.Connector"/> may have the same id if its master has several connectors.</param>
        public VirtualConnector(IDeviceModel deviceModel, int connectorId)
        {
            this.deviceModel = deviceModel;
            this.connectorId = connectorId;
            // This is fixed at construction, so for custom name Axis1 it stays "Virtual interface
            // to Axis1" even if the device is renamed later.
            this.name = @"Virtual interface to " + deviceModel.CustomName;
        }
        #region Virtual connector functions to ensure unique properties

        /// <summary>
        /// The name of the connector.
        /// </summary>
        public string Name
        {
            get { return name; }
            // Overwriting the name does not affect AutomationId, which still reads the device's
            // custom name.
            set { name = value; }
        }

        /// <summary>
        /// Unique if master has several connectors.
        /// </summary>
        public int ConnectorID
        {
            // The value comes from the constructor, and since connectors of one master may share
            // an id, callers should not rely on it alone to tell connectors apart.
            get { return connectorId; }

        }

        /// <summary>
        /// Used to show connector expander in user interface.
        /// </summary>
        public Image ConnectorImage
        {
            get
            {
                // The image is built only on the first read and cached, so every later read
                // returns the same Image instance.
                if(connectorImage ==null)
                {
                    connectorImage = CreateImage();
                }

                return connectorImage;
            }
        }

        /// <summary>
        /// The guid of the <see cref="IDeviceModel"/> this connector was created for.
        /// </summary>
        public Guid DeviceGuidItBelongsTo
        {
            // This is read from the device model at call time, not copied at construction.
            get { return deviceModel.ObjectGuid; }
        }

        /// <summary>
        /// Is always <see cref="Guid.Empty"/>.
        /// </summary>
        public Guid ConnectorGuid
        {
            // Because every virtual connector reports the same empty guid, this value cannot tell
            // them apart.
            get { return Guid.Empty; }
        }

        /// <summary>
        /// Will be shown in UI.
        /// </summary>
        public string InterfaceName
        {
            get { return "Virtual interface"; }
        }

        /// <summary>
        /// Empty list because there are no support for additional interfaces.
        /// </summary>
        public List<string> AdditionalInterfaces
        {
            // A fresh empty list is returned on each read, so anything a caller adds to it is
            // lost.
            get { return new List<string>(); }
        }

        /// <summary>
        /// Empty list because a connection to no devices shouldn't have any parameters.
        /// </summary>
        public ICollection<IParameterElement> ParameterCollection
        {
            // A new empty collection is created per read, so SetParameterValue and
            // CopyParameterValue never have any parameter to act on.
            get { return new System.Collections.ObjectModel.Collection<IParameterElement>(); }
        }

        /// <summary>
        /// Toggles the support for being able to add further virtual devices in UI.
        /// </summary>
        public bool IsPossibleToAddFurtherDevices { get { return true; } }

        /// <summary>
        /// Toggles the possibility to insert as a parent in UI.
        /// </summary>
        public bool PossibleInterfacesForInsert { get { return false; } }

        /// <summary>
        /// Not used because <see cref="ParameterCollection"/> is empty.
        /// </summary>
        public void SetParameterValue(IParameterElement parameterToSet, string newParameterValue)
        {
            //Nothing to do
        }

        /// <summary>
        /// Uses the project handle of the <see cref="IDeviceModel"/> this connector was created for.
        /// </summary>
        public int ProjectHandle
        {
            get { return deviceModel.ProjectHandle; }
        }

        /// <summary>
        /// Not used because <see cref="ParameterCollection"/> is empty.
        /// </summary>
        public void CopyParameterValue(IParameterElement parameterToSet, IParameterElement parameterToCopyFrom)
        {
            //Nothing to do
        }

        /// <summary>
        /// Is always <see cref="ConnectorRole.Parent"/>.
        /// </summary>
        public _3S.CoDeSys.DeviceObject.ConnectorRole connectorRole  
        {
            // The role is fixed as Parent, independent of the device model.
            get { return ConnectorRole.Parent; }
        }

        /// <summary>
        /// Solely used to identify the corresponding tree item.
        /// </summary>
        public string AutomationId
        {
            // This reads the custom name live, so it can differ from Name after a rename or after
            // Name is set.
            get { return deviceModel.CustomName; }
        }

        private Image CreateImage()
        {
            // The bitmap is loaded from a resource embedded in an assembly through a WPF pack URI,
            // so that resource must exist when the image is first requested.
            var result = new Image
                             {
                                 Source = new BitmapImage(
                                     new Uri(
                                         "pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Connector.bmp"))
                             };
            return result;
        }
        #endregion
    }
}
