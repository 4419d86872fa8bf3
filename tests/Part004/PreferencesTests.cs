/*
 * Tests preferences and language against shared host singletons: the component manager's startup
 * culture, the frame's settings and the user option storage. The language test resets the
 * application language in finally, and the settings test writes the two values it read back in
 * finally. Visibility of the language choice follows whether the project service has a primary
 * project.
 */
using System.Globalization;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Util;
using Xunit;

namespace Tests.Part004
{
    /// <summary>Preferences and language.</summary>
    public class PreferencesTests
    {
        [Fact]
        public void LanguageChosenInTheMainWindowBecomesTheHostsStartupCultureAfterARestartWarning()
        {
            // The main window's language box as Runner builds its model: the chosen language goes to the model's
            // languages service and to SelectLanguage with the one it replaces.
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            var selection = new LanguageSelectionModel(projects);
            var messages = ((_3S.CoDeSys.StandIn.MessageService)_3S.CoDeSys.Core.SystemInstances.Engine.MessageService).Messages;
            // Routes user prompts to the host's message service, so the restart warning lands in
            // the recorded messages.
            UserMessage.SetUserPromptSink(new CoDeSysUserPrompt());
            LanguagesService languages = selection.LanguagesService;
            LanguageInfo previous = languages.ApplicationLanguage;
            // English is picked by culture name; entries without a CultureInfo are skipped so the
            // lookup cannot throw on them.
            LanguageInfo english = languages.SupportedLanguages.First(l => l.CultureInfo != null && l.CultureInfo.Name == "en");
            int before = messages.Count;
            try
            {
                languages.ApplicationLanguage = english;
                // The second call passes the same culture as new and old; the single warning
                // asserted below shows that only the real change warns.
                selection.SelectLanguage(english.CultureInfo, previous.CultureInfo);
                selection.SelectLanguage(english.CultureInfo, english.CultureInfo);

                // Choosing a language stops the host following the OS culture and fixes a specific
                // startup culture.
                Assert.False(ComponentManager.Singleton.SameStartupCultureAsOS);
                Assert.Equal("en", ComponentManager.Singleton.SpecificStartupCulture.Name);
                Assert.Equal("en", languages.GetApplicationLanguageNameOrDefaultNameIfNotSupported());
                Assert.Equal(new[] { "Warning: " + LanguageSelectionModel.CHANGE_LANGUAGE_MESSAGE }, messages.Skip(before));
                // A startup language the plug-in has no texts for falls back to the default one.
                ComponentManager.Singleton.SpecificStartupCulture = CultureInfo.GetCultureInfo("nl");
                Assert.Equal("en", languages.GetApplicationLanguageNameOrDefaultNameIfNotSupported());
                // Puts English back as the startup culture before the finally block runs.
                ComponentManager.Singleton.SpecificStartupCulture = english.CultureInfo;
            }
            finally
            {
                // Setting the last supported language makes the host follow the OS culture again,
                // which the check after the block expects.
                languages.ApplicationLanguage = languages.SupportedLanguages.Last();
            }
            Assert.True(ComponentManager.Singleton.SameStartupCultureAsOS);
        }

        [Fact]
        public void SavedPreferencesReachTheSettingsAndTheExtractLocation()
        {
            var model = new PreferencesModel(new SpecialPaths(new PathSettings()), null);
            var settings = FrameRoot.Settings;
            // The values are kept so finally can write them back, because this settings object is
            // the frame's own.
            int polling = (int)settings["OnlinePollingIntervall"];
            string path = (string)settings["PreferredPath"];
            string folder = FrameRoot.TempFolder();
            try
            {
                // Adding 500 gives a value that differs from the stored one, so the assertion
                // proves the save wrote it.
                model.OnlinePollingIntervall = polling + 500;
                model.PreferredPath = folder;
                model.SaveSettings();

                Assert.Equal(polling + 500, settings["OnlinePollingIntervall"]);
                // PreferredPath is saved under the LastSelectedPath key, which is why this
                // assertion reads a different key.
                Assert.Equal(folder, settings["LastSelectedPath"]);
                // The same folder must also reach the user option storage as the extract project
                // location.
                var key = _3S.CoDeSys.Core.SystemInstances.OptionStorage.GetRootKey(_3S.CoDeSys.Core.Options.OptionRoot.User)
                    .CreateSubKey("{E93963DB-3847-4430-AD38-685BBD450300}");
                Assert.Equal(folder, key["ExtractProjectLocation"]);
            }
            finally
            {
                settings["OnlinePollingIntervall"] = polling;
                settings["PreferredPath"] = path;
            }
        }
        [Fact]
        public void LanguageCanBeChosenOnlyWhileNoProjectIsOpen()
        {
            // As Runner builds the main window's language selection.
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            // Closing first starts the test without a primary project, whatever an earlier test
            // left open.
            projects.ClosePrimaryProject();
            var selection = new LanguageSelectionModel(projects);

            projects.OpenAsPrimaryProject(ProjectTests.Conveyor());
            // Visibility is read while the project is open, and again after closing it.
            bool visibleWithProject = selection.Visible;
            projects.ClosePrimaryProject();

            Assert.False(visibleWithProject);
            Assert.True(selection.Visible);
        }
    }
}
