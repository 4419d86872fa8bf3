/*
 * Reports a build error when the application being built is not named exactly "Application".
 * Before checking the name, Analyse gives up silently if the device, the application, or the first
 * ancestor of the application that is not a PLC logic object is excluded from build.
 */
using System;
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using _3S.CoDeSys.Core.Components;
using Zallanex.Automation.OEM.M258Common;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{6F5FCA54-952B-426a-803B-544BDCB6AF72}")]
    class ApplicationNameRules : IBuildAnalyserRule
    {
        /// <summary>
        /// The != test is ordinal and case-sensitive, so "application" or "Application1" both
        /// produce the error.
        /// </summary>
        private const string applicationName = "Application";

        public void Analyse(IBuildMessageLogger analyser)
        {
            IObjectManager om = SystemInstances.ObjectMgr;
            if (Tools.IsExcludeFromBuild(om.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
            {
                return;
            }

            IMetaObject metaApplication = om.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(metaApplication))
            {
                return;
            }

            IMetaObject metaParent = om.GetObjectToRead(analyser.ProjectHandle, metaApplication.ParentObjectGuid);
            // Walks up through parent objects that are PLC logic objects and stops at the first
            // ancestor that is not one, or at null when the parent chain runs out.
            while (metaParent != null && metaParent.Object is IPlcLogicObject)
            {
                metaParent = om.GetObjectToRead(analyser.ProjectHandle, metaParent.ParentObjectGuid);
            }

            // The null check covers a walk that reached the top without finding such an ancestor;
            // in that case no exclusion applies.
            if (metaParent != null && Tools.IsExcludeFromBuild(metaParent))
            {
                return;
            }

            IMetaObject metaApp = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);

            if (metaApplication.Name != applicationName)
            {
                string serror = string.Format(M258BuildConfiguration.AppMustHaveName, metaApplication.Name);
                analyser.AddMessage(analyser.Application, 0, serror, CompilerMessage.Error, CompilerMessageWhen.Build);
            }
        }
    }
}
