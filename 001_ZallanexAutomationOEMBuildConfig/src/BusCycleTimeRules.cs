/*
 * Reads the project's PLC device, converts it through BusCycleTimeInspector into a device model
 * and checks that model. When Analyse returns false, the rule logs the inspector's LastError as a
 * build error on the application.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.PlcLogicObject;
using Zallanex.Automation.OEM.MxxxCommon;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.BusCycleTime;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{CFB7E255-6E0C-438b-BA26-A1CA1406863A}")]
    class BusCycleTimeRules : IBuildAnalyserRule
    {   
        void IBuildAnalyserRule.Analyse(IBuildMessageLogger analyser)
        {

            IMetaObject metaObjDev = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);

            IToXManagerDevice device = BusCycleTimeInspector.CreateToXManagerDeviceFromPLC(metaObjDev);

            if(BusCycleTimeInspector.Analyse(device) == false)
            {
                // LastError is read right after the failed Analyse call. The message goes to the
                // application object, not the device, and is raised on any build.
                analyser.AddMessage(analyser.Application, 0, BusCycleTimeInspector.LastError, CompilerMessage.Error, CompilerMessageWhen.DuringAnyBuild);
            }            
        }
    }
}
