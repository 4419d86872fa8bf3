/*
 * Checks the expert I/O part of the PLC configuration. The rule stops at once if the device or the
 * application is excluded from build. Otherwise it scans the device's child connectors for ones
 * whose interface is the expert I/O interface. For each one it checks selected counter and encoder
 * parameters on the devices below it. It then reports I/O entries that ExpertIOChecker marks as
 * overloaded. Every problem becomes a build error on the object where it was found, and the rule
 * never stops the scan early.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.MxxxCommon;
using Zallanex.Automation.OEM.MxxxCustomParameterValidation;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.BuildConfiguration
{


    //Guid : {683F3CFA-89D3-4eff-814B-09E28B01EB94}
    [TypeGuid("{683F3CFA-89D3-4eff-814B-09E28B01EB94}")]
    class ExpertIORules : IBuildAnalyserRule
    {


        /// <summary>
        /// Call for analyze the configuration
        /// </summary>
        /// <param name="analyser">Object to add Log Message</param>
        public void Analyse(IBuildMessageLogger analyser)
        {
            //Get PLC Device Metaobject
            IMetaObject metaObjDevice = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            // An excluded device ends the rule before any connector is read, so it logs no
            // messages.
            if (M258Common.Tools.IsExcludeFromBuild(metaObjDevice)) return;

            //Get Application Metaobject
            IMetaObject applicationMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (M258Common.Tools.IsExcludeFromBuild(applicationMetaObj)) return;

            //Get PLC Device Metaobject
            IMetaObject metaObjDev = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            
            //Get Device from PLC Device object
            IDeviceObject plcDevice = metaObjDev.Object as IDeviceObject;
            // A device meta object that does not hold an IDeviceObject ends the rule silently.
            if (plcDevice == null)
                return;




            //Get Metaobject from guid
            IMetaObject metaObjDevice2 = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (metaObjDevice2 != null)
            {
                if (M258Common.Tools.IsExcludeFromBuild(metaObjDevice2))
                    return;

                // Declared outside the loop and overwritten on each pass; only the current child
                // is ever used.
                IMetaObject metaObjDevChild = null;
                //Check if we have the Expert IO object. If yes, continue
                foreach (Guid metaObjDevGuid in metaObjDevice2.SubObjectGuids)
                {
                    // A child GUID that yields no readable meta object is skipped.
                    metaObjDevChild = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, metaObjDevGuid);
                    if (metaObjDevChild != null)
                    {
                        IConnector expCon = metaObjDevChild.Object as IConnector;
                        if (expCon != null)
                        {
                            // An excluded connector is skipped, and the scan goes on with the
                            // connectors listed after it.
                            if (M258Common.Tools.IsExcludeFromBuild(metaObjDevChild))
                                continue;
                            // The string comparison is exact and case-sensitive. Parameter checks
                            // run before the overload check on the same connector, and both always
                            // run, whatever the first finds.
                            if (expCon.Interface == "Zallanex.M258.ExpertIO")
                            {
                                //Analyze the parameter of expert I/O
                                AnalyseExpertParameters(metaObjDevChild, analyser);
                                //Analyze the I/O that will config 
                                AnalyseIOs(metaObjDevChild, analyser);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Analyze the I/O
        /// </summary>
        /// <param name="expertIOMetaObj"></param>
        /// <param name="analyser"></param>
        private void AnalyseIOs(IMetaObject expertIOMetaObj, IBuildMessageLogger analyser)
        {
            IConnector expertIOConnector = expertIOMetaObj.Object as IConnector;
            if (expertIOConnector != null)
            {
                // The checker builds its Dictionary from the connector, which is passed as an
                // IConnector5.
                Zallanex.Automation.OEM.IOSummary.ExpertIOChecker expertIOChecker = new Zallanex.Automation.OEM.IOSummary.ExpertIOChecker(expertIOConnector as IConnector5);
                foreach (string entryKey in expertIOChecker.Dictionary.Keys)
                {
                    Zallanex.Automation.OEM.IOSummary.ListOfEntryUsage tmpEntry;
                    // Each entry flagged IsOverloaded gives one error on the expert I/O object,
                    // naming the entry key and its ListOfDevice.
                    if (expertIOChecker.Dictionary.TryGetValue(entryKey, out tmpEntry))
                    {
                        if (tmpEntry.IsOverloaded)
                        {
                            analyser.AddMessage(expertIOMetaObj.ObjectGuid, 0, string.Format(Resources.M258BuildConfiguration.ConflictOnExpertIO, entryKey, tmpEntry.ListOfDevice), CompilerMessage.Error, CompilerMessageWhen.DuringAnyBuild);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Analyze the Expert Parameter
        /// </summary>
        /// <param name="expertIOMetaObj">expert IO metaobject</param>
        /// <param name="analyser">object to add error</param>
        private void AnalyseExpertParameters(IMetaObject expertIOMetaObj, IBuildMessageLogger analyser)
        {

            // Walks two levels below the expert I/O connector: its device children, then their
            // device children. For each pair it looks up the connector that links the child to its
            // parent.
            foreach (Guid devGuid in expertIOMetaObj.SubObjectGuids)
            {
                IMetaObject devMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(expertIOMetaObj.ProjectHandle, devGuid);
                if (devMetaObj != null && devMetaObj.Object as IDeviceObject != null)
                {
                    foreach (Guid metaDevGuid in devMetaObj.SubObjectGuids)
                    {
                        IMetaObject metaObj = SystemInstances.ObjectMgr.GetObjectToRead(expertIOMetaObj.ProjectHandle, metaDevGuid);
                        if (metaObj != null && metaObj.Object as IDeviceObject != null)
                        {
                            var device = metaObj.Object as IDeviceObject;
                            // The connector found between the parent device and this device is the
                            // one whose host parameters are checked; a null result skips the
                            // device.
                            var expertIOConnector = MxxxCommon.Tools.GetUsedConnector(devMetaObj.Object as IDeviceObject, device);
                            if (expertIOConnector != null)
                            {
                                foreach (IParameter parameter in expertIOConnector.HostParameterSet)
                                {

                                    // Only these four parameter IDs are validated; every other
                                    // host parameter is ignored.
                                    if (parameter.Id == Constants.HSCParameterID
                                        || parameter.Id == Constants.EncoderHWParameterId
                                        || parameter.Id == Constants.EncoderCountingParameterId
                                        || parameter.Id == Constants.EncoderScalingParameterId)
                                    {
                                        // Errors are reported against the grandchild device, not
                                        // the connector.
                                        AnalyseParameter(device, expertIOConnector, parameter, analyser);
                                    }

                                    
                                  
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks every non enumeration sub element of the parameter
        /// </summary>
        /// <param name="device">the device</param>
        /// <param name="connector">the connector that holds this parameter subset</param>
        /// <param name="param">the parameter subset </param>
        /// <param name="analyser">the build message logger</param>
        private void AnalyseParameter(IDeviceObject device, IConnector connector, IParameter param, IBuildMessageLogger analyser)
        {
            // Each non-enumeration sub element is validated on its own, so one parameter can give
            // several errors. Enumeration elements are never checked.
            foreach (IDataElement child in param.SubElements)
            {
                if (child.IsEnumeration == false)
                    GetAndCheckValue(device, connector, param, child, analyser);
                
            }
        }

        
        /// <summary>
        /// Returns false after logging the validation message. AnalyseParameter ignores the return
        /// value, so the logged message is the only effect.
        /// </summary>
        private bool GetAndCheckValue(IDeviceObject device, IConnector connector, IParameter param, IDataElement dataElem, IBuildMessageLogger analyser)
        {
            string message;
            // CustomParameterValidation fills message through the out parameter. That text becomes
            // the build error as it is.
            if (CustomParameterValidation.IsParameterValid(device, connector, param, dataElem, out message) == false)
            {
                //Add log message
                analyser.AddMessage(device.MetaObject.ObjectGuid, 0, message, CompilerMessage.Error, CompilerMessageWhen.DuringAnyBuild);
                return false;
            }
            return true;
        }



    }
}
