// Stand-in for the host's API: a file that a project object refers to.
namespace _3S.CoDeSys.Core.External
{
    public enum ReferenceMode { Linked, Embedded }

    public enum AutoUpdateMode { Never, OnSave, Prompt }

    public interface IFileReference
    {
        string RelativePath { get; }
        string FileId { get; }
        AutoUpdateMode AutoUpdateMode { get; set; }
        bool Embedded { get; set; }
        /// <summary>The file's bytes (embedded copy, else the linked file).</summary>
        byte[] GetPhysicalData();
        /// <summary>Takes a copy of the file as it is now.</summary>
        void Freeze();
    }
}
