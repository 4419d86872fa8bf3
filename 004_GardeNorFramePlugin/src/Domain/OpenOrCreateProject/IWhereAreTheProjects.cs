/*
 * Locates project folders: known applications, preferred implementations, recently used folders
 * and the machines found in a directory. The last two need a project service passed in.
 */
using System.Collections.Generic;
using System.IO;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    public interface IWhereAreTheProjects
    {
        IList<ProjectFolder> Applications {get;}
        IList<ProjectFolder> GetLastUsed(IProjectService projectService);
        ProjectFolder PreferredImplementations {get;}
        List<Machine> GetMachines(DirectoryInfo directory, IProjectService projectService);
    }
}
