/*
 * Reports tasks in the application's task configuration that share a priority. Nothing is checked
 * when the device or the application is excluded from build, or when no task configuration is
 * found. Tasks are visited in sub-object order. The first task with a given priority is kept, and
 * each later one gets an error that names both tasks and the priority.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using _3S.CoDeSys.TaskConfig;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    //Guid : {557E1A87-3EDE-4372-93C2-ACB4DBD73C1E}
    [TypeGuid("{557E1A87-3EDE-4372-93C2-ACB4DBD73C1E}")]
    class TaskPriorityRules : IBuildAnalyserRule
    {
        /// <summary>
        /// Returns false when either the device or the application is excluded, and the rule then
        /// does nothing.
        /// </summary>
        private bool CheckIfBuildAvailable(IBuildMessageLogger analyser)
        {
            //Get device
            IMetaObject metaObjDevice = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(metaObjDevice)) return false;

            //Get Application Metaobject
            IMetaObject applicationMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(applicationMetaObj)) return false;

            return true;
        }

        public void Analyse(IBuildMessageLogger analyser)
        {
            if(CheckIfBuildAvailable(analyser) == false)
            {
                return;
            }
            IMetaObject applicationMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            IMetaObjectStub taskConfigStub = Tools.GetTaskConfigObject(applicationMetaObj);
            if (taskConfigStub != null)
            {
                // Maps each priority seen so far to the first task that used it.
                Dictionary<int, Guid> taskpriorities = new Dictionary<int, Guid>();
                foreach (Guid taskGuid in taskConfigStub.SubObjectGuids)
                {
                    IMetaObject activeObject = SystemInstances.ObjectMgr.GetObjectToRead(applicationMetaObj.ProjectHandle, taskGuid);
                    ITaskObject taskobject = activeObject.Object as ITaskObject;
                    if (taskobject != null)
                    {
                        // The priority is stored as text and parsed here; int.Parse throws on text
                        // that is not a whole number.
                        int priority = int.Parse(taskobject.Priority);
                        // For example, three tasks with priority 5 give two errors. Each error is
                        // on the later task and names the first one.
                        if (!taskpriorities.ContainsKey(priority))
                        {
                            taskpriorities.Add(priority, taskobject.MetaObject.ObjectGuid);
                        }
                        else
                        {
                            string message = String.Format(Resources.M258BuildConfiguration.TaskWithExistingPriorityError,
                                SystemInstances.ObjectMgr.GetObjectToRead(applicationMetaObj.ProjectHandle, taskpriorities[priority]).Name, taskobject.Name, priority);
                            analyser.AddMessage(taskobject.MetaObject.ObjectGuid, 0, message, CompilerMessage.Error, CompilerMessageWhen.DuringAnyBuild);
                        }

                    }
                }
            }
        }
    }
}
