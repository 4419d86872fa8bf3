/*
 * Finds project and library files on disk and groups them into named folders for opening a
 * project. ReadProjectFolders builds a subfolder path under rootPath and picks an information
 * directory for the current language, falling back to "en". It gets the list of project folders
 * from WhereAreTheProjectsInformation, and GetProjects scans each folder for the four accepted
 * extensions, pairing each file with its detail information. Recent projects come from
 * IProjectService instead and are kept only while their file still exists. Errors while listing a
 * directory are logged and the directory counts as empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Activation;
using System.Security.Policy;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    public class WhereAreTheProjects : IWhereAreTheProjects
    {
        /// <summary>
        /// GetProjects compares these against a lowercased extension, so they must stay lowercase;
        /// "Main.PROJECT" still matches.
        /// </summary>
        public const string PROJECT_PATH_EXTENSION = ".project";
        public const string PROJECT_BEFOREV3_PATH_EXTENSION = ".pro";
        public const string LIBRARY_PATH_EXTENSION = ".library";
        public const string LIBRARY_BEFOREV3_PATH_EXTENSION = ".lib";

        /// <summary>
        /// Subfolder names that ReadProjectFolders appends to rootPath.
        /// </summary>
        public static string APPLICATIONS_FOLDER = "Applications";
        public static string PREFERRED_IMPLEMENTATIONS_FOLDER = "TVDAs";

        private readonly string rootPath;
        private readonly ILanguagesService languagesService;

        public WhereAreTheProjects(string rootPath, ILanguagesService languagesService)
        {
            this.rootPath = rootPath;
            this.languagesService = languagesService;
        }

        /// <summary>
        /// A missing directory gives an empty list. Otherwise each project found by GetProjects
        /// becomes a Machine with its name, path and detail information path, and each Machine gets
        /// its own ExtractAuxiliaryFileFromZip.
        /// </summary>
        public List<Machine> GetMachines(DirectoryInfo directory, IProjectService projectService)
        {
            if (!directory.Exists) return new List<Machine>();

            IList<ProjectDescription> lastProject = GetProjects(directory.FullName);
            return
                lastProject.Select(project => new Machine(project.Name,
                                                          project.Path,
                                                          project.DetailInformationPath,
                                                          new ExtractAuxiliaryFileFromZip())).ToList();
        }
        public IList<ProjectFolder> Applications
        {
            get { return ReadProjectFolders(APPLICATIONS_FOLDER); }
        }

        public ProjectFolder PreferredImplementations
        {
            get
            {
                var preferredImplementations = ReadProjectFolders(PREFERRED_IMPLEMENTATIONS_FOLDER);
                // Only exactly one folder entry is accepted; zero or several entries return null,
                // so callers must handle null.
                if(preferredImplementations.Count == 1)
                {
                    return preferredImplementations[0];
                }

                return null;
            }
        }



        private IList<ProjectFolder> ReadProjectFolders(string foldername)
        {
            var where = new WhereAreTheProjectsInformation();
            var applications = new List<ProjectFolder>();
            var folder = rootPath;
            // The separator is added only when it is missing, so "C:\Root" and "C:\Root\" both
            // become "C:\Root\TVDAs" on Windows.
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }
            folder += foldername;

            var informationDirectory = GetInformationDirectory(folder);
            var languageKey = GetLanguageKey();
            var projectFolders = where.ReadProjectInformation(informationDirectory,
                                                                       languageKey);

            // A null result from ReadProjectInformation gives an empty list instead of an
            // exception.
            if (projectFolders != null)
            {
                foreach (var projectlistFolder in projectFolders)
                {
                    // Each folder is listed on its own, so an unreadable folder only gets an empty
                    // project list.
                    var projects = GetProjects(projectlistFolder.projectsFolder);
                    applications.Add(new ProjectFolder(projectlistFolder.projectsFolderName, projects));
                }
            }
            return applications;
        }

        /// <summary>
        /// Recent projects are not grouped by location; they all go into one folder entry named
        /// "Any".
        /// </summary>
        public IList<ProjectFolder> GetLastUsed(IProjectService projectService)
        {
            return
                new List<ProjectFolder>
                {
                    new ProjectFolder("Any", getLastUsedProjects(projectService)),
                };
        }

        private static IList<ProjectDescription> getLastUsedProjects(IProjectService projectService)
        {
            var files = new List<ProjectDescription>();
            var lastProjects = projectService.GetRecentProjects();
            foreach (var lastProject in lastProjects)
            {
                // Entries whose file has been moved or deleted are dropped silently.
                if (File.Exists(lastProject))
                {
                    // Takes the text after the last separator, so "C:\P\Line.project" gives
                    // "Line.project"; with no separator, LastIndexOf returns -1 and the whole
                    // string is kept.
                    var projectName = lastProject.Substring(lastProject.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    files.Add(new ProjectDescription(projectName, new FileInfo(lastProject), null));
                }
            }
            return files;
        }

        /// <summary>
        /// The catch order matters: DirectoryNotFoundException and PathTooLongException derive from
        /// IOException, and ArgumentNullException derives from ArgumentException. The more specific
        /// clauses must come first to compile. Every case, and a missing directory, ends in the
        /// empty array.
        /// </summary>
        private static string[] getDirectoryFiles(string directory)
        {
            try
            {
                var dirInfo = new DirectoryInfo(directory);
                if (dirInfo.Exists)
                {
                    return Directory.GetFiles(directory);
                }
            }
            catch (DirectoryNotFoundException e)
            {
                Log.Error(e);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Error(e);
            }
            catch (ArgumentNullException e)
            {
                Log.Error(e);
            }
            catch (ArgumentException e)
            {
                Log.Error(e);
            }
            catch (PathTooLongException e)
            {
                Log.Error(e);
            }
            catch (IOException e)
            {
                Log.Error(e);
            }
            return new string[] { };
        }

        private static IList<ProjectDescription> GetProjects(string directory)
        {
            var projectDetailInformation = new ProjectDetailInformation();
            // The mapping is read before the files are listed so that GetDetailInformation can
            // look up each project by file name.
            projectDetailInformation.ReadMapping(directory);
            var directoryFiles = getDirectoryFiles(directory);
            // A file matches when its extension is one of .project, .pro, .library or .lib, in any
            // letter case.
            var files =
                from projectFile in directoryFiles
                where System.IO.Path.GetExtension(projectFile).ToLower() == PROJECT_PATH_EXTENSION
                    || System.IO.Path.GetExtension(projectFile).ToLower() == PROJECT_BEFOREV3_PATH_EXTENSION
                    || System.IO.Path.GetExtension(projectFile).ToLower() == LIBRARY_PATH_EXTENSION
                    || System.IO.Path.GetExtension(projectFile).ToLower() == LIBRARY_BEFOREV3_PATH_EXTENSION
                select projectFile;
            var projects =
            from project in files
            let path = new FileInfo(project)
            select Make(path, projectDetailInformation.GetDetailInformation(path.Name));
            // Both queries are lazy; ToList runs them once here, so the directory is listed before
            // the method returns.
            return projects.ToList();
        }

        private string GetInformationDirectory(string folder)
        {
            var currentLanguage = GetLanguageKey();
            var projectInformationSource = new WhereAreTheProjectsSource(folder);
            var informationDirectory = projectInformationSource.GetProjectReferencesDirectory(currentLanguage);
            // The current language's directory is tried first, then "en"; an entry is used only if
            // it is non-empty and exists on disk.
            if (!string.IsNullOrEmpty(informationDirectory) && Directory.Exists(informationDirectory)) return informationDirectory;

            informationDirectory = projectInformationSource.GetProjectReferencesDirectory("en");
            if (!string.IsNullOrEmpty(informationDirectory) && Directory.Exists(informationDirectory)) return informationDirectory;

            Log.Error(string.Format("Could not find projects information directory for language {0}, nor for the default language {1}. Check ProjectInformationSource.xml.", currentLanguage, "en"));
            // An empty string is what ReadProjectInformation receives when neither language has a
            // directory.
            return string.Empty;
        }

        private string GetLanguageKey()
        {
            if (languagesService != null)
            {
                // Without a languages service the key is null, and null is passed on to both
                // GetProjectReferencesDirectory and ReadProjectInformation.
                return languagesService.GetApplicationLanguageNameOrDefaultNameIfNotSupported();
            }
            return null;
        }

        private static ProjectDescription Make(FileInfo path, FileInfo detailInfo)
        {
            return new ProjectDescription(path.Name,
                                          path,
                                          detailInfo);
        }
    }
}
