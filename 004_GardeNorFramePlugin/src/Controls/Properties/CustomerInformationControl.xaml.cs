/*
 * Manages the attached-documents list: adding, opening, saving a copy and removing documents, each
 * handled by the InformationModel taken from DataContext. Every row holds its list position in a
 * Tag or command parameter, taken from the ListBox alternation index, and each handler turns that
 * back into an int index for the model. Removal asks for confirmation first. Saving asks for a
 * target file through a Windows Forms dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.ViewModel.Properties;
using System.Windows.Forms;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Controls.Properties
{
    /// <summary>
    /// Interaction logic for CustomerInformationControl.xaml
    /// </summary>
    public partial class CustomerInformationControl : System.Windows.Controls.UserControl
    {
        public CustomerInformationControl()
        {
            InitializeComponent();
        }

        private void AttachmentDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Both the sender and the parameter are required. The parameter is the row's
            // alternation index as an int, so the cast below holds.
            if (sender != null && e.Parameter != null)
            {
                InformationModel infoModel = (InformationModel)this.DataContext;
                int index = (int)e.Parameter;

                if (index >= 0)
                {
                    // The question names the document's title. Only an OK answer deletes; any
                    // other result leaves the list unchanged.
                    _3S.CoDeSys.Core.PromptResult promptResult = UserMessage.PromptWithCancel(string.Format(new Localisation.Loc("Properties:Remove_Attachment_Question").Text, infoModel.AttachedDocuments[index].DocumentTitle));

                    if (promptResult == _3S.CoDeSys.Core.PromptResult.OK)
                    {
                        infoModel.DeleteAttachedDocument(infoModel.AttachedDocuments[index]);
                    }
                }
            }

            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if DataContext is not an InformationModel.
            InformationModel infoModel = (InformationModel)this.DataContext;
            infoModel.AddAttachment();
        }

        private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenAttachedDocument(sender);
        }

        private void OpenAttachedDocument(object sender)
        {
            int index;
            // Tag holds the row's alternation index, which equals the row's position because
            // AlternationCount is int.MaxValue; for example, the third row gives 2. If the Tag
            // does not parse, nothing happens.
            if (int.TryParse(((FrameworkElement)sender).Tag.ToString(), out index))
            {
                InformationModel infoModel = (InformationModel)this.DataContext;
                infoModel.OpenAttachedDocument(index);
            }
        }

        private void Button_Click_View(object sender, RoutedEventArgs e)
        {
            OpenAttachedDocument(sender);
        }

        private void Button_Click_SaveAs(object sender, RoutedEventArgs e)
        {
            int index;
            if (int.TryParse(((System.Windows.Controls.Button)sender).Tag.ToString(), out index))
            {
                InformationModel infoModel = (InformationModel)this.DataContext;
                AttachedDocument attachedDocument = infoModel.AttachedDocument(index);
                // With no document at that index there is nothing to save, so no dialog appears.
                if (attachedDocument == null)
                    return;

                // The dialog starts in the last selected path, with the attachment's own file name
                // filled in.
                string fileName = SelectTextFile(GardeNor.Frame.Plugin.Properties.Settings.Default.LastSelectedPath, attachedDocument.FileName);
                infoModel.SaveAsAttachedDocument(index, fileName);
            }
        }

        private string SelectTextFile(string initialDirectory, string filename)
        {
            using (SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = string.Format("{0} (*.*)|*.*", new Loc("Properties:CustomerInformation_AddAttachedDocument_AllFiles_txt").Text),
                InitialDirectory = initialDirectory,
                Title = new Loc("Properties:CustomerInformation_AddAttachedDocument_SaveFile_title").Text,
                FileName = filename
            })
                // Returns an empty string on cancel, and that empty string is still passed to
                // SaveAsAttachedDocument.
                return (dialog.ShowDialog() == DialogResult.OK) ? dialog.FileName : string.Empty;
        }
    }
}
