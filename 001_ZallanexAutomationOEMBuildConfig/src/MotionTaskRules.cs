/*
 * Reports CANmotion devices whose sync cycle time is over the allowed limit. Analyse walks from
 * the device to its Zallanex CAN connectors and on to the CANmotion devices under them. For each
 * device it reads the cycle-time parameter on its Motion connector. Anything excluded from the
 * build is skipped at every level.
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


namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{ED872BCF-403C-4f2e-BE6E-5B0FE42C8D39}")]
    class MotionTaskRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
    {
        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject metaMyPLC = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(metaMyPLC))
                return;

            foreach (Guid guid1 in metaMyPLC.SubObjectGuids)
            {
                IMetaObject metaObject1 = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid1);
                IExplicitConnector busAdapter = metaObject1.Object as IExplicitConnector;
                // Needs the connector to take part in the build, to be an explicit connector and
                // to carry the Zallanex CAN interface.
                if (Tools.IsExcludeFromBuild(metaObject1) || busAdapter == null || busAdapter.Interface != "Common.CANbus.Zallanex")
                    continue;

                foreach (Guid guid2 in metaObject1.SubObjectGuids)
                {
                    IMetaObject metaObject2 = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid2);
                    IDeviceObject deviceObject = metaObject2.Object as IDeviceObject;
                    // Matches on the device name "CANmotion" exactly; other devices on the bus are
                    // ignored.
                    if (Tools.IsExcludeFromBuild(metaObject2) || deviceObject == null || deviceObject.DeviceInfo.Name != "CANmotion")
                        continue;

                    foreach (IConnector connector in deviceObject.Connectors)
                    {
                        if (connector.Interface != "Zallanex.CANbus.Motion")
                            continue;

                        IParameterSet parameterSet = connector.HostParameterSet;
                        IDataElement2 parameter = parameterSet.GetParameter(Constants.CanMotionSyncCycleTimeId) as IDataElement2;
                        int result;
                        // The TryParse result is ignored. Text that does not parse leaves result
                        // at 0, which is never above the limit.
                        int.TryParse(parameter.Value, out result);
                        // Example: a value of 25000 is above 20000 and gives an error at the
                        // parameter's own position. A value of 20000 passes.
                        if (result > 20000)
                            analyser.AddMessage(metaObject2.ObjectGuid, parameter.LanguageModelPositionId, string.Format(Resources.M258BuildConfiguration.CANmotionCyclePeriodeHighLimit, metaObject2.Name, Constants.CanMotionSyncCycleTimeMax.ToString()), CompilerMessage.Error, CompilerMessageWhen.UnDefine);
                    }
                }
            }
        }
    }
}
