/*
 * Forbids certain run/stop alarm settings on the Expert IO connector when DM72F0 or DM72F1 modules
 * are present. Analyse reads two parameters from the Expert IO connector and the DM72F modules
 * from the device. It checks every module against both parameters through
 * IsUnauthorizedIOConfiguration. It then attaches every collected error to the Expert IO
 * connector.
 */
using System;
using System.Collections.Generic;
using System.Resources;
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
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.TaskConfig;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{95712AE9-B6C4-45b1-B505-C5092B7D710F}")]
    class RunStopAlarmRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
    {
        /// <summary>
        /// Returns true and fills errorMessage when the chosen enumeration value clashes with the
        /// module type. Otherwise it returns false and leaves errorMessage empty.
        /// </summary>
        private bool IsUnauthorizedIOConfiguration(IDeviceObject dm72FxModule, IParameter parameter, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Disabled modules and modules excluded from the build are never flagged, whatever the
            // parameter holds.
            if (!dm72FxModule.Disable && !Tools.IsExcludeFromBuild(dm72FxModule.MetaObject))
            {
                IModuleIdentification info = (dm72FxModule.DeviceIdentification as IModuleIdentification);
                // Example: on a DM72F0 module, an enumeration identifier containing "B0" is
                // rejected. The same identifier on a DM72F1 module is allowed, because that module
                // only rejects "B1".
                if ((info.ModuleId == "DM72F0" && parameter.EnumerationValue.Identifier.Contains("B0")) ||
                    (info.ModuleId == "DM72F1" && parameter.EnumerationValue.Identifier.Contains("B1")))
                {
                    errorMessage = string.Format(Resources.M258BuildConfiguration.UnauthorizedIOConfiguration, parameter.VisibleName,
                                                                                                               parameter.EnumerationValue.VisibleName,
                                                                                                               info.ModuleId);
                    return true;
                }
            }
            return false;
        }

        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject metaMyPLC = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(metaMyPLC))
                return;

            IExplicitConnector expertIOConnector = Tools.GetExpertIOConnector(metaMyPLC.Object as IDeviceObject);
            IParameter parameterDataLoss = expertIOConnector.HostParameterSet.GetParameter(0x3039);
            IParameter parameterParameterLoss = expertIOConnector.HostParameterSet.GetParameter(0x303a);
            // The same two parameters are checked against every module, so each module can add up
            // to two messages.
            IDeviceObject[] dm72FModules = Tools.GetDM72FModules(metaMyPLC.Object as IDeviceObject);

            List<string> listMessageError = new List<string>();
            string errorMessage;
            foreach (IDeviceObject dm72FxModule in dm72FModules)
            {
                if (IsUnauthorizedIOConfiguration(dm72FxModule, parameterDataLoss, out errorMessage))
                    listMessageError.Add(errorMessage);
                if (IsUnauthorizedIOConfiguration(dm72FxModule, parameterParameterLoss, out errorMessage))
                    listMessageError.Add(errorMessage);
            }

            // All messages go to the Expert IO connector, the object that holds the parameters,
            // not to the modules.
            foreach (string errorMess in listMessageError)
                analyser.AddMessage(expertIOConnector.MetaObject.ObjectGuid, 0, errorMess, CompilerMessage.Error, CompilerMessageWhen.Compile);
        }
    }
}
