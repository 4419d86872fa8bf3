// Stand-in for the host's API: reads entries of a zip file (a project file is one), through
// System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace _3S.CoDeSys.Compression.Zip
{
    public class ZipEntry
    {
        internal ZipEntry(ZipArchiveEntry entry) { Entry = entry; }
        internal ZipArchiveEntry Entry { get; private set; }
    }

    public class ZipFile
    {
        private readonly ZipArchive archive;

        public ZipFile(string stPath)
        {
            archive = new ZipArchive(File.OpenRead(stPath), ZipArchiveMode.Read);
        }

        /// <summary>The entry of this name (case ignored), or null.</summary>
        public ZipEntry GetEntry(string stName)
        {
            foreach (ZipArchiveEntry entry in archive.Entries)
                if (string.Equals(entry.FullName, stName, System.StringComparison.OrdinalIgnoreCase))
                    return new ZipEntry(entry);
            return null;
        }

        public Stream GetInputStream(ZipEntry entry)
        {
            return entry.Entry.Open();
        }

        public void Close()
        {
            archive.Dispose();
        }
    }
}
