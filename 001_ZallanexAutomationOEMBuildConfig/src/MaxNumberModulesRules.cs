/*
 * Reports an error when the device holds more modules than allowed. The counting and the limit
 * both come from Tools.IsExceededCountModuleMax, which fills in the counts and the module guid and
 * position to blame.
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
    [TypeGuid("{BA6CAA76-10E8-408b-9839-71E56B79C7C5}")]
    class MaxNumberModulesRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
    {
        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject metaPLC = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(metaPLC))
                return;

            Guid id_module = Guid.Empty;
            long nPosMessage = 0;

            int CountModuleMax = 0;
            int CountModuleFound = 0;

            // The four ref values start as zero or empty and are read only when the check returns
            // true.
            if (Tools.IsExceededCountModuleMax(metaPLC, ref CountModuleMax, ref CountModuleFound, ref id_module, ref nPosMessage))
            {
                // The message gets the found count first and the limit second, and it is attached
                // at the position the check reported.
                analyser.AddMessage(id_module, nPosMessage, string.Format(Resources.M258BuildConfiguration.CountModuleError,
                                                                            CountModuleFound.ToString(),
                                                                            CountModuleMax.ToString()),
                                                            CompilerMessage.Error,
                                                            CompilerMessageWhen.UnDefine);
            }
        }
    }
}
