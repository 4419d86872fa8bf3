// Stand-in for the host's API: the open projects and the open-project call.
using System;

namespace _3S.CoDeSys.Core
{
    public interface IProjectManager
    {
        IProject PrimaryProject { get; }

        IProject[] Projects { get; }

        /// <summary>Opens a project file; the stand-in reads its own XML format (see StandIn/ProjectFileReader.cs).</summary>
        IProject OpenProject(string path, Guid[] attributes);

        IProject GetProjectByHandle(int handle);
    }
}
