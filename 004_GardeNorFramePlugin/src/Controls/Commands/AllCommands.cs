/*
 * Holds shared RoutedCommand instances so that views and command bindings refer to the same
 * objects.
 */
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Commands
{
    /// <summary>
    /// The one place where the commands for saving, saving as, etc. are managed.
    /// </summary>
    public static class AllCommands
    {
        /// <summary>
        /// The owner type passed to each constructor is AllCommands itself.
        /// </summary>
        public static RoutedCommand SaveAs = new RoutedCommand("SaveAs", typeof(AllCommands));
        public static RoutedCommand Save = new RoutedCommand("Save", typeof(AllCommands));
        public static RoutedCommand Help = new RoutedCommand("Help", typeof(AllCommands));
        /// <summary>
        /// The field is GoHome but the command's registered Name is "Home".
        /// </summary>
        public static RoutedCommand GoHome = new RoutedCommand("Home", typeof(AllCommands));
        public static RoutedCommand SaveSendArchive = new RoutedCommand("SaveSendArchive", typeof(AllCommands));
    }
}
