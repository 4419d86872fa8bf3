/*
 * Resolves the folder paths the plugin works with. The install root is one level above the
 * application startup folder, and the custom fields XML file sits in a settings-named folder under
 * it. The preferred and last-selected folders are stored in IPathSettings; their getters
 * substitute a fallback folder when the stored one is missing and leave the stored value
 * unchanged.
 */
using System.IO;
using System.Windows.Forms;
using System.Linq;
using GardeNor.Frame.Plugin.Properties;

namespace GardeNor.Frame.Plugin.Util
{
    public class SpecialPaths : ISpecialPaths
    {
        private const string NameOfCustomFieldsConfigurationFile = "CustomFields.xml";

        private readonly IPathSettings settings;

        public SpecialPaths(IPathSettings settings)
        {
            this.settings = settings;
        }

        public static string RootPath
        {
            get
            {
                // The result is not normalised: a startup path of D:\App\bin gives D:\App\bin\..\,
                // which still ends with a separator.
                return Path.Combine(Application.StartupPath, "..") + Path.DirectorySeparatorChar;
            }
        }

        public string PreferredPath
        {
            get
            {
                return settings.PreferredPath;
            }
            set
            {
                settings.PreferredPath = value;
                // Setting the preferred folder also makes it the last-selected folder.
                settings.LastSelectedPath = settings.PreferredPath;
            }
        }

        public string ExistingOrDefaultPreferredPath
        {
            get
            {
                string path = PreferredPath;

                // A null or non-existent preferred folder falls back to the C:\ root.
                if (path == null || !Directory.Exists(path))
                    path = @"C:\";

                return path;
            }
        }

        public string LastSelectedPath
        {
            get
            {
                // Directory.Exists is false for null or empty strings, so an unset value also
                // falls back to the user's Personal folder.
                if (!Directory.Exists(settings.LastSelectedPath))
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

                return settings.LastSelectedPath;
            }
            set
            {
                settings.LastSelectedPath = value;
            }
        }

        public static FileInfo CustomFieldsConfigFile
        {
            get { return new FileInfo(RootPath + Settings.Default.NewGUIFolder + Path.DirectorySeparatorChar + NameOfCustomFieldsConfigurationFile); }
        }

        public static bool IsOnLocalDrive(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            // This is a case-insensitive prefix match against drive roots such as C:\. A UNC path
            // like \\server\share or a relative path matches no drive and gives false.
            return Directory.GetLogicalDrives().ToList().Any(drive => path.ToUpper().StartsWith(drive.ToUpper()));
        }
    }
}
