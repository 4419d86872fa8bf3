// Stand-in for the host's API: a connector of a device with its host parameters.
using System.Collections;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class Connector : GenericObject, IConnector7
    {
        private readonly Device _device;

        internal Connector(Device device, int connectorId, string interfaceName, ConnectorRole role)
        {
            _device = device;
            ConnectorId = connectorId;
            Interface = interfaceName;
            VisibleInterfaceName = interfaceName;
            ConnectorRole = role;
            HostParameterSet = new ParameterSet(device.StringTable);
        }

        public int ConnectorId { get; private set; }

        public string Interface { get; private set; }

        public string VisibleInterfaceName { get; set; }

        public ConnectorRole ConnectorRole { get; private set; }

        public bool IsExplicit { get; set; }

        public int ModuleType { get; set; }

        public ParameterSet HostParameterSet { get; internal set; }

        IParameterSet IConnector.HostParameterSet
        {
            get { return HostParameterSet; }
        }

        public CustomItemList CustomItems { get; } = new CustomItemList();

        ICustomItemList IConnector.CustomItems
        {
            get { return CustomItems; }
        }

        /// <summary>The slots of the connector (&lt;Adapter modules="n" [maxDevices="m"]/&gt;).</summary>
        public System.Collections.Generic.List<IAdapter> Adapters { get; } = new System.Collections.Generic.List<IAdapter>();

        System.Collections.IEnumerable IConnector.Adapters
        {
            get { return Adapters; }
        }

        public IDeviceObject GetDeviceObject()
        {
            return _device;
        }

        public ICollection<ConnectorInterface> AdditionalInterfaces { get; } = new List<ConnectorInterface>();

        public IIoModuleIterator CreateModuleIterator()
        {
            return new ModuleIterator(PluggedModules());
        }

        /// <summary>
        /// The device objects plugged into this connector: the child objects of an explicit
        /// connector, else the device's child devices that have a child connector of this interface.
        /// </summary>
        internal List<IMetaObject> PluggedModules()
        {
            var modules = new List<IMetaObject>();
            IMetaObject owner = this is ExplicitConnector ? ((ExplicitConnector)this).MetaObject : _device.MetaObject;
            if (owner == null)
                return modules;
            foreach (System.Guid guid in owner.SubObjectGuids)
            {
                IMetaObject child = Services.ObjectManager.GetObjectToRead(owner.ProjectHandle, guid);
                IDeviceObject device = child.Object as IDeviceObject;
                if (device == null)
                    continue;
                bool plugged = this is ExplicitConnector;
                foreach (IConnector connector in device.Connectors)
                    plugged |= connector.ConnectorRole == ConnectorRole.Child && connector.Interface == Interface;
                if (plugged)
                    modules.Add(child);
            }
            return modules;
        }
    }

    /// <summary>
    /// Stand-in's own: a connector that is an object of its own in the device tree; as an object it
    /// behaves as the other project objects do (see ProjectObject).
    /// </summary>
    public class ExplicitConnector : Connector, IExplicitConnector
    {
        private IMetaObject _metaObject;

        internal ExplicitConnector(Device device, int connectorId, string interfaceName, ConnectorRole role)
            : base(device, connectorId, interfaceName, role)
        {
            IsExplicit = true;
        }

        /// <summary>The devices plugged in take a child connector of this interface, at any position.</summary>
        public string[] GetPossibleInterfacesForInsert(int nInsertPosition)
        {
            return new[] { Interface };
        }

        /// <summary>Setting it also records the object's guid as the connector's "ConnectorObjectGuid".</summary>
        public IMetaObject MetaObject
        {
            get { return _metaObject; }
            set
            {
                _metaObject = value;
                SetSerializableValue("ConnectorObjectGuid", value == null ? System.Guid.Empty : value.ObjectGuid);
            }
        }

        public bool CanRename
        {
            get { return false; }
        }

        public IEmbeddedObject[] EmbeddedObjects
        {
            get { return new IEmbeddedObject[0]; }
        }

        public bool AcceptsChildObject(System.Type childObjectType)
        {
            return true;
        }

        public bool AcceptsParentObject(IObject parentObject)
        {
            return parentObject is IDeviceObject;
        }

        public bool CheckName(string stName)
        {
            return false;
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return 0;
        }

        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            return null;
        }

        public string GetPositionText(long nPosition)
        {
            return null;
        }

        public void HandleRenamed()
        {
        }
    }
}
