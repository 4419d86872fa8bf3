/*
 * Shows a single-file Windows Forms open dialog and returns the chosen path.
 */
namespace GardeNor.Frame.Plugin.Domain
{
    using System.Windows.Forms;

    public class FileSelectorDialog : IFileSelector
    {
        public string Select(string fileSelectionTitle, string fileSelectionFilter, string initialDirectory)
        {
            using (var openFileDialog = new OpenFileDialog
            {
                Title = fileSelectionTitle,
                Filter = fileSelectionFilter,
                InitialDirectory = initialDirectory,
                CheckFileExists = true,
                ShowHelp = false,
                Multiselect = false
            })
            {
                // Cancel, or any result other than OK, yields string.Empty. CheckFileExists
                // restricts the choice to existing files, and the using block disposes the dialog.
                return openFileDialog.ShowDialog() == DialogResult.OK ? openFileDialog.FileName : string.Empty;
            }
        }
    }
}
