using System;
using System.Collections.Generic;
using System.IO;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using Example;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Tests.Part001
{
    /// <summary>
    /// Opens a stand-in project of a controller "PLC" with one application and builds it as the
    /// example's build command does, with one rule created by its type GUID. The messages come back
    /// as "error|warning: object: text", those put on code after.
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
            try
            {
                var messages = new List<string>();
                var rule = (IBuildAnalyserRule)ComponentManager.Singleton.CreateInstance(new Guid(ruleGuid));
                BuildCommand.Build(project, new[] { rule }, messages.Add);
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
    }
}
