/*
 * Keeps Profibus masters unique under a parent and numbers their slots. InitAfterUI subscribes two
 * device-manager handlers. The plugging handler cancels inserting a device with the Profibus ID
 * when another child of the same parent already has that ID. The plugged handler writes the new
 * device's SlotId parameter from its position in the device view. Init does nothing, so neither
 * check applies before the UI has started.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using static _3S.CoDeSys.Core.SystemInstances;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.ServicesInterface;

namespace Zallanex.Automation.OEM.ProfibusDP
{
    [_3S.CoDeSys.Core.Components.TypeGuid("{D9AA7DFB-6A2C-4f35-B514-BA87313C8560}")]
    class ProfibusDPService : IMXXXServices
    {
        /// <summary>
        /// Key of the structured device view whose node index decides the slot number in
        /// DeviceManager_DevicePlugged.
        /// </summary>
        public Guid GUID_DEVICEVIEW = new Guid("D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84");

        /// <summary>
        /// Liefert die zentrale Schnittstelle des Device-Management im Komponentenmanager.
        /// </summary>
        /// <value>Zentrale Schnittstelle des Device-Management im Komponentenmanager.</value>
        public static IDeviceManager DeviceManager
        {
            get {
                // Resolved from the component manager on every access rather than cached.
                return (IDeviceManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IDeviceManager).FullName);
            }
        }

        #region Eventhandling

        void RegisterEvents()
        {
            DeviceManager.DevicePlugged += DeviceManager_DevicePlugged;
            DeviceManager.DevicePlugging += DeviceManager_DevicePlugging;
        }

        void DeviceManager_DevicePlugging(object sender, DeviceCancelEventArgs e)
        {
            if ((e.DeviceIdentification != null) && (e.DeviceIdentification.Id == Constants.ProfibusDeviceID))
            {
                IMetaObject thisDeviceMObj = ObjectMgr.GetObjectToRead(e.ProjectHandle, e.ObjectGuid);
                if (thisDeviceMObj != null && thisDeviceMObj.Object is IDeviceObject)
                {
                    IMetaObject metaObject = ObjectMgr.GetObjectToRead(e.ProjectHandle, thisDeviceMObj.ParentObjectGuid);

                    if (metaObject != null)
                    {
                        //Durchsuche alle Unterknoten des Oberobjektes nach Profibus Mastern
                        foreach (Guid guid in metaObject.SubObjectGuids)
                        {
                            // The device being plugged never counts as its own duplicate.
                            if (guid != e.ObjectGuid)                           //Nicht mit dem eigentlichen Profibus-Master vergleichen
                            {
                                IMetaObject mObj = ObjectMgr.GetObjectToRead(e.ProjectHandle, guid);
                                if ((mObj != null) && (mObj.Object is IDeviceObject) && ((mObj.Object as IDeviceObject).DeviceIdentification.Id == Constants.ProfibusDeviceID))
                                { //DeviceID des Profibus-Masters
                                    // Example: a parent that already holds one Profibus master
                                    // rejects a second one, while a parent with none accepts it.
                                    e.Cancel(new Exception("This device cannot be added to this place!"));
                                }
                            }
                        }
                    }
                }
            }
        }

        void DeviceManager_DevicePlugged(object sender, DeviceEventArgs e)
        {
            if ((e.DeviceIdentification != null) && (e.DeviceIdentification.Id == Constants.ProfibusDeviceID))
            {
                // Set only when SlotId is written, so SetObject is asked to refresh just in that
                // case.
                bool refresh = false;

                //projekthandle muss übergeben werden
                IMetaObject metaObject = ObjectMgr.GetObjectToModify(e.ProjectHandle, e.ObjectGuid);

                if (metaObject != null && metaObject.Object is IDeviceObject)
                {
                    IDeviceObject iDeviceObject = metaObject.Object as IDeviceObject;

                    // Only the first connector with the Profibus interface is handled, because
                    // every branch below breaks out of the loop.
                    foreach (IConnector conn in iDeviceObject.Connectors)
                    {
                        if (conn != null && conn.Interface == Constants.ProfibusConnectorInterface)
                        {
                            IParameter param = conn.HostParameterSet.GetParameter(Constants.ParameterSlotId);
                            // Read only to require that the parent object exists; its content is
                            // not used.
                            IMetaObject metaObjectView = ObjectMgr.GetObjectToRead(e.ProjectHandle, metaObject.ParentObjectGuid);
                            IStructuredView structView = ObjectMgr.GetStructuredView(e.ProjectHandle, GUID_DEVICEVIEW);

                            ISVNode node = structView.GetNode(e.ObjectGuid);

                            // Position of the new device among its siblings in the device view.
                            // Index 0 sets SlotId to "0" and index 1 sets it to "1"; any other
                            // index, such as 2, leaves SlotId as it was and triggers no refresh.
                            int index = node.Index;

                            //Hinzugefügtes Device ist das Erste im Projekt
                            if ((metaObjectView != null) && (index != -1) && (index == 0))
                            {
                                param.Value = "0";
                                refresh = true;
                                break;
                            }
                            else if ((metaObjectView != null) && (index != -1) && (index == 1))
                            { //hinzugefügtes Device ist das Zweite im Projekt
                                param.Value = "1";
                                refresh = true;
                                break;
                            }
                            else
                                break;
                        }
                    }
                }

                // The object taken with GetObjectToModify is handed back here whether or not a
                // slot was written.
                ObjectMgr.SetObject(metaObject, refresh, this);
            }
        }

        #endregion

        #region IMXXXServices Members

        public void Init()
        {
        }

        public void InitAfterUI()
        {
            // Handlers are attached only here, after the UI is up.
            RegisterEvents();
        }

        #endregion
    }
}
