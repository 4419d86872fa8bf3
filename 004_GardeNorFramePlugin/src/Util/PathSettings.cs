/*
 * Exposes the preferred and last-selected paths by reading and writing the application settings
 * directly, so every instance shares the same values. Nothing here saves the settings.
 */
using System;

namespace GardeNor.Frame.Plugin.Util
{
    public class PathSettings : IPathSettings
    {
        /// <summary>
        /// Runs once per application domain before first use. An empty preferred path falls back to
        /// the user's personal folder. LastSelectedPath is then reset to the preferred path, so a
        /// stored last selection is replaced at each start.
        /// </summary>
        static PathSettings()
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.PreferredPath))
            {
                Properties.Settings.Default.PreferredPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            Properties.Settings.Default.LastSelectedPath = Properties.Settings.Default.PreferredPath;
        }

        #region IPathSettings Members

        public string PreferredPath
        {
            get { return Properties.Settings.Default.PreferredPath; }
            set { Properties.Settings.Default.PreferredPath = value; }
        }

        public string LastSelectedPath
        {
            get { return Properties.Settings.Default.LastSelectedPath; }
            set { Properties.Settings.Default.LastSelectedPath = value; }
        }

        #endregion  
    }
}
