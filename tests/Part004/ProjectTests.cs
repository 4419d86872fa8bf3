/*
 * Tests the project service and the open, read-only, browse and create workflows, wired as the
 * frame wires them, with recording doubles in place of WPF-bound pieces. Each test gets a fresh
 * copy of the shipped Conveyor example in its own temp folder, so writes, deletions and read-only
 * flags never reach the shipped file. Service closes every project left open before it builds a
 * ProjectService. Prompts go to the host message service, whose recorded messages and queued
 * choices let tests check and steer each prompt. Assertions then check the primary project's path,
 * the workflows switched to, files on disk and option storage keys.
 */
using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.StandIn;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using Xunit;

namespace Tests.Part004
{
    /// <summary>Opening, closing, project information and creating projects through the project service, as Runner builds it.</summary>
    public class ProjectTests
    {
        /// <summary>The workflow chain, whose screens are WPF: records the workflows switched to and its clean-ups.</summary>
        internal class Switches : IWorkflowChain
        {
            /// <summary>
            /// Every workflow passed to SwitchTo, in order; tests assert on it to see where the
            /// chain went.
            /// </summary>
            public readonly System.Collections.Generic.List<AllWorkflows> To = new System.Collections.Generic.List<AllWorkflows>();
            public int CleanedUp;
            /// <summary>
            /// True once any switch has been recorded.
            /// </summary>
            public bool IsCurrentlySwitchedToAnyWorkflow { get { return To.Count > 0; } }
            public event Action<AllWorkflows> WorkflowItemChanged;
            public void SwitchTo(AllWorkflows nextWorkflowItem) { To.Add(nextWorkflowItem); }
            public void CleanUp() { CleanedUp++; }
            public void Add(IWorkflowItem item, IMainFrame frame, AllWorkflows allWorkflows) { }
        }

        /// <summary>
        /// Closes every open project while iterating a ToArray snapshot, since closing changes the
        /// engine's project list, then routes prompts to the host and builds a new ProjectService.
        /// </summary>
        private static ProjectService Service()
        {
            // A project an earlier test left open would otherwise ask to be saved.
            foreach (IProject open in SystemInstances.Engine.Projects.Projects.ToArray())
                open.Close();
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            return new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
        }

        internal static FileInfo Conveyor()
        {
            // Each call copies the example into a new temp folder, so every caller owns both the
            // file and its folder.
            string copy = Path.Combine(FrameRoot.TempFolder(), "Conveyor.project");
            File.Copy(Path.Combine(FrameRoot.NewGUI, "Help", "Examples", "en", "Conveyor", "Conveyor.project"), copy);
            return new FileInfo(copy);
        }

        [Fact]
        public void OpenedProjectIsPrimaryAndListedAsLastUsed()
        {
            ProjectService projects = Service();
            FileInfo conveyor = Conveyor();

            projects.OpenAsPrimaryProject(conveyor);

            Assert.Equal(conveyor.FullName, projects.PrimaryProject.Path);
            // The last-used list is read back through a new WhereAreTheProjects, and Single
            // requires exactly one group of last-used projects.
            var lastUsed = new WhereAreTheProjects(FrameRoot.NewGUI, new LanguagesService()).GetLastUsed(projects).Single();
            Assert.Contains(conveyor.FullName, lastUsed.Projects.Select(p => p.Path.FullName));

            // A project of the older format goes to the converter whatever the case of its extension.
            string legacy = Path.ChangeExtension(conveyor.FullName, ".PRO");
            // The copy's content is a valid project, so the InvalidProjectException comes from the
            // upper-case .PRO extension and not from the file's content.
            File.Copy(conveyor.FullName, legacy);
            Assert.Throws<InvalidProjectException>(() => projects.OpenAsPrimaryProjectViaCommand(new FileInfo(legacy), false));
        }

        [Fact]
        public void ReadOnlyProjectIsMadeWriteableAfterThePromptAndOpened()
        {
            ProjectService projects = Service();
            var chain = new Switches();
            // The recording chain shows which workflow follows the open.
            var before = new WorkflowBeforeProjectIsOpen(projects) { WorkflowChain = chain };
            FileInfo conveyor = Conveyor();
            // The read-only flag makes OpenReadonlyProject prompt before it opens the file.
            conveyor.IsReadOnly = true;

            // No choice is queued on the message service here; the assertions below show that the
            // prompt led to clearing the flag and opening the project.
            new OpenReadonlyProject(new OpenProject(before, projects, null), null).HandleProjectSelected(conveyor);

            // Refresh rereads the attributes, because FileInfo keeps the ones it read before the
            // call.
            conveyor.Refresh();
            Assert.False(conveyor.IsReadOnly);
            Assert.Contains(((MessageService)Services.Engine.MessageService).Messages, m => m.StartsWith("Prompt: ") && m.Contains("read"));
            Assert.Equal(conveyor.FullName, projects.PrimaryProject.Path);
            // Assert.Single also proves there was exactly one switch, and that it went to
            // WorkOnProject.
            Assert.Equal(AllWorkflows.WorkOnProject, Assert.Single(chain.To));
        }
        [Fact]
        public void ProjectFoundInTheFolderChosenInTheTreeIsOpenedAndWorkedOn()
        {
            // OpenOrCreateFromExistingMachine as Runner builds it for opening: the folder of its tree model goes to the
            // machine list (whose machines hold WPF pictures and do not load under Mono), the project chosen there to the opener.
            ProjectService projects = Service();
            var chain = new Switches();
            // Built as in the read-only tests, but this file is writable, so no prompt is
            // expected.
            var opener = new OpenReadonlyProject(new OpenProject(new WorkflowBeforeProjectIsOpen(projects) { WorkflowChain = chain }, projects, null), null);
            FileInfo conveyor = Conveyor();
            var tree = new BrowseMachineProjectModel(new SpecialPaths(new PathSettings()));
            DirectoryInfo listed = null;
            // Records the folder that the tree hands on to the machine list.
            tree.FolderSelected += directory => listed = directory;
            // The message count is taken before selecting, to show afterwards that opening asked
            // nothing.
            int prompts = ((MessageService)Services.Engine.MessageService).Messages.Count;

            tree.SelectedPath = conveyor.DirectoryName;
            tree.RefreshSelectedFolder();
            // GetFiles with Single requires exactly one .project file in the listed folder, which
            // holds only the copy.
            opener.HandleProjectSelected(listed.GetFiles("*.project").Single());

            Assert.Equal(conveyor.FullName, projects.PrimaryProject.Path);
            Assert.Equal(AllWorkflows.WorkOnProject, Assert.Single(chain.To));
            Assert.Equal(prompts, ((MessageService)Services.Engine.MessageService).Messages.Count);
        }

        [Fact]
        public void FolderChosenInTheTreeIsListedAgainWhenTheScreenShowsAgainOrDocumentsWhenItIsGone()
        {
            // The copy's own temp folder, so deleting it removes nothing else.
            string folder = Conveyor().DirectoryName;
            var tree = new BrowseMachineProjectModel(new SpecialPaths(new PathSettings()));
            var listed = new System.Collections.Generic.List<string>();
            tree.FolderSelected += directory => listed.Add(directory.FullName);

            tree.SelectedPath = folder;
            tree.RefreshSelectedFolder();
            Directory.Delete(folder, true);
            // The second refresh finds the folder gone and lists the user's Personal folder
            // instead, giving the three entries: folder, folder, Personal.
            tree.RefreshSelectedFolder();

            Assert.Equal(new[] { folder, folder, Environment.GetFolderPath(Environment.SpecialFolder.Personal) }, listed.ToArray());
        }

        private class Picked : IHandleProjectSelection
        {
            /// <summary>
            /// Each file handed to save-as, in order.
            /// </summary>
            public readonly System.Collections.Generic.List<FileInfo> Paths = new System.Collections.Generic.List<FileInfo>();
            public void HandleProjectSelected(FileInfo path) { Paths.Add(path); }
        }

        [Fact]
        public void ReadOnlyProjectGoesToSaveAsOrStaysClosedWhenThePromptIsCancelled()
        {
            ProjectService projects = Service();
            var chain = new Switches();
            // Runner's save-as handler (CreateNewProjectFromExisting) sets a WPF wait cursor: here it records the file.
            var saveAs = new Picked();
            var opener = new OpenReadonlyProject(new OpenProject(new WorkflowBeforeProjectIsOpen(projects) { WorkflowChain = chain }, projects, null), saveAs);
            FileInfo conveyor = Conveyor();
            conveyor.IsReadOnly = true;
            var choices = ((MessageService)Services.Engine.MessageService).Choices;
            // Answers for the two prompts, taken in queue order; only one of them leads to
            // save-as, as the single recorded path shows, and neither opens the project.
            choices.Enqueue(1);
            choices.Enqueue(-1);

            opener.HandleProjectSelected(conveyor);
            opener.HandleProjectSelected(conveyor);

            // Assert.Same shows that save-as receives the very FileInfo that was selected, not a
            // new one.
            Assert.Same(conveyor, Assert.Single(saveAs.Paths));
            conveyor.Refresh();
            Assert.True(conveyor.IsReadOnly);
            Assert.Empty(chain.To);
            // Either no project is primary or another one is; the read-only file must not be.
            Assert.False(projects.HasPrimaryProject && projects.PrimaryProject.Path == conveyor.FullName);
        }

        [Fact]
        public void EmptyProjectIsCreatedAtTheChosenPathWithTheDefaultCustomFieldsAndCompileInformationInTheSourceDownload()
        {
            // CreateNewProject sets a WPF wait cursor and does not run under Mono: its steps after the path is chosen, as it takes them.
            ProjectService projects = Service();
            // A file in a fresh temp folder, which does not exist before CreateProject runs.
            var path = new FileInfo(Path.Combine(FrameRoot.TempFolder(), "Packer.project"));
            // Runner's post-creation step with the shipped CustomFields.xml (its information service's pictures are WPF: none here).
            object customFields = FrameRoot.Create("GardeNor.Frame.Plugin.Domain.Properties.CustomFields", new ProjectInformationService(null, null),
                new FileInfo(Path.Combine(FrameRoot.NewGUI, "CustomFields.xml")));

            // CreateProject makes the new project primary, as the first assertion checks, and the
            // custom fields go to the project it returns.
            var created = projects.CreateProject(path);
            // Enables the option whose stored content is checked at the end.
            projects.ActivateDownloadInformationFilesOption();
            FrameRoot.Call(customFields, "AddDefaultFieldsToProject", created);

            Assert.Equal(path.FullName, projects.PrimaryProject.Path);
            Assert.True(File.Exists(path.FullName));
            // The fields are read back by reflection, and their titles and 1-based indices are
            // compared in order.
            var fields = (System.Collections.Generic.IList<CustomInformationField>)FrameRoot.Call(customFields, "GetCustomInformationFields", created);
            Assert.Equal(new[] { "Customer", "Order number", "Machine serial number" }, fields.Select(f => f.Title));
            Assert.Equal(new[] { 1, 2, 3 }, fields.Select(f => f.FieldIndex));
            Assert.False(created.IsDirty);
            // The project option key is opened with CreateSubKey, and its source download content
            // list must include the compile information entry.
            var sourceDownload = Services.OptionStorage.GetRootKey(_3S.CoDeSys.Core.Options.OptionRoot.Project).CreateSubKey("{FE9F63D4-9E34-43ce-9322-D46747A00F33}");
            Assert.Contains(new Guid("{B0B53F83-AF78-49aa-8133-0063F476BD7C}"), (Guid[])sourceDownload["SourceDownloadContent2"]);
        }

        [Fact]
        public void StandardProjectGetsTheNewestStandardLibrary()
        {
            // CreateStandardProject's last step, on the example's controller (its device and POU steps go through
            // wrappers that hold WPF images, which do not load under Mono).
            var installed = new[] { new ManagedLibrary("System", "Standard", new Version(3, 5, 4, 0)),
                new ManagedLibrary("System", "Standard", new Version(3, 5, 10, 0)), new ManagedLibrary("Zallanex", "Standard", new Version(9, 0)) };
            LibraryManager.Installed.AddRange(installed);
            // Removal in finally leaves the shared installed list as it was for other tests.
            try
            {
                FileInfo conveyor = Conveyor();
                var project = Service().OpenAsPrimaryProject(conveyor);
                // Single requires exactly one Application object in the example.
                Guid application = Services.ObjectManager.GetAllObjects(project.Handle, "Application").Single();

                Assert.True(project.AddStandardLibrary(application));
                // Saving writes the project, so the library reference can be read from the file's
                // XML.
                project.Save();

                // Single requires exactly one LibraryReference element in the saved file.
                var reference = System.Xml.Linq.XDocument.Load(conveyor.FullName).Descendants("LibraryReference").Single();
                Assert.Equal("Standard, 3.5.10.0 (System)", (string)reference.Attribute("name"));
                // The reference must sit under the Application object.
                Assert.Equal("Application", (string)reference.Parent.Attribute("name"));
            }
            finally
            {
                // Removes the entries that match the three added above.
                LibraryManager.Installed.RemoveAll(installed.Contains);
            }
        }

        [Fact]
        public void ChosenProjectIsCopiedToTheTempFolderAndTheCopyOpenedUpdatedSavedAndWorkedOn()
        {
            // CreateNewProjectFromExisting sets a WPF wait cursor and does not run under Mono: its duplicator and project service steps, as it takes them.
            ProjectService projects = Service();
            var chain = new Switches();
            var before = new WorkflowBeforeProjectIsOpen(projects) { WorkflowChain = chain };
            var duplicator = new ProjectDuplicatorWithDialog(new SpecialPaths(new PathSettings()));
            FileInfo chosen = Conveyor();
            // The original text is kept, to show later that only the copy changes.
            string content = File.ReadAllText(chosen.FullName);
            FileInfo copy;

            // CreateCopy writes the copy into the system temp folder and returns it through the
            // out parameter.
            Assert.True(duplicator.CreateCopy(chosen.FullName, Path.GetTempPath(), out copy));
            try
            {
                // The copy's text changes on disk while its dirty flag ends up false, so this open
                // updated and saved the copy.
                var project = projects.OpenAsPrimaryProjectViaCommand(copy, true);
                // The before-open workflow switches the chain to working on the project.
                before.WorkOnProject();

                Assert.Equal(copy.FullName, project.Path);
                // The separator is appended because the full temp path ends in one while
                // DirectoryName does not.
                Assert.Equal(Path.GetFullPath(Path.GetTempPath()), copy.DirectoryName + Path.DirectorySeparatorChar);
                Assert.False(project.IsDirty);
                Assert.NotEqual(content, File.ReadAllText(copy.FullName));
                Assert.Equal(content, File.ReadAllText(chosen.FullName));
                Assert.Equal(AllWorkflows.WorkOnProject, Assert.Single(chain.To));
            }
            finally
            {
                // The copy lies in the shared temp folder, not in a private one, so it is deleted
                // here.
                copy.Delete();
            }
        }

        [Fact]
        public void AttachedDocumentIsEmbeddedInTheProjectAndSavedBack()
        {
            ProjectService projects = Service();
            var project = projects.OpenAsPrimaryProject(Conveyor());
            var information = new ProjectInformationService(null, null);
            string document = Path.Combine(FrameRoot.TempFolder(), "Wiring.txt"), saved = document + ".saved";
            File.WriteAllText(document, "X1: 24 V");

            // Embeds the file in the project's Attachments folder.
            information.GetExternalFileReader(project).AddExternalFileToFolder("Attachments", document);
            // Deleting the source proves that the later save reads the embedded copy, not the
            // original file.
            File.Delete(document);
            var attached = information.GetStructuredView(project).GetFolder("Attachments").Children.Single();
            // Writes the embedded content to a new path for comparison.
            information.GetExternalFileReader(project).SaveExternalFile(attached, saved);

            // The attachment keeps the file's name without its folder.
            Assert.Equal("Wiring.txt", attached.Name);
            Assert.Equal("X1: 24 V", File.ReadAllText(saved));
        }
    }
}
