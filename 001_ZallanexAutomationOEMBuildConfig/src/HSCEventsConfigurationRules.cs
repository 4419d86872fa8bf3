/*
 * Checks, at build time, that counter threshold and stop events enabled in the controller's expert
 * I/O configuration agree with the application's external-event tasks. Analyse skips the work if
 * the device, the application or its enclosing folder is excluded from build. It then resets three
 * per-block state records and fills their "enabled" flags by walking the expert I/O connector's
 * modules and their parameters. Next it walks the task configuration: a task whose event names a
 * slot that is not enabled gets a compile error, and every slot a task names is marked as
 * referenced. A final sweep reports each enabled slot that no task referenced, and because the
 * records are instance fields they must be reset before each analysis.
 */
using System;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [_3S.CoDeSys.Core.Components.TypeGuid("{287D6AB4-66E1-4d34-A334-75501958650F}")]
    internal class HSCEventsConfigurationRules : IBuildAnalyserRule
    {
        #region - Local classes -

        /// <summary>
        /// Per-block record of five event slots: indexes 0 to 3 are the four thresholds and index 4
        /// is the stop event. DeviceName and GuidPage tell where an unreferenced-slot error is
        /// shown.
        /// </summary>
        private class EncoderThresholdStates
        {
            #region - private members -

            private Guid _guidPage;
            private string _deviceName;
            /// <summary>
            /// True when the slot is enabled in the device configuration; set by
            /// FillThresholdStates and by the EvtStop step.
            /// </summary>
            private bool[] _isThresholdEvent = new bool[]{false, false, false, false, false};
            /// <summary>
            /// True once some external task has named this slot; set only by the per-task
            /// DisplayError.
            /// </summary>
            private bool[] _isCheck = new bool[]{false, false, false, false, false};
            /// <summary>
            /// Visible parameter name of each slot, used as the first argument of the
            /// unreferenced-slot message.
            /// </summary>
            private string[] _parameterName = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

            #endregion

            #region - Constructor -

            public EncoderThresholdStates()
            {
                Reset();
            }

            #endregion

            #region - Public properties -

            public Guid GuidPage
            {
                get
                {
                    return this._guidPage;
                }
                set
                {
                    this._guidPage = value;
                }
            }

            public string DeviceName
            {
                get
                {
                    return this._deviceName;
                }
                set
                {
                    this._deviceName = value;
                }
            }

            public bool[] IsCheck
            {
                get
                {
                    return this._isCheck;
                }

                set
                {
                    this._isCheck = value;
                }
            }

            public bool[] IsThresholdEvent
            {
                get
                {
                    return this._isThresholdEvent;
                }

                set
                {
                    this._isThresholdEvent = value;
                }
            }

            public string[] ParameterName
            {
                get
                {
                    return this._parameterName;
                }

                set
                {
                    this._parameterName = value;
                }
            }

            #endregion

            #region - Public methods -

            /// <summary>
            /// Clears all five slots and the location data in place; the arrays are not replaced,
            /// and every loop in this class relies on their length of 5.
            /// </summary>
            public void Reset()
            {
                for (int index = 0; index < Constants.ThresholdEventNumber; index++)
                {
                    this._isThresholdEvent[index] = false;
                    this._isCheck[index] = false;
                    this._parameterName[index] = string.Empty;
                    this._deviceName = string.Empty;
                    this._guidPage = Guid.Empty;
                }
            }

            #endregion
        }

        #endregion

        #region - private members -

        /// <summary>
        /// One record per source: block 0 and block 1 of a DM72F module, and the encoder module.
        /// GetThresholdsStatesObject picks the record by module type when filling, and the
        /// event-name switch in AnalyzeTask picks it by the BLOCK0, BLOCK1 or ENCODER prefix when
        /// checking.
        /// </summary>
        private EncoderThresholdStates _encoderTHOnDM72F0 = new EncoderThresholdStates();
        private EncoderThresholdStates _encoderTHOnDM72F1 = new EncoderThresholdStates();
        private EncoderThresholdStates _encoderTHOnEncoder = new EncoderThresholdStates();

        #endregion

        #region - Private methods -

        /// <summary>
        /// Walks every task configuration under the application, skipping excluded ones, and checks
        /// each external task's event against the filled records. It must run after
        /// GetThresholdsStates because it reads IsThresholdEvent.
        /// </summary>
        private void AnalyzeTask(IMetaObject application, IBuildMessageLogger analyser)
        {
            if (null == application)
                throw new ArgumentNullException("taskMetaObj");
            if (null == analyser)
                throw new ArgumentNullException("analyser");

            IMetaObject subTaskObj, connectorObj;
            ITaskObject taskObj;

            foreach (Guid applicationObjectGuid in application.SubObjectGuids)
            {
                subTaskObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, applicationObjectGuid);

                if (subTaskObj.Object is ITaskConfigObject)
                {
                    if (Tools.IsExcludeFromBuild(subTaskObj))
                        continue;

                    taskObj = null;
                    foreach (Guid childObjectGuid in subTaskObj.SubObjectGuids)
                    {
                        connectorObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, childObjectGuid);
                        taskObj = connectorObj.Object as ITaskObject;

                        // Only external tasks carry an event name here; other task kinds are
                        // ignored, as are event names that match no case below.
                        if ((null != taskObj) && (taskObj.KindOf == KindOfTask.External))
                        {
                            // Event names map to a record and a slot: THn goes to slot n of its
                            // block and HSCSTOP goes to slot 4. For example "BLOCK1_TH2" checks
                            // slot 2 of the DM72F block 1 record.
                            switch (taskObj.ExternalEvent)
                            {
                                case "BLOCK0_TH0":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F0, 0);
                                    break;

                                case "BLOCK0_TH1":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F0, 1);
                                    break;

                                case "BLOCK0_TH2":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F0, 2);
                                    break;

                                case "BLOCK0_TH3":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F0, 3);
                                    break;

                                case "BLOCK1_TH0":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F1, 0);
                                    break;

                                case "BLOCK1_TH1":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F1, 1);
                                    break;

                                case "BLOCK1_TH2":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F1, 2);
                                    break;

                                case "BLOCK1_TH3":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F1, 3);
                                    break;

                                case "BLOCK0_HSCSTOP":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F0, 4);
                                    break;

                                case "BLOCK1_HSCSTOP":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnDM72F1, 4);
                                    break;

                                case "ENCODER_TH0":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnEncoder, 0);
                                    break;

                                case "ENCODER_TH1":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnEncoder, 1);
                                    break;

                                case "ENCODER_TH2":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnEncoder, 2);
                                    break;

                                case "ENCODER_TH3":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnEncoder, 3);
                                    break;

                                case "ENCODER_HSCSTOP":
                                    DisplayError(analyser, taskObj, connectorObj.ObjectGuid, _encoderTHOnEncoder, 4);
                                    break;
                            }
                        }
                    }
                    
                    // The sweep runs after all children of this task configuration have been
                    // visited, so every slot a task names is already marked.
                    DisplayError(analyser, _encoderTHOnDM72F0, _encoderTHOnDM72F1, _encoderTHOnEncoder);
                }
            }
        }

        private void InitializeEncoderThresholds()
        {
            _encoderTHOnDM72F0.Reset();
            _encoderTHOnDM72F1.Reset();
            _encoderTHOnEncoder.Reset();
        }

        /// <summary>
        /// Finds the device's explicit connector with the expert I/O interface and scans each
        /// module beneath it. Only the first matching connector is used because the method returns
        /// after it; if none matches, all records stay cleared.
        /// </summary>
        private void GetThresholdsStates(int projectHandle, Guid deviceGuid)
        {
            // Get the device object from its guid
            IDeviceObject device = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, deviceGuid).Object as IDeviceObject;

            // Look for the explicit connector
            foreach (IConnector currentConnector in device.Connectors)
            {
                if (currentConnector.IsExplicit && (currentConnector.Interface == "Zallanex.M258.ExpertIO"))
                {
                    // Get the connector node
                    Guid connectorObjectGuid = (Guid)((_3S.CoDeSys.Core.Objects.GenericObject)currentConnector).GetSerializableValue("ConnectorObjectGuid");
                    IExplicitConnector explicitConnector = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, connectorObjectGuid).Object as IExplicitConnector;

                    // Study each family, then submodule
                    foreach (Guid subModuleGuid in explicitConnector.MetaObject.SubObjectGuids)
                    {
                        GetThresholdsStatesForFixedModule(projectHandle, subModuleGuid);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Fills records from one module, but only for DM72F modules or modules whose id is
        /// "EncoderInterface". For each sub-device it finds the child connector, reads that
        /// connector's threshold parameter and copies the threshold and stop settings into the
        /// record chosen by module type.
        /// </summary>
        private void GetThresholdsStatesForFixedModule(int projectHandle, Guid fixedModuleGuid)
        {
            // Get the module device object from its guid
            IDeviceObject moduleDevice = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, fixedModuleGuid).Object as IDeviceObject;

            // Check if it's a DM72 or an Encoder module
            if (Tools.IsDM72FModule(moduleDevice) || (((IModuleIdentification)moduleDevice.DeviceIdentification).ModuleId == "EncoderInterface"))
            {
                // Look through sub devices of module
                IDeviceObject subDevice;
                IParameter thresholdParameter;
                EncoderThresholdStates thresholdStates;
                foreach (Guid subDeviceGuid in moduleDevice.MetaObject.SubObjectGuids)
                {
                    // Get sub device
                    subDevice = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, subDeviceGuid).Object as IDeviceObject;

                    // Determinate effective connector
                    IConnector connector = GetEffectiveConnector(moduleDevice, subDevice);

                    // Sub-devices without a matching child connector are skipped.
                    if (null != connector)
                    {
                        // Get the thresholds parameter of connector (parameter differnet according to the module type)
                        thresholdParameter = GetThresholdsParameter(connector);
                        // Both module-type switches list the same five types, so a null parameter
                        // also covers types GetThresholdsStatesObject doesn't know and
                        // thresholdStates is never null below. A parameter with no sub-elements is
                        // skipped too.
                        if ((null != thresholdParameter) && (thresholdParameter.SubElements.Count > 0))
                        {
                            // Get class to fill
                            thresholdStates = GetThresholdsStatesObject(connector);

                            // Fill data
                            for (int index = 0; index < 4; index++)
                                FillThresholdStates(index, thresholdStates, connector.GetDeviceObject().MetaObject.Name, thresholdParameter);

                            // The stop event counts only when both EvtStop and CountMode exist and
                            // CountMode's value matches the enumeration entry "OneShot"; otherwise
                            // slot 4 stays false from Reset.
                            IDataElement eventStop = thresholdParameter.SubElements["EvtStop"];
                            IDataElement countMode = thresholdParameter.SubElements["CountMode"];
                            if (null != eventStop && null != countMode)
                            {
                                IEnumerationValue counterEnumValue = this.GetEnumValueByValue(thresholdParameter, "CountMode", countMode.Value);
                                if (counterEnumValue != null && counterEnumValue.Identifier == "OneShot")
                                {
                                    // Any EvtStop value other than "0" enables the slot; for
                                    // example "1" gives true.
                                    thresholdStates.IsThresholdEvent[4] = !thresholdParameter.SubElements["EvtStop"].Value.Equals("0");
                                    thresholdStates.ParameterName[4] = thresholdParameter.SubElements["EvtStop"].VisibleName;
                                    thresholdStates.DeviceName = connector.GetDeviceObject().MetaObject.Name.ToString();
                                }
                            }
                            // Set even when no slot is enabled; if several sub-devices map to the
                            // same record, the last one visited decides the location.
                            thresholdStates.GuidPage = connector.GetDeviceObject().MetaObject.ObjectGuid;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies one threshold slot from the parameter. The slot counts as enabled only when its
        /// Th?En sub-element is "1" and its EvtTh? sub-element is not "0". For example, Th2En "1"
        /// with EvtTh2 "1" enables slot 2, while Th2En "1" with EvtTh2 "0" leaves it false.
        /// </summary>
        private void FillThresholdStates(int index, EncoderThresholdStates thresholdStates, string deviceName, IParameter param)
        {
            // Index 0 uses these defaults; the switch overrides them only for indexes 1 to 3.
            string thEnKeyWord = "Th0En";
            string thEvtKeyWord = "EvtTh0";

            switch (index)
            {
                case 1:
                    thEnKeyWord = "Th1En";
                    thEvtKeyWord = "EvtTh1";
                    break;

                case 2:
                    thEnKeyWord = "Th2En";
                    thEvtKeyWord = "EvtTh2";
                    break;

                case 3:
                    thEnKeyWord = "Th3En";
                    thEvtKeyWord = "EvtTh3";
                    break;
            }

            // If either lookup yields null, the slot, its name and DeviceName keep their previous
            // values.
            if (null != param.SubElements[thEnKeyWord] && null != param.SubElements[thEvtKeyWord])
            {
                thresholdStates.IsThresholdEvent[index] = param.SubElements[thEnKeyWord].Value.Equals("1") && !param.SubElements[thEvtKeyWord].Value.Equals("0");
                thresholdStates.ParameterName[index] = param.SubElements[thEnKeyWord].VisibleName;
                thresholdStates.DeviceName = deviceName;
            }
        }

        /// <summary>
        /// Picks the host parameter holding the threshold settings by module type: id 1002 for the
        /// first three types and id 3000 for the two without encoder. Any other type gives null,
        /// which makes the caller skip the connector.
        /// </summary>
        private IParameter GetThresholdsParameter(IConnector connector)
        {
            IParameter thresholdParameter = null;
            switch (connector.ModuleType)
            {
                case Constants.ModuleTypeStandardEncoderOnEnc:     // Encoder
                case Constants.ModuleTypeStandardEncoderOnDM72F0:     // DM72F_0
                case Constants.ModuleTypeStandardEncoderOnDM72F1:     // DM72F_1
                    thresholdParameter = connector.HostParameterSet.GetParameter(Constants.StandardEncoderParameterId);
                    break;

                case Constants.ModuleTypeHSCMainOnDM72F0:     // DM72F_0 withou encoder
                case Constants.ModuleTypeHSCMainOnDM72F1:     // DM72F_1 withou encoder
                    thresholdParameter = connector.HostParameterSet.GetParameter(Constants.HSCParameterID);
                    break;
            }

            return thresholdParameter;
        }

        /// <summary>
        /// Maps module type to the record it fills, matching the prefixes AnalyzeTask uses; unknown
        /// types give null.
        /// </summary>
        private EncoderThresholdStates GetThresholdsStatesObject(IConnector connector)
        {
            switch (connector.ModuleType)
            {
                case Constants.ModuleTypeStandardEncoderOnEnc:     // Encoder
                    return _encoderTHOnEncoder;

                case Constants.ModuleTypeStandardEncoderOnDM72F0:     // DM72F_0
                case Constants.ModuleTypeHSCMainOnDM72F0:     // DM72F_0 withou encoder
                    return _encoderTHOnDM72F0;

                case Constants.ModuleTypeStandardEncoderOnDM72F1:     // DM72F_1
                case Constants.ModuleTypeHSCMainOnDM72F1:     // DM72F_1 withou encoder
                    return _encoderTHOnDM72F1;
            }

            return null;
        }
        
		// Display error to configuration view
        private void DisplayError(IBuildMessageLogger analyser, ITaskObject taskObj, Guid guid, EncoderThresholdStates hscThresholdStates, int index)
        {
            // If the named slot is not enabled, a compile error is logged on the task's object,
            // naming the task and its event. The slot is marked referenced either way, so the
            // final sweep treats it as used.
            if (!hscThresholdStates.IsThresholdEvent[index])
            {
                string errorMessage = string.Format(M258BuildConfiguration.HSCConfigurationErrorThreshold, 
                                                    taskObj.Name, taskObj.ExternalEvent);
                analyser.AddMessage(guid, 0, errorMessage, CompilerMessage.Error, CompilerMessageWhen.OnCompile);
            }

            hscThresholdStates.IsCheck[index] = true;
        }

		// Check HSC thresholds states
        private void DisplayError(IBuildMessageLogger analyser, params EncoderThresholdStates[] hscThresholdStates)
        {
            // Every slot that is enabled in configuration but was never marked by a task yields a
            // build error on the record's device page, naming the parameter and the device.
            foreach (EncoderThresholdStates thresholdStates in hscThresholdStates)
            {
                for (int index = 0; index < Constants.ThresholdEventNumber; index++)
                {
                    // If HSC target with a param is used but the task is not referenced we display an error
                    if (thresholdStates.IsThresholdEvent[index] && !thresholdStates.IsCheck[index])
                    {
                        string errorMessage = string.Format(M258BuildConfiguration.HSCConfigurationErrorTask, 
                                                            thresholdStates.ParameterName[index], thresholdStates.DeviceName);
                        analyser.AddMessage(thresholdStates.GuidPage, 0, errorMessage, CompilerMessage.Error, CompilerMessageWhen.OnBuild);
                    }
                }
            }
        }

        /// <summary>
        /// Get the correspondent connector within the childbus given a parentdevice (new expert rule).
        /// This method assumes that the child device is on a expert connector and only retrieve the first one
        /// </summary>
        /// <param name="parentDevice">The parent device </param>
        /// <param name="childDevice">The child device </param>
        /// <returns>The correspondent connector or null if none found</returns>
        private IConnector GetEffectiveConnector(IDeviceObject parentDevice, IDeviceObject childDevice)
        {
            // Returns the first child-role connector of the child device whose interface starts
            // with the interface of any parent-role connector of the parent device. For example, a
            // child interface "A.B.C" matches a parent interface "A.B". Child connectors form the
            // outer loop, so their order decides which match wins.
            foreach (IConnector childConnector in childDevice.Connectors)
            {
                foreach (IConnector parentConnector in parentDevice.Connectors)
                {
                    if ((childConnector.ConnectorRole == ConnectorRole.Child) &&
                         childConnector.Interface.StartsWith(parentConnector.Interface) &&
                         (parentConnector.ConnectorRole == ConnectorRole.Parent))
                    {
                        return childConnector;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the value enumeration coorespondent of a given parameter
        /// </summary>
        /// <param name="parameter">Parameter (can be null)</param>
        /// <param name="fieldName">The field name of the enumerate element</param>
        /// <param name="value">The value of the enumerate element</param>
        /// <returns></returns>
        public IEnumerationValue GetEnumValueByValue(IParameter parameter, string fieldName, string value)
        {
            if (null != parameter)
            {
                IDataElement dataElement = parameter.SubElements[fieldName];
                if (dataElement != null && dataElement.IsEnumeration)
                {
                    IEnumerationDataElement enumElement = dataElement as IEnumerationDataElement;
                    foreach (IEnumerationValue item in enumElement.EnumerationValues)
                    {
                        if (enumElement.GetValueForEnumeration(item) == value)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        #endregion

        #region - IBuildAnalyserRule interfaces -

        /// <summary>
        /// Entry point. It exits without messages when the device, the application or the first
        /// non-PLC-logic ancestor of the application is excluded from build.
        /// </summary>
        public void Analyse(IBuildMessageLogger analyser)
        {
            if (null == analyser)
                throw new ArgumentNullException("analyser");

            IObjectManager objMgr = SystemInstances.ObjectMgr;
            
            // Check if device is excluded from build
            if (Tools.IsExcludeFromBuild(objMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
                return;

            // Check if application is excluded from build
            IMetaObject application = objMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(application))
                return;

            // Check if plc logic folders are exludeed from build
            IMetaObject iter = objMgr.GetObjectToRead(analyser.ProjectHandle, application.ParentObjectGuid);
            // Climbs past ancestors that pass the PLC logic object test, so the exclusion check
            // applies to the first one that does not; a null ancestor ends the climb and skips the
            // check.
            while ((null != iter) && (iter.Object is _3S.CoDeSys.PlcLogicObject.IPlcLogicObject))
            {
                iter = objMgr.GetObjectToRead(analyser.ProjectHandle, iter.ParentObjectGuid);
            }
            if ((null != iter) && Tools.IsExcludeFromBuild(iter))
                return;

            // Order matters: the records must be cleared and then filled from the device before
            // the task walk compares against them. Otherwise a rule instance reused across builds
            // would keep stale flags.
            InitializeEncoderThresholds();
            GetThresholdsStates(analyser.ProjectHandle, analyser.Device);       // Look in IExpertDeviceIO for threshold, evtstop
            AnalyzeTask(application, analyser);                                // Look in Task condfiguration for threshold, evtstop
		}

        #endregion
    }
}
