/*
 * Turns power-consumption findings for the TM5 module into build messages. Analyse finds the first
 * TM5 device two levels below the PLC and parses it into supply consumptions. It then runs the
 * analyses over them. Device messages become errors on the object each names, and messages of the
 * esm type become warnings attached to the application.
 */
using System;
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
using PowerConsumption = Zallanex.Automation.OEM.M258PowerConsumption;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{57C67D3E-DA4C-4bac-ACF7-3762A767D5D4}")]
    class PowerConsumptionRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
    {
        public void Analyse(IBuildMessageLogger analyser)
        {
            PowerConsumption.M258PowerConsumptionClass power = new PowerConsumption.M258PowerConsumptionClass();

            IMetaObject metaMyPLC = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            IDeviceObject deviceObject;
            // The bool result is not checked; when no TM5 device is found, deviceObject stays null
            // and is still passed on.
            GetDeviceFromMeta(metaMyPLC, out deviceObject);

            PowerConsumption.SupplyConsumptions supplyConsumptions = power.ParseDeviceObject(deviceObject);
            PowerConsumption.Analyses analyses = new PowerConsumption.Analyses();
            // Message kind decides severity below: deviceMessage entries are errors and esmMessage
            // entries are warnings.
            PowerConsumption.Messages messages = analyses.GetMessages(supplyConsumptions);
            foreach (PowerConsumption.Message message in messages.GetMessages(PowerConsumption.MessageType.deviceMessage))
            {
                analyser.AddMessage(message.ObjectGuid, 0, message.GetMessage(), CompilerMessage.Error, CompilerMessageWhen.Compile);
            }
            foreach (PowerConsumption.Message message in messages.GetMessages(PowerConsumption.MessageType.esmMessage))
            {
                // These warnings carry no object of their own, so they are attached to the
                // application guid.
                analyser.AddMessage(analyser.Application, 0, message.GetMessage(), CompilerMessage.Warning, CompilerMessageWhen.Compile);
            }
        }

        /// <summary>
        /// Searches the children of each child of the PLC, in order, and returns the first device
        /// whose order number is exactly "TM5". Returns false with a null device when none matches.
        /// </summary>
        private bool GetDeviceFromMeta(IMetaObject metaMyPLC, out IDeviceObject deviceObject)
        {
            deviceObject = null;
            foreach (Guid guid in metaMyPLC.SubObjectGuids)
            {
                IMetaObject metaModuleConnector = SystemInstances.ObjectMgr.GetObjectToRead(metaMyPLC.ProjectHandle, guid);

                foreach (Guid guid1 in metaModuleConnector.SubObjectGuids)
                {
                    IMetaObject metaModuleDevice = SystemInstances.ObjectMgr.GetObjectToRead(metaModuleConnector.ProjectHandle, guid1);
                    IDeviceObject deviceModule = metaModuleDevice.Object as IDeviceObject;
                    if (deviceModule != null && deviceModule.DeviceInfo.OrderNumber == "TM5")
                    {
                        deviceObject = deviceModule;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
