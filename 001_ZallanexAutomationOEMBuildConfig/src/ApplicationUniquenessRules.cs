/*
 * Reports an application nested inside another application and, otherwise, more than one
 * application on the same device. Analyse checks that the device and the active application take
 * part in the build. It then climbs the parent chain from the application, stopping at the first
 * application it meets. If it meets none, it hands the first ancestor outside that chain to
 * AnalyzeApplicationUniqueness, which counts applications among that ancestor's children.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.LanguageModel;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.M258Common;
using _3S.CoDeSys.Core;
using PlcDevice = _3S.CoDeSys.PlcLogicObject;
using CoreNamespace = _3S.CoDeSys.Core;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
	[TypeGuid("{BC4C5077-C08E-4144-8C92-A6980FFCB03F}")]
	class ApplicationUniquenessRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
	{
		public void Analyse(IBuildMessageLogger analyser)
		{
            IObjectManager obmgr = SystemInstances.ObjectMgr;
            // A device excluded from the build is not analysed at all, so no uniqueness messages
            // are produced for it.
            if (Tools.IsExcludeFromBuild(obmgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
                return;

            IMetaObject metaApplication = obmgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
			if (Tools.IsExcludeFromBuild(metaApplication))
				return;

			// Starts from the application's parent, so the application itself never counts as its
			// own enclosing application.
			IMetaObject metaObj = obmgr.GetObjectToRead(analyser.ProjectHandle, metaApplication.ParentObjectGuid);
			while (metaObj != null && metaObj is IPlcLogicObject)
			{
				if (metaObj is IApplicationObject)
				{
					string message = string.Format(Resources.M258BuildConfiguration.AppUniqueness, metaObj.Name);
					// The message is attached to the enclosing application, and the method returns
					// at once, so the sibling count below is skipped.
					analyser.AddMessage(metaObj.ObjectGuid, 0, message, CompilerMessage.Error, CompilerMessageWhen.Compile);
					return;
				}
				metaObj = obmgr.GetObjectToRead(analyser.ProjectHandle, metaObj.ParentObjectGuid);
			}

            // After the loop metaObj is the first ancestor that stopped the climb, or null when
            // the chain ran out.
            if (metaObj != null && !Tools.IsExcludeFromBuild(metaObj))
            {
                AnalyzeApplicationUniqueness(metaObj, analyser);
            }
		}

        /// <summary>
        /// Returns the number of applications found under metaObj, nested ones included, and adds
        /// one error for the application that pushes the total past one.
        /// </summary>
        private int AnalyzeApplicationUniqueness(IMetaObject metaObj, IBuildMessageLogger analyser)
        {
            int applicationCount = 0;
            foreach (Guid guid in metaObj.SubObjectGuids)
            {
                IMetaObject innerMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                if (innerMetaObj.Object is IApplicationObject)
                {
                    applicationCount++;
                    // Nested applications add to the same running total, so an application holding
                    // a child application already reaches 2.
                    applicationCount += AnalyzeApplicationUniqueness(innerMetaObj, analyser);
                    // Example: two sibling applications A and B give a count of 1 after A and 2
                    // after B, so B gets the error and the scan stops there.
                    if (applicationCount > 1)
                    {
                        string message = string.Format(Resources.M258BuildConfiguration.AppUniqueness, innerMetaObj.Name);
                        analyser.AddMessage(guid, 0, message, CompilerMessage.Error, CompilerMessageWhen.Compile);
                        return applicationCount;
                    }
                }
            }

            return applicationCount;
        }
	}
}
