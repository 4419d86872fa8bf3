// Stand-in for the host's API: the libraries installed in the library repository, and loading one
// into an application's library manager.
using System;

namespace _3S.CoDeSys.LibManObject
{
    public interface IManagedLibrary
    {
        string Company { get; }
        string Title { get; }
        Version Version { get; }
        string DisplayName { get; }
    }

    public interface IManagedLibraryManager
    {
        IManagedLibrary[] GetAllLibraries(bool bIncludeSystemLibraries);
    }

    public interface ILibraryLoader
    {
        void LoadLibrary(string stDisplayName, int nProjectHandle, Guid applicationGuid, bool bSystemLibrary);
    }
}
