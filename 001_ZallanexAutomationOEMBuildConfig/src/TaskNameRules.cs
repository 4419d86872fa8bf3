/*
 * Requires the application's task configuration to contain a cyclic or freewheeling task named
 * MAST. Analyse returns early when the device, the application or the first ancestor above the PLC
 * logic chain is excluded from the build. It passes the first included task configuration to
 * AnalyzeTask, which adds an error when no matching task exists.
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
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.TaskConfig;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
	[TypeGuid("{5BA19828-14F0-48d4-83F7-775A8CA5E0B1}")]
	class TaskNameRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
	{
        /// <summary>
        /// Compared with Equals, so the match is case-sensitive: "Mast" does not count.
        /// </summary>
        const string taskName = "MAST";

		public void Analyse(IBuildMessageLogger analyser)
		{
            IObjectManager obmgr = SystemInstances.ObjectMgr;
            if (Tools.IsExcludeFromBuild(obmgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
                return;

            IMetaObject metaApplication = obmgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(metaApplication))
                return;

			IMetaObject metaObj = obmgr.GetObjectToRead(analyser.ProjectHandle, metaApplication.ParentObjectGuid);
			// Climbs past every PLC logic object above the application; metaObj ends on the first
			// other ancestor, or null.
			while (metaObj != null && metaObj.Object is IPlcLogicObject)
			{
				metaObj = obmgr.GetObjectToRead(analyser.ProjectHandle, metaObj.ParentObjectGuid);
			}
            // Only an ancestor that exists and is excluded stops the check; a null ancestor lets
            // it go on.
            if (metaObj != null && Tools.IsExcludeFromBuild(metaObj))
                return;

            foreach (Guid guid in metaApplication.SubObjectGuids)
            {
                IMetaObject taskMetaObj = obmgr.GetObjectToRead(analyser.ProjectHandle, guid);
                if (taskMetaObj.Object is ITaskConfigObject && !Tools.IsExcludeFromBuild(taskMetaObj))
                {
                    AnalyzeTask(taskMetaObj, analyser);
                    // Only the first included task configuration is checked; any later one is
                    // ignored.
                    break;
                }
            }
        }

        /// <summary>
        /// Looks for a cyclic or freewheeling task named MAST among the configuration's children
        /// and reports an error on the configuration when none is found.
        /// </summary>
        private void AnalyzeTask(IMetaObject taskMetaObj, IBuildMessageLogger analyser)
        {
            ITaskObject task = null;
            foreach (Guid guid in taskMetaObj.SubObjectGuids)
            {
                IMetaObject metaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                task = (metaObj.Object as ITaskObject);
                if (task != null)
                {
                    // Interrupt and other task kinds never satisfy the rule, even when named MAST.
                    if ((task.KindOf).Equals(KindOfTask.Cyclic) || (task.KindOf).Equals(KindOfTask.Freewheeling))
                    {
                        if (task.Name.Equals(taskName))
                        {
                            break;
                        }
                    }
                }
                // Clears task after every child that is not a match, so only the break above
                // leaves it set. Example: a freewheeling "MAST" stops the loop, while an interrupt
                // "MAST" is cleared here.
                task = null;
            }

            if (task == null)
            {
                string message = string.Format(Resources.M258BuildConfiguration.TaskMustHaveName, taskName);
                analyser.AddMessage(taskMetaObj.ObjectGuid, 0, message, CompilerMessage.Error, CompilerMessageWhen.Compile);
            }
        }
	}
}
