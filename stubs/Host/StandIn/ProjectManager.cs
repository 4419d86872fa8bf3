// Stand-in for the host's API: opens project files of the stand-in's XML format and keeps them
// open; the first project opened with the primary attribute (or while none is primary) is the
// primary project.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.Core;

namespace _3S.CoDeSys.StandIn
{
    public class ProjectManager : IProjectManager
    {
        private readonly List<Project> _projects = new List<Project>();

        /// <summary>The project files opened last, newest first (the host's recent-projects list).</summary>
        public List<string> RecentProjects { get; } = new List<string>();

        public event PrimaryProjectSwitchedEventHandler AfterPrimaryProjectSwitched;

        public IProject PrimaryProject
        {
            get { return _projects.FirstOrDefault(p => p.Primary); }
        }

        public IProject[] Projects
        {
            get { return _projects.ToArray(); }
        }

        internal IEnumerable<Project> OpenProjects
        {
            get { return _projects; }
        }

        public IProject OpenProject(string path, Guid[] attributes)
        {
            if (!System.IO.File.Exists(path))
                throw new System.IO.FileNotFoundException("No project file " + path, path);
            int handle = Services.ObjectManager.CreateProject();
            var project = NewProject(handle, path, attributes);
            try
            {
                ProjectFileReader.Read(path, handle);
            }
            catch (System.Xml.XmlException e)
            {
                Services.ObjectManager.CloseProject(handle);
                throw new System.IO.IOException("The file is no project: " + path, e);
            }
            catch
            {
                Services.ObjectManager.CloseProject(handle);
                throw;
            }
            Remember(path);
            return Add(project);
        }

        /// <summary>Stand-in's own: a new empty project at the path, written at once (the host's "new project" command).</summary>
        public IProject CreateProject(string path, Guid[] attributes)
        {
            int handle = Services.ObjectManager.CreateProject();
            var project = Add(NewProject(handle, path, attributes));
            ProjectFileWriter.Write(handle, path);
            Remember(path);
            return project;
        }

        /// <summary>Puts the path first in the recent-projects list (at most ten).</summary>
        public void Remember(string path)
        {
            RecentProjects.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
            RecentProjects.Insert(0, path);
            if (RecentProjects.Count > 10)
                RecentProjects.RemoveAt(10);
        }

        public IProject GetProjectByHandle(int handle)
        {
            return _projects.FirstOrDefault(p => p.Handle == handle);
        }

        private Project NewProject(int handle, string path, Guid[] attributes)
        {
            bool primary = (attributes != null && attributes.Contains(ProjectAttributes.Primary)) || PrimaryProject == null;
            return new Project(this, handle, path, primary, attributes);
        }

        private Project Add(Project project)
        {
            IProject oldPrimary = PrimaryProject;
            if (project.Primary && oldPrimary != null)
                ((Project)oldPrimary).Primary = false;
            _projects.Add(project);
            if (project.Primary)
                Switched(oldPrimary, project);
            return project;
        }

        internal void Closed(Project project)
        {
            _projects.Remove(project);
            if (project.Primary)
                Switched(project, null);
        }

        private void Switched(IProject oldPrimary, IProject newPrimary)
        {
            if (AfterPrimaryProjectSwitched != null)
                AfterPrimaryProjectSwitched(oldPrimary, newPrimary);
        }
    }
}
