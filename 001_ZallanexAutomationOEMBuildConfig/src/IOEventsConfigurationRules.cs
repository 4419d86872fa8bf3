/*
 * Cross-checks the two expert input blocks on the PLC against the application's tasks. Each of
 * eight inputs, BLOCK0_I0 to BLOCK1_I3, gets an InputCouple in a dictionary that lasts between
 * runs. Analyse rebuilds that dictionary first, then marks inputs whose module Mode sets them up
 * as events. Next it marks inputs named by an external-event task. Finally it reports every input
 * where one side is marked and the other is not. The steps share only the dictionary, and they
 * must run in this order: reset, controller scan, task scan, then report.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    //Guid : {35E894C1-85D8-47d6-8F8B-711873A46919}
    [TypeGuid("{35E894C1-85D8-47d6-8F8B-711873A46919}")]
    class IOEventsConfigurationRules : IBuildAnalyserRule
    {
        /// <summary>
        /// Keyed by input name. The field lives as long as the rule instance, so values from an
        /// earlier build would remain without ResetDictionnary.
        /// </summary>
        private Dictionary<string, InputCouple> _controllerInputEvents = new Dictionary<string, InputCouple>();

        /// <summary>
        /// Call for analyze the configuration
        /// </summary>
        /// <param name="analyser">Object to add Log Message</param>
        public void Analyse(IBuildMessageLogger analyser)
        {
            //Get PLC Device Metaobject
            IMetaObject metaObjDevice = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(metaObjDevice)) return;

            //Get Application Metaobject
            IMetaObject applicationMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(applicationMetaObj)) return;

            //Get PLC Device Metaobject
            IMetaObject metaObjDev = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);

            //Get Device from PLC Device object
            IDeviceObject plcDevice = metaObjDev.Object as IDeviceObject;
            if (plcDevice == null)
                return;

            // Must run before both parse steps, because they only update keys that already exist.
            ResetDictionnary();
            parseControllerInputEvents(analyser, plcDevice);
            // Runs after the controller scan, so for an input set on both sides, _objectGuid ends
            // up as the task's GUID.
            parseTaskInputEvents(analyser, applicationMetaObj);

            AnalyzeTaskConfiguration(analyser);
        }

        /// <summary>
        /// Afterwards the dictionary holds exactly eight keys, BLOCK0_I0 to BLOCK0_I3 and BLOCK1_I0
        /// to BLOCK1_I3. Each key gets a new couple with both flags false and Guid.Empty.
        /// </summary>
        private void ResetDictionnary()
        {
            _controllerInputEvents.Clear();

            for (int i = 0; i < 4; i++)
            {
                InputCouple ic = new InputCouple();
                _controllerInputEvents["BLOCK0_I" + i] = ic;
            }

            for (int i = 0; i < 4; i++)
            {
                InputCouple ic = new InputCouple();
                _controllerInputEvents["BLOCK1_I" + i] = ic;
            }
        }

        /// <summary>
        /// The path goes from the device's expert I/O connector to its DM72F module children. From
        /// each module it follows expert I/O connectors and module iterators down to the sub
        /// devices. Then it follows the children of every Parent-role connector. The Mode of each
        /// child's block connector decides the _controller flag for the input that child names.
        /// </summary>
        private void parseControllerInputEvents(IBuildMessageLogger analyser, IDeviceObject device)
        {
            //Get Metaobject from guid
            foreach (Guid metaObjDevGuid in device.MetaObject.SubObjectGuids)
            {
                IMetaObject metaObjDev = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, metaObjDevGuid);
                if (metaObjDev != null 
                    && metaObjDev.Object as IExplicitConnector != null 
                    && (metaObjDev.Object as IExplicitConnector).Interface.Equals("Zallanex.M258.ExpertIO"))
                    {
                    //Expert IO connector found
                    foreach (Guid moduleGuid in metaObjDev.SubObjectGuids)
                    {
                        IMetaObject expertIO = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, moduleGuid);
                        if (expertIO != null && expertIO.Object as IDeviceObject != null)
                        {
                            //verify that the module is a DM72F module
                            if (Zallanex.Automation.OEM.M258Common.Tools.IsDM72FModule(expertIO.Object as IDeviceObject))
                            {
                                foreach (IConnector module in (expertIO.Object as IDeviceObject).Connectors)
                                {
                                    //we have the setModule now let's browse it to find physical module DM72Fx_x
                                    if (module.Interface.Equals("Zallanex.M258.ExpertIO"))
                                    {
                                        IConnector5 tmpModule5 = module as IConnector5;
                                        IIoModuleIterator itTmp5 = tmpModule5.CreateModuleIterator();
                                        // The iterator walks sibling modules from the first child
                                        // until MoveToNextSibling returns false; an empty
                                        // connector runs no loop.
                                        bool result = itTmp5.MoveToFirstChild();
                                        while (result)
                                        {
                                            IMetaObject subMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(itTmp5.Current.ProjectHandle, itTmp5.Current.ObjectGuid);
                                            IDeviceObject subDevice = subMetaObj.Object as IDeviceObject;

                                            foreach (IConnector5 conn in subDevice.Connectors)
                                            {
                                                // The role is matched by its ToString text, so only
                                                // a role printed as "Parent" is followed.
                                                if(conn.ConnectorRole.ToString() == "Parent")
                                                {
                                                    IIoModuleIterator children;
                                                    children = conn.CreateModuleIterator();
                                                    bool resChild = children.MoveToFirstChild();
                                                    while (resChild)
                                                    {
                                                        IMetaObject subMetaObjChild = SystemInstances.ObjectMgr.GetObjectToRead(children.Current.ProjectHandle, children.Current.ObjectGuid);
                                                        IDeviceObject subDeviceChild = subMetaObjChild.Object as IDeviceObject;

                                                        string inputName = "";
                                                        // The custom item names the input. For example, "I2"
                                                        // on a DM72F0 module gives the key "BLOCK0_I2". An
                                                        // empty result gives "BLOCK0_", which is not a key,
                                                        // so that child changes nothing.
                                                        string blockParamUsed = getCustomInputs(subDeviceChild);
                                                        int blockId = 0;

                                                        // The module name picks both the key prefix and the
                                                        // connector ID to read. DM72F0 uses ID 1 with
                                                        // BLOCK0_, DM72F1 uses ID 2 with BLOCK1_, and any
                                                        // other name leaves blockId at 0, so the child is
                                                        // skipped.
                                                        if ((expertIO.Object as IDeviceObject).DeviceInfo.Name.Equals("DM72F0"))
                                                        {
                                                            blockId = 1;
                                                            inputName = "BLOCK0_" + blockParamUsed;
                                                        }
                                                        else if ((expertIO.Object as IDeviceObject).DeviceInfo.Name.Equals("DM72F1"))
                                                        {
                                                            blockId = 2;
                                                            inputName = "BLOCK1_" + blockParamUsed;
                                                        }

                                                        if(blockId !=0)
                                                        {
                                                            foreach (IConnector5 ioModule in subDeviceChild.Connectors)
                                                            {
                                                                if(ioModule.ConnectorId == blockId)
                                                                {
                                                                    IParameterSet pSet = ioModule.HostParameterSet;
                                                                    if(pSet != null)
                                                                    {
                                                                       
                                                                        // Only the Mode sub element of the IOParameterID
                                                                        // parameter is read; a parameter with no sub
                                                                        // elements is skipped.
                                                                        IParameter param = pSet.GetParameter(Constants.IOParameterID);
                                                                        if(param!=null && param.SubElements.Count>0)
                                                                        {
                                                                            IDataElement dataElement = param.SubElements["Mode"];
                                                                            if(dataElement!=null)
                                                                            {
                                                                                // Any Mode value other than the string "1" sets
                                                                                // _controller. For example, "0" gives true and "1"
                                                                                // gives false.
                                                                                bool controller = dataElement.Value != "1";
                                                                                if(_controllerInputEvents.ContainsKey(inputName))
                                                                                {
                                                                                    // InputCouple is a class, so changing ic changes the
                                                                                    // dictionary entry. A later child with the same key
                                                                                    // overwrites both the flag and the GUID.
                                                                                    InputCouple ic = _controllerInputEvents[inputName];
                                                                                    ic._controller = controller;
                                                                                    ic._objectGuid = subMetaObjChild.ObjectGuid;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        resChild = children.MoveToNextSibling();
                                                    }
                                                }
                                            }
                                            result = itTmp5.MoveToNextSibling();
                                        }
                                        }
                                    }
                                }
                            }
                        }
                    
                    }
            }
                }

        /// <summary>
        /// Only the application's direct children are searched for task configurations. Any
        /// external-event task whose ExternalEvent text equals one of the eight keys sets that
        /// key's _task flag, and the task then becomes the object that gets any message.
        /// </summary>
        private void parseTaskInputEvents(IBuildMessageLogger analyser, IMetaObject application)
        {
            foreach (Guid appGuid in application.SubObjectGuids)
            {
                IMetaObject metaObjApp = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, appGuid);
                if (metaObjApp.Object is ITaskConfigObject)
                {
                    foreach (ITaskObject item in (metaObjApp.Object as ITaskConfigObject).Tasks)
                    {
                        if(item != null && item.KindOf == KindOfTask.ExternalEvent && _controllerInputEvents.ContainsKey(item.ExternalEvent))
                        {
                            InputCouple ic =_controllerInputEvents[item.ExternalEvent];
                            ic._task = true;
                            ic._objectGuid = item.MetaObject.ObjectGuid;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// An error is logged only when exactly one of the two flags is set. Controller without
        /// task gives EventConfigurationTaskError, with the key filled in twice. Task without
        /// controller gives EventConfigurationInputError. For example, BLOCK1_I3 with Mode "0" and
        /// no matching task logs a task error on the module child's object.
        /// </summary>
        private void AnalyzeTaskConfiguration(IBuildMessageLogger analyser)
        {
            string messageLog;
            foreach (var item in _controllerInputEvents)
            {
                if(item.Value._controller != item.Value._task)
                {
                    if (item.Value._controller)
                    {
                        messageLog = string.Format(Resources.M258BuildConfiguration.EventConfigurationTaskError, item.Key, item.Key);
                    }
                    else
                    {
                        messageLog = string.Format(Resources.M258BuildConfiguration.EventConfigurationInputError, item.Key);
                    }
                    analyser.AddMessage(item.Value._objectGuid, 0, messageLog, CompilerMessage.Error, CompilerMessageWhen.DuringAnyBuild);
                    
                }
            }
        }

        /// <summary>
        /// Only the first custom item named se:BlockParameterUsed is used. Its Data is parsed as
        /// XML, and the root element's inner text is returned. For example, Data of
        /// "&lt;v&gt;I1&lt;/v&gt;" returns "I1". With no such item the result is empty.
        /// </summary>
        private string getCustomInputs(IDeviceObject device)
        {
            foreach (ICustomItem item in device.CustomItems)
            {
                if(item.Name == "se:BlockParameterUsed")
                {
                    XmlDocument customItemData = new XmlDocument();
                    customItemData.LoadXml(item.Data);
                    return customItemData.DocumentElement.InnerText;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Holds the two sides seen for one input and the object a message is attached to.
        /// </summary>
        private class InputCouple
        {
            public bool _controller;
            public bool _task;
            public Guid _objectGuid;
            /// <summary>
            /// Sets the couple back to the same values a new instance has.
            /// </summary>
            public void Reset()
            {
                _controller = false;
                _task = false;
                _objectGuid = Guid.Empty;
            }
        }
    }
}
