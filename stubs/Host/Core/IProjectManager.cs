// Stand-in for the host's API: the engine's open projects (Engine.Projects).
using System;

namespace _3S.CoDeSys.Core
{
    public delegate void PrimaryProjectSwitchedEventHandler(IProject oldProject, IProject newProject);

    public interface IProjectManager
    {
        event PrimaryProjectSwitchedEventHandler AfterPrimaryProjectSwitched;

        IProject PrimaryProject { get; }
        IProject[] Projects { get; }
        IProject OpenProject(string stPath, Guid[] attributes);
        IProject GetProjectByHandle(int nProjectHandle);
    }
}
