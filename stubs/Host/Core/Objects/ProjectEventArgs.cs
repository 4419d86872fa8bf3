// Stand-in for the host's API: events of the object manager about a whole project.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public class ProjectEventArgs : EventArgs
    {
        public ProjectEventArgs(int projectHandle) { ProjectHandle = projectHandle; }
        public int ProjectHandle { get; private set; }
    }

    public class ProjectSavingEventArgs : ProjectEventArgs
    {
        public ProjectSavingEventArgs(int projectHandle) : base(projectHandle) { }
    }

    public class ProjectClosingEventArgs : ProjectEventArgs
    {
        public ProjectClosingEventArgs(int projectHandle) : base(projectHandle) { }
    }

    public class ProjectClosedEventArgs : ProjectEventArgs
    {
        public ProjectClosedEventArgs(int projectHandle) : base(projectHandle) { }
    }

    public delegate void ProjectSavingEventHandler(object sender, ProjectSavingEventArgs e);

    public delegate void ProjectClosingEventHandler(object sender, ProjectClosingEventArgs e);

    public delegate void ProjectClosedEventHandler(object sender, ProjectClosedEventArgs e);
}
