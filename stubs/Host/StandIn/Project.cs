// Stand-in for the host's API: an open project; Save writes it back in the stand-in's XML format.
using _3S.CoDeSys.Core;

namespace _3S.CoDeSys.StandIn
{
    public class Project : IProject
    {
        private readonly ProjectManager _manager;

        internal Project(ProjectManager manager, int handle, string path, bool primary)
        {
            _manager = manager;
            Handle = handle;
            Path = path;
            Primary = primary;
        }

        public int Handle { get; private set; }

        public string Path { get; set; }

        public bool Primary { get; private set; }

        public bool Save()
        {
            ProjectFileWriter.Write(Handle, Path);
            return true;
        }

        public void Close()
        {
            Services.ObjectManager.CloseProject(Handle);
            _manager.Closed(this);
        }
    }
}
