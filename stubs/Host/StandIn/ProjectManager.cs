// Stand-in for the host's API: opens project files of the stand-in's XML format and keeps them open.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;

namespace _3S.CoDeSys.StandIn
{
    public class ProjectManager : IProjectManager
    {
        private readonly List<Project> _projects = new List<Project>();

        public IProject PrimaryProject
        {
            get { return _projects.FirstOrDefault(p => p.Primary); }
        }

        public IProject[] Projects
        {
            get { return _projects.ToArray(); }
        }

        public IProject OpenProject(string path, Guid[] attributes)
        {
            int handle = Services.ObjectManager.CreateProject();
            var project = new Project(this, handle, path, PrimaryProject == null);
            try
            {
                ProjectFileReader.Read(path, handle);
            }
            catch
            {
                Services.ObjectManager.CloseProject(handle);
                throw;
            }
            _projects.Add(project);
            return project;
        }

        public IProject GetProjectByHandle(int handle)
        {
            return _projects.FirstOrDefault(p => p.Handle == handle);
        }

        internal void Closed(Project project)
        {
            _projects.Remove(project);
        }
    }
}
