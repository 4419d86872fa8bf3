// Stand-in for the host's API: reads and extracts project archives.
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace _3S.CoDeSys.ProjectArchive
{
    public interface IProjectArchiveItem
    {
        string Name { get; }
    }

    public interface IProjectArchiveService
    {
        void LoadArchiveFile(Stream archive, out string stOriginalProjectFilePath, out IEnumerable<IProjectArchiveItem> items, out IEnumerable<string> devices, out string stArchiveMainPath);

        DialogResult SelectArchiveContentsToExtract(IWin32Window owner, string stOriginalProjectFilePath, IEnumerable<IProjectArchiveItem> items, IEnumerable<string> devices, string stArchiveMainPath, ref string stProjectFilePath, ref IEnumerable<IProjectArchiveItem> itemsToExtract, ref IDictionary<string, string> deviceMapping);

        void ExtractArchiveFile(Stream archive, string stProjectFilePath, IEnumerable<IProjectArchiveItem> itemsToExtract, IDictionary<string, string> deviceMapping, IExtractProjectArchiveNotifyHandler notifyHandler);
    }
}
