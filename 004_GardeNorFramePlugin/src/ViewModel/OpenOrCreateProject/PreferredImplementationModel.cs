/*
 * Builds the data behind the preferred implementation dialog. The constructor first loads one
 * Machine per project description from the preferred implementations folder. It then reads TVDA
 * questions from a language-specific folder under rootPath. After the user answers those
 * questions, RecalculateRecommendation gathers the TVDA names excluded by the answers of visible
 * questions and clears IsHighlighted on machines whose Text is among them. ClearAnswers moves
 * every question back to its first answer, and the folder lookup runs once, during construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    /// <summary>
    /// Provides data for the preferred implementation dialog.
    /// </summary>
    public class PreferredImplementationModel
        : AbstractMachineSelectionModel
    {
        /// <summary>
        /// Folder under rootPath that holds the TVDA data; GetTVDAFolder appends the TVDAFolder
        /// setting and then a language subfolder below it.
        /// </summary>
        public static readonly string ROOT_PATH_TO_TVDA_FOLDER = "NewGUI";
        /// <summary>
        /// Fallback language key, used when the TVDA directory for the application language does
        /// not exist.
        /// </summary>
        private const string DEFAULT_LANGUAGE = "en";
        private readonly ObservableCollection<Machine> allMachines;
        private readonly ObservableCollection<Machine> recommended;
        private readonly string rootPath;
        private readonly ILanguagesService languagesService;
        private readonly ObservableCollection<ITVDAQuestion> tvdaQuestions;

        public PreferredImplementationModel(IHandleProjectSelection handleProjectSelection, IWhereAreTheProjects whereAreTheProjects, string rootPath, ILanguagesService languagesService)
            : base(handleProjectSelection)
        {
            this.rootPath = rootPath;
            this.languagesService = languagesService;
            tvdaQuestions = new ObservableCollection<ITVDAQuestion>();

            allMachines = new ObservableCollection<Machine>();
            recommended = new ObservableCollection<Machine>();

            // Machines are added before recommended is copied from them, so recommended starts
            // with the same machines in the same order.
            FillMachinesList(whereAreTheProjects);

            allMachines.ToList().ForEach((machine) => recommended.Add(machine));
            
            // Turns off the context menu flag inherited from the base model for this dialog.
            contextMenuEnabled = false;

            // Runs last because the folder lookup reads both rootPath and languagesService, which
            // must already be set.
            GetTVDAInformation();
        }

        /// <summary>
        /// The TVDA questions.
        /// </summary>
        public ObservableCollection<ITVDAQuestion> TVDAQuestions
        {
            get { return tvdaQuestions; }
        }

        /// <summary>
        /// The current machine list.
        /// </summary>
        public override ObservableCollection<Machine> MachinesForCurrentSelection
        {
            get { return allMachines; }
        }

        /// <summary>
        /// shows the visibility of filter controls
        /// </summary>
        public override bool FileTypeFilterVisibility
        {
            get { return false; }
        }

        /// <summary>
        /// calculates which projects can still be selected after questions have been answered
        /// </summary>
        public void RecalculateRecommendation()
        {
            // Excluded names are collected without duplicates, and a hidden question or a null
            // SelectedAnswer adds nothing to the list.
            IList<string> excludedTVDAs = new List<string>();
            foreach (ITVDAQuestion question in tvdaQuestions)
            {
                if (question.IsVisible)
                {
                    ITVDAAnswer answer = question.SelectedAnswer;
                    if (answer != null)
                    {
                        foreach (string excluded in answer.ExcludedTVDAs)
                        {
                            if (!excludedTVDAs.Contains(excluded))
                            {
                                excludedTVDAs.Add(excluded);
                            }
                        }
                    }
                }
            }

            // Every machine is reset here, so a machine excluded earlier is highlighted again once
            // no visible answer excludes it. Example: visible answers excluding X and Y, plus a
            // hidden question excluding Z, leave machines with Text Z and W highlighted and X not
            // highlighted.
            allMachines.ToList().ForEach(machine => machine.IsHighlighted = !excludedTVDAs.Contains(machine.Text));
        }

        /// <summary>
        /// sets all answers back to "please select"
        /// </summary>
        public void ClearAnswers()
        {
            foreach (ITVDAQuestion question in tvdaQuestions)
            {
                // Index 0 is the first answer. For TVDAQuestion that is the placeholder added in
                // its constructor, and setting the index raises its change events so that
                // dependent questions update their visibility.
                question.SelectedAnswerIndex = 0;
            }
        }

        /// <summary>
        /// Filling the projets list with all project templates
        /// </summary>
        private void FillMachinesList(IWhereAreTheProjects whereAreTheProjects)
        {
            ProjectFolder info = whereAreTheProjects.PreferredImplementations;

            // Without a preferred implementations folder the machine list stays empty.
            if (info != null)
            {
                foreach (ProjectDescription description in info.Projects)
                {
                    allMachines.Add(new Machine(description.Name, description.Path, description.DetailInformationPath, new ExtractAuxiliaryFileFromZip()));
                }
            }
        }


        /// <summary>
        /// Reads available TVDAs from folder and fills TVDA list with question objects
        /// </summary>
        private void GetTVDAInformation()
        {
            TVDAInformation information = new TVDAInformation();
            string tvdaFolder = GetTVDAFolder();

            string currentLanguageKey = GetLanguageKey();

            tvdaQuestions.Clear();

            // An empty folder or a missing language key, as returned when the lookup fails, leaves
            // the question list empty instead of reading.
            if(!string.IsNullOrEmpty(tvdaFolder) && !string.IsNullOrEmpty(currentLanguageKey))
            {
                IList<ITVDAQuestion> questions = information.ReadTVDAMatrix(tvdaFolder, currentLanguageKey);

                if (questions != null)
                {
                    foreach( ITVDAQuestion question in questions ) {
                        tvdaQuestions.Add(question);
                    }
                }
            }            
        }

        private string GetTVDAFolder()
        {
            StringBuilder sb = new StringBuilder(rootPath);
            // A separator is added only when missing, so C:\App and C:\App\ both give
            // C:\App\NewGUI\<TVDAFolder setting>\ on Windows before the language subfolder is
            // resolved.
            if (!rootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sb.Append(Path.DirectorySeparatorChar);
            }
            sb.Append(ROOT_PATH_TO_TVDA_FOLDER);
            sb.Append(Path.DirectorySeparatorChar);
            sb.Append(Plugin.Properties.Settings.Default.TVDAFolder);
            sb.Append(Path.DirectorySeparatorChar);

            return AddLanguageDependentSubDirectory(sb.ToString());
        }

        string AddLanguageDependentSubDirectory(string folder) {
            string language = GetLanguageKey();

            // A null key means no languages service was given.
            if (language == null)
            {
                Log.Error("Could not find TVDA information directory for selected language, because Language Service was not defined yet.");
                return string.Empty;
            }

            Domain.OpenOrCreateProject.TVDASource tvdaSource = new Domain.OpenOrCreateProject.TVDASource(folder);
            string path = tvdaSource.GetTVDADirectory(language);

            // The directory that TVDASource gives for the application language must exist on disk;
            // otherwise the default language is tried. Example: for key de with no existing de
            // directory, an existing en directory is returned.
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                return path;
            
            path = tvdaSource.GetTVDADirectory(DEFAULT_LANGUAGE);

            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                return path;

            Log.Error(string.Format(
                "Could not find TVDA information directory for language {0}, nor for the default language {1}. " +
                "Check TVDASource.xml.", language, DEFAULT_LANGUAGE));
            
            // An empty result makes GetTVDAInformation skip reading questions.
            return string.Empty;
        }

        private string GetLanguageKey()
        {
            if (languagesService != null)
            {
                // Both GetTVDAInformation and AddLanguageDependentSubDirectory call this, so the
                // service is queried twice per load.
                return languagesService.GetApplicationLanguageNameOrDefaultNameIfNotSupported(); 
            }

            return null;
        }
    }
}
