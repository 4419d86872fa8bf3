using System.IO;
using System.Linq;
using System.Threading.Tasks;
using _3S.CoDeSys.StandIn;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Help;
using Xunit;

namespace Tests.Part004
{
    /// <summary>
    /// The help categories' folders per language and the help links, read from the shipped
    /// NewGUI files (the list of help files holds WPF images and does not run here), and the main window's help.
    /// </summary>
    public class HelpTests
    {
        private static string Setting(string name)
        {
            return (string)FrameRoot.Settings[name];
        }

        [Fact]
        public void EachHelpCategoryHasItsFolderForTheLanguage()
        {
            // As the help model finds a category: NewGUI, the help folder, the category; HelpSource names the language's folder.
            foreach (string category in new[] { "HelpQuickOverviewFolder", "HelpExamplesFolder", "HelpELearningFolder", "HelpTrainingManual" })
            {
                var source = new HelpSource(FrameRoot.NewGUI + Path.DirectorySeparatorChar + Setting("HelpFolder") + Path.DirectorySeparatorChar + Setting(category));

                Assert.True(File.Exists(Path.Combine(source.GetHelpDirectory("en"), HelpInformation.HELP_INFORMATION_FILE)), category);
                Assert.Equal(string.Empty, source.GetHelpDirectory("de"));
            }
        }

        [Fact]
        public void HelpLinksOfTheMainWindowLeadToExistingFolders()
        {
            var links = new HelpLinks();
            links.ReadLinks(FrameRoot.NewGUI);

            foreach (string title in new[] { "Examples", "E-Learning", "Quick Overview", "Training Manual", "Documentation" })
                Assert.True(Directory.Exists(links.GetLink(title)), title);
            Assert.Null(links.GetLink("No such link"));

            // A link without a title is skipped, and the links after it are still read.
            string folder = FrameRoot.TempFolder();
            Directory.CreateDirectory(Path.Combine(folder, "Docs"));
            File.WriteAllText(Path.Combine(folder, "HelpLinks.xml"), "<HelpLinks><HelpLink>Docs</HelpLink><HelpLink Title='Docs'>Docs</HelpLink></HelpLinks>");
            Assert.True(Task.Run(() => links.ReadLinks(folder)).Wait(5000));
            Assert.True(Directory.Exists(links.GetLink("Docs")));
            // ... and so is one without a folder, written first and closing itself
            File.WriteAllText(Path.Combine(folder, "HelpLinks.xml"), "<HelpLinks><HelpLink Title='None'/><HelpLink Title='Folder'>Docs</HelpLink></HelpLinks>");
            links.ReadLinks(folder);
            Assert.True(Directory.Exists(links.GetLink("Folder")));
        }

        [Fact]
        public void HelpInTheMainWindowShowsTheOnlineHelpAndAboutTheProduct()
        {
            ProjectService projectService;
            GardeNor.Frame.Plugin.MainWindowModel model = StartTests.MainWindow(new ProjectTests.Switches(), out projectService);
            var messages = ((MessageService)Services.Engine.MessageService).Messages;
            int shown = OnlineHelpService.Shown.Count, before = messages.Count;

            model.ShowIXMETORHelp();
            model.ShowAbout();

            Assert.Equal(new[] { "" }, OnlineHelpService.Shown.Skip(shown));
            Assert.Contains(messages.Skip(before), m => m.StartsWith("Information: Host "));
        }

        [Fact]
        public void MissingHelpFolderGivesNoDirectoryAndNoFiles()
        {
            string missing = Path.Combine(FrameRoot.TempFolder(), "Help");
            var information = new HelpInformation();

            Assert.Equal(string.Empty, new HelpSource(missing).GetHelpDirectory("en"));
            information.ReadMapping(missing);
            Assert.Empty(information.GetMapping());
        }
    }
}
