// Stand-in for the host's API: reads and extracts the stand-in's project archives (a zip file
// holding the project file, see Commands/ArchiveCommands.cs). The host lets the user choose what
// to extract in a dialog; here every item is taken, into the folder of the archive.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.ProjectArchive;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{F23B52AD-F5EC-4785-BC13-F1FB7F998DB5}")]
    public class ProjectArchiveService : IProjectArchiveService
    {
        public void LoadArchiveFile(Stream archive, out string stOriginalProjectFilePath, out IEnumerable<IProjectArchiveItem> items, out IEnumerable<string> devices, out string stArchiveMainPath)
        {
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Read, true))
                items = zip.Entries.Select(e => (IProjectArchiveItem)new Item(e.FullName)).ToList();
            Item project = items.Cast<Item>().FirstOrDefault(i => i.Name.EndsWith(".project"));
            if (project == null)
                throw new IOException("The archive holds no project.");
            stOriginalProjectFilePath = project.Name;
            stArchiveMainPath = archive is FileStream ? Path.GetDirectoryName(((FileStream)archive).Name) : "";
            devices = new string[0];
        }

        /// <summary>
        /// The host asks the user here in a dialog, which can be cancelled; this stub shows nothing
        /// and ignores owner. It always returns OK, keeps every item and maps no devices. The
        /// project file goes into stArchiveMainPath under its original file name. When the archive
        /// stream was not a FileStream, LoadArchiveFile set stArchiveMainPath to an empty string,
        /// so that path is just the bare file name.
        /// </summary>
        public DialogResult SelectArchiveContentsToExtract(IWin32Window owner, string stOriginalProjectFilePath, IEnumerable<IProjectArchiveItem> items, IEnumerable<string> devices, string stArchiveMainPath, ref string stProjectFilePath, ref IEnumerable<IProjectArchiveItem> itemsToExtract, ref IDictionary<string, string> deviceMapping)
        {
            stProjectFilePath = Path.Combine(stArchiveMainPath, Path.GetFileName(stOriginalProjectFilePath));
            itemsToExtract = items;
            deviceMapping = new Dictionary<string, string>();
            return DialogResult.OK;
        }

        public void ExtractArchiveFile(Stream archive, string stProjectFilePath, IEnumerable<IProjectArchiveItem> itemsToExtract, IDictionary<string, string> deviceMapping, IExtractProjectArchiveNotifyHandler notifyHandler)
        {
            using (var zip = new ZipArchive(archive, ZipArchiveMode.Read, true))
            {
                foreach (IProjectArchiveItem item in itemsToExtract)
                {
                    ZipArchiveEntry entry = zip.GetEntry(item.Name);
                    string target = item.Name.EndsWith(".project") ? stProjectFilePath : Path.Combine(Path.GetDirectoryName(stProjectFilePath), item.Name);
                    if (entry == null)
                    {
                        if (notifyHandler.PromptError(item.Name, "not in the archive") == PromptErrorResult.Cancel)
                            return;
                        continue;
                    }
                    if (File.Exists(target))
                    {
                        PromptOverwriteResult answer = notifyHandler.PromptOverwrite(target, null);
                        if (answer == PromptOverwriteResult.Cancel)
                            return;
                        if (answer == PromptOverwriteResult.No)
                            continue;
                    }
                    entry.ExtractToFile(target, true);
                }
            }
        }

        private class Item : IProjectArchiveItem
        {
            public Item(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }
}
