// Stand-in for the host's API: the library repository (the <Library company= title= version=/>
// entries of a project file's <Catalogue>) and loading a library into an application, which adds
// a library reference object below it (written back as <LibraryReference name="..."/>).
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.LibManObject;

namespace _3S.CoDeSys.StandIn
{
    public class ManagedLibrary : IManagedLibrary
    {
        public ManagedLibrary(string company, string title, Version version)
        {
            Company = company;
            Title = title;
            Version = version;
        }

        public string Company { get; private set; }
        public string Title { get; private set; }
        public Version Version { get; private set; }

        public string DisplayName
        {
            get { return string.Format("{0}, {1} ({2})", Title, Version, Company); }
        }
    }

    [TypeGuid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}")]
    public class LibraryManager : IManagedLibraryManager
    {
        public static readonly List<ManagedLibrary> Installed = new List<ManagedLibrary>();

        public IManagedLibrary[] GetAllLibraries(bool bIncludeSystemLibraries)
        {
            return Installed.Where(l => bIncludeSystemLibraries || l.Company != "System").Cast<IManagedLibrary>().ToArray();
        }
    }

    public class LibraryLoader : ILibraryLoader
    {
        public void LoadLibrary(string stDisplayName, int nProjectHandle, Guid applicationGuid, bool bSystemLibrary)
        {
            if (!LibraryManager.Installed.Any(l => l.DisplayName == stDisplayName))
                throw new ArgumentException("No library " + stDisplayName + " is installed.");
            Services.ObjectManager.AddObject(nProjectHandle, applicationGuid, Guid.NewGuid(), new LibraryReference(), stDisplayName, -1);
        }
    }

    public class LibraryReference : ProjectObject
    {
    }
}
