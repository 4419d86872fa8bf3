/*
 * Validates, at build time, the I/O sizes of certain devices under the controller's Ethernet
 * connector. It walks the device's sub-objects, keeps non-excluded connectors whose interface is
 * "Common.Ethernet", and under them keeps non-excluded device objects whose identification id is
 * "0000 0002" and type is 120. For each such device, parameter 0 of its first connector's host
 * parameter set must lie in 150 to 189 and parameter 1 in 100 to 149. Values outside those ranges
 * produce a compile error at the parameter's position.
 */
using System;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Objects;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [_3S.CoDeSys.Core.Components.TypeGuid("{AFB5A7A2-B6B3-4076-9492-1FB3DA3519D0}")]
    class EthernetIPRules : IBuildAnalyserRule
    {
        #region IBuildAnalyserRule Members

        /// <summary>
        /// Returns without any messages when the device itself is excluded from build.
        /// </summary>
        public void Analyse(IBuildMessageLogger analyser)
        {
            //Check if Device is used in build
            if (Tools.IsExcludeFromBuild(SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
            {
                return;
            }

            //Browse deviceObject
            foreach (Guid iConnectorGuid in SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device).SubObjectGuids)
            {
                IMetaObject iConnector = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, iConnectorGuid);
                // Sub-objects that are not connectors are skipped, and so are excluded connectors.
                if (iConnector.Object is IConnector)
                {
                    if (((iConnector.Object as IConnector).Interface.Equals("Common.Ethernet")) && (!Tools.IsExcludeFromBuild(iConnector)))
                    {
                        foreach (Guid iDeviceObjectIpGuid in iConnector.SubObjectGuids)
                        {
                            IMetaObject iDeviceObjectIp = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, iDeviceObjectIpGuid);
                            if (iDeviceObjectIp.Object is IDeviceObject)
                            {
                                if (((iDeviceObjectIp.Object as IDeviceObject).DeviceIdentification.Id.Equals("0000 0002")) &&
                                    ((iDeviceObjectIp.Object as IDeviceObject).DeviceIdentification.Type == 120) &&
                                    (!Tools.IsExcludeFromBuild(iDeviceObjectIp)))
                                {
                                    IDeviceObject deviceObject = iDeviceObjectIp.Object as IDeviceObject;
                                    // Only the first connector's host parameter set is read.
                                    IParameterSet parameterset = deviceObject.Connectors[0].HostParameterSet;

                                    IParameter paraOutputSizeInBits = parameterset.GetParameter(0);
                                    int outputSizeInBits;
                                    // A value that doesn't parse leaves outputSizeInBits at 0,
                                    // which is below the lower bound and so is reported. For
                                    // example, "160" passes and "190" fails.
                                    int.TryParse(paraOutputSizeInBits.Value, out outputSizeInBits);
                                    if ((150 > outputSizeInBits) || (189 < outputSizeInBits))
                                    {
                                        // The message is attached to the device object and
                                        // positioned at the parameter through its language model
                                        // position id.
                                        analyser.AddMessage(iDeviceObjectIpGuid,
                                                            (paraOutputSizeInBits as IDataElement2).LanguageModelPositionId,
                                                            string.Format(M258BuildConfiguration.EthernetOutputRangeError, 150.ToString(), 189),
                                                            CompilerMessage.Error,
                                                            CompilerMessageWhen.OnCompile);
                                    }

                                    IParameter paraInputSizeInBits = parameterset.GetParameter(1);
                                    int inputSizeInBits;
                                    int.TryParse(paraInputSizeInBits.Value, out inputSizeInBits);
                                    // Same check for the input size, with inclusive bounds, so 149
                                    // passes and 150 fails; an unparseable value becomes 0 and is
                                    // reported.
                                    if ((100 > inputSizeInBits) || (149 < inputSizeInBits))
                                    {
                                        analyser.AddMessage(iDeviceObjectIpGuid,
                                                            (paraInputSizeInBits as IDataElement2).LanguageModelPositionId,
                                                            string.Format(M258BuildConfiguration.EthernetInputRangeError, 100.ToString(), 149),
                                                            CompilerMessage.Error,
                                                            CompilerMessageWhen.OnCompile);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
