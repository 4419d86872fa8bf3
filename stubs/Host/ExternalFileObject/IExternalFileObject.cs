// Stand-in for the host's API: an object that refers to a file outside the project, or holds it
// embedded.
using _3S.CoDeSys.Core.External;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.ExternalFileObject
{
    public interface IExternalFileObject : IObject
    {
        IFileReference FileReference { get; }
    }

    public interface IExternalFileObject3 : IExternalFileObject
    {
        void Initialize(string stFileName, ReferenceMode mode, AutoUpdateMode autoUpdateMode);
    }

    public interface IFolderObject : IObject
    {
    }

    public interface IEmbeddedFileObject : IObject
    {
    }
}
