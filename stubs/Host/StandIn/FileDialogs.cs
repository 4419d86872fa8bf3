// Stand-in for the host's API: the host's file dialogs. A dialog takes the next queued path (the
// user's choice; null for cancel), else it is shown.
using System.Collections.Generic;
using System.Windows.Forms;

namespace _3S.CoDeSys.StandIn
{
    public static class FileDialogs
    {
        /// <summary>Paths the next file dialogs take, first in first out.</summary>
        public static Queue<string> Choices { get; } = new Queue<string>();

        /// <summary>The chosen file's path, or null when cancelled.</summary>
        public static string Ask(FileDialog dialog)
        {
            if (Choices.Count > 0)
                return Choices.Dequeue();
            return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
        }
    }
}
