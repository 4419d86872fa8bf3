// Stand-in for the host's API: the host's project archive commands. An archive here is a zip file
// holding the project file.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.StandIn.Commands
{
    /// <summary>Saves the primary project into an archive (argument: archive path; asked for in a file dialog).</summary>
    [TypeGuid("{8184767E-1AE4-4071-A04D-A7E9D5A678F1}")]
    public class SaveProjectArchiveCommand : StandardCommand
    {
        public override string Name { get { return "Save/Send Archive"; } }

        public override bool Enabled { get { return Primary.Project != null; } }

        public override string[] CreateBatchArguments()
        {
            string name = Path.ChangeExtension(Path.GetFileName(Primary.Required.Path), "projectarchive");
            using (var dialog = new SaveFileDialog { Filter = "Project archives|*.projectarchive", FileName = name })
            {
                string file = FileDialogs.Ask(dialog);
                return file == null ? null : new[] { file };
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            Project project = Primary.Required;
            string copy = Path.GetTempFileName();
            try
            {
                ProjectFileWriter.Write(project.Handle, copy);
                if (File.Exists(arguments[0]))
                    File.Delete(arguments[0]);
                using (ZipArchive archive = ZipFile.Open(arguments[0], ZipArchiveMode.Create))
                    archive.CreateEntryFromFile(copy, Path.GetFileName(project.Path));
            }
            finally
            {
                File.Delete(copy);
            }
        }
    }

    /// <summary>Extracts the project of an archive into the archive's folder and opens it (argument: archive path).</summary>
    [TypeGuid("{82CFEC92-88B8-4c43-803D-839D2905E589}")]
    public class ExtractProjectArchiveCommand : StandardCommand
    {
        public override string Name { get { return "Extract Archive"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            string path;
            using (ZipArchive archive = ZipFile.OpenRead(arguments[0]))
            {
                ZipArchiveEntry entry = archive.Entries.FirstOrDefault(e => e.Name.EndsWith(".project"));
                if (entry == null)
                    throw new IOException("The archive holds no project: " + arguments[0]);
                path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(arguments[0])), entry.Name);
                entry.ExtractToFile(path, true);
            }
            new OpenProjectCommand().ExecuteBatch(new[] { path });
        }
    }
}
