using System;
using System.Collections.Generic;
using System.IO;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Tests.Part001
{
    /// <summary>
    /// Opens a stand-in project of a controller "PLC" with one application and runs one build rule,
    /// created by its type GUID, on each application and its device as a build does. The messages
    /// come back as "error|warning: object: text", those put on code after.
    /// </summary>
    public static class BuildRun
    {
        public const string Mast = "<Task name='MAST' kind='Cyclic' priority='1'><Pou name='PLC_PRG'/></Task>";

        public static List<string> Run(string ruleGuid, string device, string tasks = Mast, string pous = "", string application = "Application")
        {
            return RunProject(ruleGuid, "<Project><Device name='PLC' type='4096' id='101A 0001' deviceName='M258'>" + device
                + "<PlcLogic name='Plc_Logic'><Application name='" + application + "'><TaskConfiguration name='Tasks'>" + tasks
                + "</TaskConfiguration>" + pous + "</Application></PlcLogic></Device></Project>");
        }

        public static List<string> RunProject(string ruleGuid, string projectXml)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, projectXml);
            IProject project = OpenAsPrimary(path);
            var messages = new List<string>();
            try
            {
                var rule = (IBuildAnalyserRule)ComponentManager.Singleton.CreateInstance(new Guid(ruleGuid));
                Services.LanguageModelManager.CodeMessages.Clear();
                foreach (Guid guid in SystemInstances.ObjectMgr.GetAllObjects(project.Handle))
                {
                    IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
                    if (meta.Object is IApplicationObject)
                        rule.Analyse(new Logger(project.Handle, DeviceOf(meta), guid, messages));
                }
                foreach (CodeMessage message in Services.LanguageModelManager.CodeMessages)
                    messages.Add((message.IsError ? "error: " : "warning: ") + message.Pou + ": " + message.Text);
                return messages;
            }
            finally
            {
                project.Close();
                File.Delete(path);
            }
        }

        /// <summary>Opens the project as the primary one (a build runs on it): projects left open are closed first.</summary>
        public static IProject OpenAsPrimary(string path)
        {
            foreach (IProject open in SystemInstances.Engine.Projects.Projects)
                open.Close();
            return SystemInstances.Engine.Projects.OpenProject(path, null);
        }

        private static Guid DeviceOf(IMetaObject meta)
        {
            while (!(meta.Object is IDeviceObject))
                meta = SystemInstances.ObjectMgr.GetObjectToRead(meta.ProjectHandle, meta.ParentObjectGuid);
            return meta.ObjectGuid;
        }

        private class Logger : IBuildMessageLogger
        {
            private readonly List<string> _messages;

            public Logger(int projectHandle, Guid device, Guid application, List<string> messages)
            {
                ProjectHandle = projectHandle;
                Device = device;
                Application = application;
                _messages = messages;
            }

            public int ProjectHandle { get; private set; }

            public Guid Device { get; private set; }

            public Guid Application { get; private set; }

            public void AddMessage(Guid objectGuid, long position, string message, CompilerMessage kind, CompilerMessageWhen when)
            {
                IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, objectGuid);
                _messages.Add((kind == CompilerMessage.Error ? "error: " : "warning: ") + (meta == null ? "-" : meta.Name) + ": " + message);
            }
        }
    }
}
