/*
 * Edits a PreferencesModel through data binding and commits it only when Save is pressed. The
 * model becomes the DataContext before InitializeComponent, so the bindings find their source
 * while the XAML loads. On Save, the path and polling-interval boxes are checked for binding
 * errors, and the method returns without saving if either has one. The browse button opens a
 * Windows Forms folder picker and writes the chosen path into the path box, which the binding then
 * pushes into the model.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Controls
{
    public partial class PreferencesDialog
    {
        private readonly PreferencesModel preferencesModel;

        public PreferencesDialog(PreferencesModel preferencesModel)
        {
            this.preferencesModel = preferencesModel;
            DataContext = preferencesModel;
            InitializeComponent();
            Loaded += PreferencesDialog_Loaded;
        }

        private void PreferencesDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The binding expression can still be null here, so the handler unsubscribes only once
            // it exists and otherwise tries again on a later Loaded event.
            if (textBoxPreferredPath.GetBindingExpression(TextBox.TextProperty) != null)
            {
                Loaded -= PreferencesDialog_Loaded;
                // Pushes the initial text back into the model once, so binding validation runs on
                // the stored value before the user types.
                textBoxPreferredPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private void Button_Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Save_OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Focus moves to the box being checked, so the user lands on it if its error stops the
            // save.
            textBoxPreferredPath.Focus();
            if (Validation.GetHasError(textBoxPreferredPath))
                return;

            textBoxPollingIntervall.Focus();
            if (Validation.GetHasError(textBoxPollingIntervall))
                return;

            // Settings change only here; Cancel closes without calling SaveSettings, so edits held
            // in the model are dropped.
            preferencesModel.SaveSettings();
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            textBoxPreferredPath.Text = SelectFolder(textBoxPreferredPath.Text);
        }

        private static string SelectFolder(string initialDirectory)
        {
            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
                                          {
                                              Description = new Loc("Default:Preferences_Select_Folder_Dialog_txt").Text,
                                              SelectedPath = initialDirectory,
                                              ShowNewFolderButton = true
                                          })
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The picked folder is converted by PathTransformer before it is shown; on Cancel
                    // the old text is returned unchanged.
                    return PathTransformer.SystemPathToLocatedPath(folderBrowserDialog.SelectedPath);
                }
            }

            return initialDirectory;
        }

        private void Button_Options_OnClick(object sender, RoutedEventArgs e)
        {
            preferencesModel.ShowOptionsDialog();
        }
    }
}
