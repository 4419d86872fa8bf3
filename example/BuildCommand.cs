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

namespace Example
{
    /// <summary>
    /// build PROJECT: runs the build checks as the host does on a build. Every IBuildAnalyserRule
    /// plug-in is created once through the component manager; for each application of the project
    /// and the device it belongs to, each rule's Analyse is called with a logger that prints each
    /// message with its severity, object and text. Messages the checks put on code follow. Exits 1
    /// when there are errors.
    /// </summary>
    public static class BuildCommand
    {
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length != 1)
            {
                output.WriteLine("usage: build PROJECT");
                return 2;
            }
            IProject project = SystemInstances.Engine.Projects.OpenProject(args[0], null);
            try
            {
                var rules = new List<IBuildAnalyserRule>();
                foreach (Guid guid in ComponentManager.Singleton.FindTypeGuids(typeof(IBuildAnalyserRule)))
                    rules.Add((IBuildAnalyserRule)ComponentManager.Singleton.CreateInstance(guid));
                return Build(project, rules, output.WriteLine) > 0 ? 1 : 0;
            }
            finally
            {
                project.Close();
            }
        }

        /// <summary>
        /// Runs the rules on every application of the project, reporting each message as
        /// "severity: object: text"; returns the number of errors.
        /// </summary>
        public static int Build(IProject project, IEnumerable<IBuildAnalyserRule> rules, Action<string> report)
        {
            Services.LanguageModelManager.CodeMessages.Clear();
            int errors = 0;
            foreach (Guid application in SystemInstances.ObjectMgr.GetAllObjects(project.Handle))
            {
                IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, application);
                if (!(meta.Object is IApplicationObject))
                    continue;
                var logger = new Logger(project.Handle, DeviceOf(meta), application, report);
                foreach (IBuildAnalyserRule rule in rules)
                {
                    try
                    {
                        rule.Analyse(logger);
                    }
                    catch (Exception e)
                    {
                        logger.AddMessage(application, 0, rule.GetType().Name + " failed: " + e.Message, CompilerMessage.Error, CompilerMessageWhen.Build);
                    }
                }
                errors += logger.Errors;
            }
            foreach (CodeMessage message in Services.LanguageModelManager.CodeMessages)
            {
                report((message.IsError ? "error: " : "warning: ") + message.Pou + ": " + message.Text);
                if (message.IsError)
                    errors++;
            }
            return errors;
        }

        /// <summary>The device an application belongs to: the first device above it.</summary>
        private static Guid DeviceOf(IMetaObject application)
        {
            for (IMetaObject meta = application; meta != null; meta = SystemInstances.ObjectMgr.GetObjectToRead(meta.ProjectHandle, meta.ParentObjectGuid))
                if (meta.Object is IDeviceObject)
                    return meta.ObjectGuid;
            return Guid.Empty;
        }

        private class Logger : IBuildMessageLogger
        {
            private readonly Action<string> _report;

            public Logger(int projectHandle, Guid device, Guid application, Action<string> report)
            {
                ProjectHandle = projectHandle;
                Device = device;
                Application = application;
                _report = report;
            }

            public int ProjectHandle { get; private set; }

            public Guid Device { get; private set; }

            public Guid Application { get; private set; }

            public int Errors { get; private set; }

            public void AddMessage(Guid objectGuid, long position, string message, CompilerMessage kind, CompilerMessageWhen when)
            {
                IMetaObject meta = objectGuid == Guid.Empty ? null : SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, objectGuid);
                _report((kind == CompilerMessage.Error ? "error: " : "warning: ") + (meta == null ? "-" : meta.Name) + ": " + message);
                if (kind == CompilerMessage.Error)
                    Errors++;
            }
        }
    }
}
