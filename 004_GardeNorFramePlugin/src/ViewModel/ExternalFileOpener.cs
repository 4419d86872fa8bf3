/*
 * Shows a file-open dialog for images of one extension as soon as it is constructed, starting in
 * the temp folder.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel
{
    public class ExternalFileOpener
    {
        private readonly string extension;
        private OpenFileDialog saveFileDialog;

        public ExternalFileOpener(string extension)
        {
            this.extension = extension;
            openDialog();
        }

        private void openDialog()
        {
            // The filter joins the localized label with the extension pattern: for "png" it is the
            // label followed by " (*.png)|*.png". ShowDialog blocks until the dialog closes.
            saveFileDialog = new OpenFileDialog
                             {
                                 AddExtension = true,
                                 DefaultExt = extension,
                                 InitialDirectory = Path.GetTempPath(),
                                 Filter = string.Format(
                                     new Loc("Properties:Open_Customer_Image_Filter").Text + " (*.{0})|*.{0}",
                                     extension),
                                 Title = new Loc("Properties:Open_Customer_Image_Title").Text
                             };
            saveFileDialog.ShowDialog();
        }
    }
}
