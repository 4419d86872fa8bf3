// Stand-in for the host's API: the host's project file commands (open, new, close, save, save as,
// recent projects), working on the stand-in's project files.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.StandIn.Commands
{
    internal static class Primary
    {
        public static readonly Guid[] Attributes = { ProjectAttributes.Primary, ProjectAttributes.ProvidesLanguageModel };

        public static Project Project
        {
            get { return (Project)Services.Engine.ProjectManager.PrimaryProject; }
        }

        public static Project Required
        {
            get
            {
                if (Project == null)
                    throw new InvalidOperationException("No project is open.");
                return Project;
            }
        }
    }

    /// <summary>Opens a project file (arguments: path [, converter]) as the primary project; the one open before is closed.</summary>
    [TypeGuid("{9D09E965-6254-46fd-9C21-B27FD2E97B52}")]
    public class OpenProjectCommand : StandardCommand
    {
        public override string Name { get { return "Open Project"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            if (arguments.Length > 1)
                throw new IOException("The stand-in converts no projects of other formats: " + arguments[0]);
            new CloseProjectCommand().ExecuteBatch(new string[0]);
            Services.Engine.ProjectManager.OpenProject(arguments[0], Primary.Attributes);
        }
    }

    /// <summary>Creates a new empty project (arguments: template, file name, folder); it is written with the .project extension.</summary>
    [TypeGuid("{142063ff-039a-46ff-afd8-16c0c4afaacd}")]
    public class NewProjectCommand : StandardCommand
    {
        public override string Name { get { return "New Project"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            new CloseProjectCommand().ExecuteBatch(new string[0]);
            string path = Path.Combine(arguments[2], Path.ChangeExtension(arguments[1], "project"));
            Services.Engine.ProjectManager.CreateProject(path, Primary.Attributes);
        }
    }

    /// <summary>Closes the primary project; a changed project is saved first if the user says so.</summary>
    [TypeGuid("{7b7d5056-5cd3-4132-9e49-d64781bf4a7c}")]
    public class CloseProjectCommand : StandardCommand
    {
        public override string Name { get { return "Close Project"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            Project project = Primary.Project;
            if (project == null)
                return;
            if (project.Dirty && !project.HasAttribute(ProjectAttributes.ReadOnly))
            {
                PromptResult answer = Services.Engine.MessageService.Prompt(
                    "Save the changes to " + Path.GetFileName(project.Path) + "?", PromptChoice.YesNoCancel, PromptResult.Yes);
                if (answer == PromptResult.Cancel)
                    throw new CancelledByUserException();
                if (answer == PromptResult.Yes)
                    project.Save();
            }
            project.Close();
        }
    }

    [TypeGuid("{0e1415d3-e28c-46ec-93b1-10a1d470f9df}")]
    public class SaveProjectCommand : StandardCommand
    {
        public override string Name { get { return "Save Project"; } }

        public override bool Enabled { get { return Primary.Project != null; } }

        public override void ExecuteBatch(string[] arguments)
        {
            if (!Primary.Required.Save())
                throw new IOException("The project is read-only.");
        }
    }

    /// <summary>Saves the primary project under a new path (argument: path; asked for in a file dialog).</summary>
    [TypeGuid("{6d0d9cc5-67a2-46fd-9d29-fdfa326321e5}")]
    public class SaveProjectAsCommand : StandardCommand
    {
        public override string Name { get { return "Save Project As"; } }

        public override bool Enabled { get { return Primary.Project != null; } }

        public override string[] CreateBatchArguments()
        {
            using (var dialog = new SaveFileDialog { Filter = "Projects|*.project", FileName = Path.GetFileName(Primary.Required.Path) })
            {
                string file = FileDialogs.Ask(dialog);
                return file == null ? null : new[] { file };
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            Project project = Primary.Required;
            project.Path = arguments[0];
            project.Save();
            Services.Engine.ProjectManager.Remember(arguments[0]);
        }
    }

    /// <summary>The projects opened last, as menu entries "1 path", newest first.</summary>
    [TypeGuid("{6CD635DE-B047-4402-8EF2-973AA9C415DF}")]
    public class RecentProjectsCommand : StandardCommand, IListCommand
    {
        public override string Name { get { return "Recent Projects"; } }

        public string[] Subcommands
        {
            get { return Services.Engine.ProjectManager.RecentProjects.Select((p, i) => (i + 1) + " " + p).ToArray(); }
        }

        /// <summary>Opens the entry of this number (argument: "1", "2", ...).</summary>
        public override void ExecuteBatch(string[] arguments)
        {
            string path = Services.Engine.ProjectManager.RecentProjects[int.Parse(arguments[0]) - 1];
            new OpenProjectCommand().ExecuteBatch(new[] { path });
        }
    }
}
