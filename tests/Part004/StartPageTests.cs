/*
 * Reads the start page's data from the NewGUI folder shipped beside the tests. That data covers
 * the application and preferred-implementation project lists, the localised advisor questions and
 * the stored view choice. Small XML files written to temporary folders check that the information
 * readers accept documents on one line, a folder given by attributes alone and an element that
 * closes itself. The remaining tests copy a template project through ProjectDuplicatorWithDialog.
 * They check the copy's write access, its independence from earlier copies and the error reported
 * when the source is missing.
 */
using System.IO;
using System.Linq;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using _3S.CoDeSys.StandIn;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.Util;
using Xunit;

namespace Tests.Part004
{
    /// <summary>The start page's project lists and the preferred-implementation advisor, read from the shipped NewGUI files.</summary>
    public class StartPageTests
    {
        /// <summary>
        /// Builds a new instance on each call; the first test builds two, one for each list it
        /// reads.
        /// </summary>
        private static WhereAreTheProjects Projects()
        {
            // As Runner builds it: the template references below the root, in the application's language.
            return new WhereAreTheProjects(FrameRoot.Path + "NewGUI" + Path.DirectorySeparatorChar + "ProjectTemplateReferences", new LanguagesService());
        }

        [Fact]
        public void ApplicationsAndPreferredImplementationsAreListedWithTheirDetails()
        {
            var applications = Projects().Applications;
            var templates = Projects().PreferredImplementations;

            // The shipped references hold one application folder with one project; its detail file
            // shares the project's base name with a .txt extension.
            ProjectFolder packaging = Assert.Single(applications);
            Assert.Equal("Packaging", packaging.Name);
            ProjectDescription wrapper = Assert.Single(packaging.Projects);
            Assert.Equal("Flow wrapper.project", wrapper.Name);
            Assert.Equal("Flow wrapper.txt", wrapper.DetailInformationPath.Name);
            // Sorted ordinally so the check does not depend on the order in which the folder is
            // read.
            Assert.Equal(new[] { "Conveyor with axes.project", "Conveyor.project" }, templates.Projects.Select(p => p.Name).OrderBy(n => n, System.StringComparer.Ordinal));

            // an information file on one line, its first folder given by attributes alone
            string folder = FrameRoot.TempFolder();
            File.WriteAllText(Path.Combine(folder, "ProjectInformation.xml"), "<ProjectsInformation><ProjectsFolder DisplayName='Lines' Directory='.'/></ProjectsInformation>");
            // Directory='.' points at the folder itself; only the display name read from the
            // attribute is checked.
            Assert.Equal("Lines", Assert.Single(new WhereAreTheProjectsInformation().ReadProjectInformation(folder, "en")).projectsFolderName);
        }

        [Fact]
        public void ChosenViewIsTheNextStartPagesAndAResetSelectorLeavesIt()
        {
            // The test changes the stored ViewSelection setting, so the value is saved first and
            // written back in finally for later tests.
            object saved = FrameRoot.Settings["ViewSelection"];
            try
            {
                var views = new ViewSelectionModel(null);
                views.SelectedView = views.ViewContent[1];
                // Setting null, as a reset selector does, must leave the choice stored for index 1
                // in place.
                views.SelectedView = null;

                // A fresh model reads the stored choice; its list view is visible, so the null
                // selection did not overwrite that choice.
                Assert.True(new ViewSelectionModel(null).ListViewVisibility);
            }
            finally
            {
                FrameRoot.Settings["ViewSelection"] = saved;
            }
        }

        [Fact]
        public void AdvisorQuestionsAreLocalisedAndANestedQuestionShowsOnlyAfterItsAnswer()
        {
            // Both the directory and the question texts are chosen by the "en" language code.
            string folder = new TVDASource(FrameRoot.NewGUI + Path.DirectorySeparatorChar + "TVDA").GetTVDADirectory("en");
            var questions = new TVDAInformation().ReadTVDAMatrix(folder, "en");

            Assert.Equal(new[] { "Does the machine move axes?", "Are the axes synchronised?" }, questions.Select(q => q.QuestionText));
            ITVDAQuestion axes = questions[0], sync = questions[1];
            // The answer at index 0 is left out; the two after it are checked in order.
            Assert.Equal(new[] { "Yes", "No" }, axes.Answers.Skip(1).Select(a => a.AnswerText));
            Assert.False(sync.IsVisible);
            // Index 1 is "Yes", because Skip(1) above yields it first; choosing it shows the
            // nested question and names the excluded template.
            axes.SelectedAnswerIndex = 1;
            Assert.True(sync.IsVisible);
            Assert.Equal(new[] { "Conveyor.project" }, axes.SelectedAnswer.ExcludedTVDAs);

            // a file on one line whose first element closes itself
            string oneLine = FrameRoot.TempFolder();
            File.WriteAllText(Path.Combine(oneLine, "TVDAInformation.xml"), "<TVDASelectionRules><Strings namespace='q'/><TVDAQuestion Text='Ready?'><TVDAAnswer Text='Yes'/></TVDAQuestion></TVDASelectionRules>");
            // Exactly one question is read, even though the Strings element before it closes
            // itself.
            Assert.Equal("Ready?", Assert.Single(new TVDAInformation().ReadTVDAMatrix(oneLine, "en")).QuestionText);
        }

        [Fact]
        public void CopyOfAReadOnlyTemplateIsWriteable()
        {
            var duplicator = new ProjectDuplicatorWithDialog(new SpecialPaths(new PathSettings()));
            var template = new FileInfo(Path.Combine(FrameRoot.TempFolder(), "Conveyor.project"));
            File.Copy(Path.Combine(FrameRoot.NewGUI, "Help", "Examples", "en", "Conveyor", "Conveyor.project"), template.FullName);
            // The template is marked read-only so that a copy carrying that attribute would fail
            // the check below.
            template.IsReadOnly = true;
            FileInfo copy;

            Assert.True(duplicator.CreateCopy(template.FullName, FrameRoot.TempFolder(), out copy));

            // Refresh rereads the attributes the FileInfo cached when the copy was created.
            copy.Refresh();
            Assert.False(copy.IsReadOnly);
            Assert.Equal(File.ReadAllText(template.FullName), File.ReadAllText(copy.FullName));
        }

        [Fact]
        public void ASecondProjectFromOneTemplateLeavesTheFirstCopyAlone()
        {
            // As CreateNewProjectFromExisting does it: each new project is a copy of the template in the temp folder.
            var duplicator = new ProjectDuplicatorWithDialog(new SpecialPaths(new PathSettings()));
            string template = Path.Combine(FrameRoot.NewGUI, "Help", "Examples", "en", "Conveyor", "Conveyor.project");
            string target = FrameRoot.TempFolder();
            FileInfo first, second;

            Assert.True(duplicator.CreateCopy(template, target, out first));
            // Overwriting the first copy stands for work saved in it; the second copy must get a
            // new name instead of replacing this file.
            File.WriteAllText(first.FullName, "saved work");
            Assert.True(duplicator.CreateCopy(template, target, out second));

            Assert.NotEqual(first.FullName, second.FullName);
            Assert.Equal("saved work", File.ReadAllText(first.FullName));
            Assert.Equal(File.ReadAllText(template), File.ReadAllText(second.FullName));
        }

        [Fact]
        public void FailedTemplateCopyIsReportedToTheUser()
        {
            // As Runner builds it; CreateNewProjectFromExisting copies the chosen template to the temp folder.
            var duplicator = new ProjectDuplicatorWithDialog(new SpecialPaths(new PathSettings()));
            // The prompt sink routes the duplicator's error to the engine's message service, whose
            // Errors list is checked below.
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            string target = FrameRoot.TempFolder();
            FileInfo failed;

            // The source file does not exist, so the copy fails: the result is false, the FileInfo
            // is null, and the error names the file.
            Assert.False(duplicator.CreateCopy(Path.Combine(target, "Missing.project"), target, out failed));

            Assert.Null(failed);
            Assert.Contains(((MessageService)Services.Engine.MessageService).Errors, e => e.Contains("Missing.project"));
        }
    }
}
