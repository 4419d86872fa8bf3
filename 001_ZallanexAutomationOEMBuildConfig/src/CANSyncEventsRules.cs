/*
 * Checks that each CAN bus's sync setting matches the presence of an interrupt task bound to that
 * bus's sync event. Analyse resets a two-entry table, one slot for CAN0 and one for CAN1.
 * CheckCANSyncConfiguration then fills in the device side from the connectors, and
 * CheckCANSyncExternalTask fills in the task side from the application. The final loop turns each
 * mismatched slot into a message. Because the table is instance state rebuilt on every call, the
 * reset must run before either check.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.LanguageModel;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.M258Common;
using _3S.CoDeSys.Core;
using PlcDevice = _3S.CoDeSys.PlcLogicObject;
using CoreNamespace = _3S.CoDeSys.Core;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.TaskConfig;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{9DC926AF-F7D6-42ab-8CE7-D1BB797A25B3}")]
    class CANSyncEventsRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
    {
        /// <summary>
        /// Index 0 holds CAN0 and index 1 holds CAN1; both check methods and the message loop index
        /// it directly, so it must hold exactly two entries.
        /// </summary>
        private List<SyncConfiguration> _syncEvents = new List<SyncConfiguration>(2);

        /// <summary>
        /// Per-bus result: _sync is the device's sync parameter, _task marks a matching interrupt
        /// task, _corrDevice marks that a device with the sync parameter was found, and _objectGuid
        /// is where the message is attached.
        /// </summary>
        class SyncConfiguration
        {
            public bool _sync = false;
            public bool _task = false;
            public bool _corrDevice = false;
            public Guid _objectGuid = Guid.Empty;
        }

        public void Analyse(IBuildMessageLogger analyser)
        {
            if (Tools.IsExcludeFromBuild(SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
                return;

            IMetaObject metaApplication = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(metaApplication))
                return;

            IMetaObject metaDevice = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            IDeviceObject device = metaDevice.Object as IDeviceObject;
            if (device == null)
                return;

            // Must run before the checks below, which write to [0] and [1] and would fail on an
            // empty list.
            InitializeSyncList();
            // Search the CAN0 / CAN1 connectors parameters (system module)
            foreach (Guid guid in device.MetaObject.SubObjectGuids)
            {
                IMetaObject metaModule = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);

                // Only explicit connectors with the Zallanex CAN bus interface are inspected;
                // every other child of the device is skipped.
                if (metaModule == null || !(metaModule.Object is IExplicitConnector) || !(metaModule.Object as IExplicitConnector).Interface.Equals("Common.CANbus.Zallanex"))
                    continue;

                CheckCANSyncConfiguration( analyser, metaModule);
            }


            // Search external tasks in the application object
            CheckCANSyncExternalTask(analyser, metaApplication);

            //Message are appended in the next loop to be ordered on CANx_sync parameter.
            for (int i = 0; i < 2; i++)
            {
                // An empty message means the slot is consistent. That covers both sync and task
                // present, and neither present.
                string message = "";
                short messageKind = (short)CompilerMessage.Error;
                // Sync enabled with no task: reported as an error on the device, whose guid was
                // stored in _objectGuid.
                if (_syncEvents[i]._sync && ! _syncEvents[i]._task )
                {
                    message = string.Format(Resources.M258BuildConfiguration.CANSyncTaskError, "CAN" + i.ToString());
                }
                // Task without sync: the task ran last, so _objectGuid now holds the task's guid.
                // Example: a CAN1_SYNC task with no sync device gives an error, but if a device
                // was found with sync off, it gives a warning.
                if( !_syncEvents[i]._sync && _syncEvents[i]._task )
                {
                    //If synchronisation module is detected, the error is linked to module,
                    //else return the error without compile document link.
                    if (_syncEvents[i]._corrDevice)
                        messageKind = (short)CompilerMessage.Warning;

                    message = string.Format(Resources.M258BuildConfiguration.CANSyncConfigurationError, "CAN" + i.ToString());
                }
                if( message.Length > 0)
                    analyser.AddMessage(_syncEvents[i]._objectGuid, 0, message, (CompilerMessage)messageKind, CompilerMessageWhen.Compile);
            }
        }

        /// <summary>
        /// Replaces both entries with fresh defaults, so results from an earlier build never carry
        /// over.
        /// </summary>
        private void InitializeSyncList()
        {
            _syncEvents.Clear();
            _syncEvents.Add(new SyncConfiguration());
            _syncEvents.Add(new SyncConfiguration());
        }

        /// <summary>
        /// Reads the sync parameter of the M20 or Motion CAN connectors of devices under one CAN
        /// connector. It records the value in the slot chosen by the connector's visible name.
        /// </summary>
        private void CheckCANSyncConfiguration(IBuildMessageLogger analyser, IMetaObject canConnector)
        {
            foreach (Guid guid in canConnector.SubObjectGuids)
            {
                IMetaObject metaModule = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                if (metaModule == null || !(metaModule.Object is IDeviceObject))
                    continue;

                foreach (IConnector conn in (metaModule.Object as IDeviceObject).Connectors)
                {
                    if (conn == null)
                        continue;

                    if ( conn.Interface.Equals("Zallanex.CANbus.M20") || conn.Interface.Equals("Zallanex.CANbus.Motion") )
                    {
                        IParameter param = conn.HostParameterSet.GetParameter(Constants.SyncParameter);
                        if (param != null)
                        {
                            bool EnableSync = false;
                            // The value is lowercased first, so "True" or "TRUE" enables sync; any
                            // other text, "1" included, leaves it disabled.
                            if (param.Value.ToLower() == "true")
                                EnableSync = true;
                            // Connectors whose visible name is neither CAN0 nor CAN1 are read but
                            // recorded nowhere. Several devices on one bus overwrite each other,
                            // so the last one wins.
                            switch ((canConnector.Object as IExplicitConnector).VisibleInterfaceName)
                            {
                                case "CAN0":
                                    _syncEvents[0]._sync = EnableSync;
                                    _syncEvents[0]._objectGuid = conn.GetDeviceObject().MetaObject.ObjectGuid;
                                    _syncEvents[0]._corrDevice = true;
                                    break;
                                case "CAN1":
                                    _syncEvents[1]._sync = EnableSync;
                                    _syncEvents[1]._objectGuid = conn.GetDeviceObject().MetaObject.ObjectGuid;
                                    _syncEvents[1]._corrDevice = true;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks a slot when the application's task configuration holds an interrupt task whose
        /// external event is CAN0_SYNC or CAN1_SYNC.
        /// </summary>
        private void CheckCANSyncExternalTask(IBuildMessageLogger analyser, IMetaObject application)
        {
            foreach (Guid guid in application.SubObjectGuids)
            {
                IMetaObject metaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                if (metaObj.Object is ITaskConfigObject)
                {
                    ITaskConfigObject taskConfigObject = metaObj.Object as ITaskConfigObject;
                    foreach (ITaskObject task in taskConfigObject.Tasks)
                    {
                        // Only interrupt tasks count; a cyclic task named after a sync event is
                        // ignored.
                        if (task == null || task.KindOf != KindOfTask.Interrupt)
                            continue;
                        switch (task.ExternalEvent)
                        {
                            case "CAN0_SYNC":
                                _syncEvents[0]._task = true;
                                // Overwrites any device guid set earlier, so later messages for
                                // this bus point at the task.
                                _syncEvents[0]._objectGuid = task.MetaObject.ObjectGuid;
                                break;
                            case "CAN1_SYNC":
                                _syncEvents[1]._task = true;
                                _syncEvents[1]._objectGuid = task.MetaObject.ObjectGuid;
                                break;
                        }
                    }
                }
            }
        }
    }
}
