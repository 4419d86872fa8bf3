/*
 * Shows the project details of an InformationModel and opens the detailed-information file when
 * its button is clicked. The Model setter must run before any click: it stores the model for the
 * handler and also makes it the binding source.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel.Properties;
using System.Diagnostics;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.Controls.Properties
{
    /// <summary>
    /// Interaction logic for InformationControl.xaml
    /// </summary>
    public partial class InformationControl : System.Windows.Controls.UserControl
    {
        InformationModel model;

        public InformationControl()
        {
            InitializeComponent();
        }

        public InformationModel Model
        {
            set
            {
                // The model is kept in a field as well as in DataContext, so the click handler can
                // read the path without casting.
                model = value;
                this.DataContext = model;
            }
        }
        
        private void detailed_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (model.ProjectDetailInformationPath.Exists)
                {
                    // Only the file name is set, so the shell opens the file with its associated
                    // application. If the path does not exist, nothing happens and no message
                    // appears.
                    using (Process p = new Process())
                    {
                        p.StartInfo.FileName = model.ProjectDetailInformationPath.ToString();
                        p.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                UserMessage.PromptError(string.Format(new Loc("Properties:Detailed_Information_Not_Opened_Msg").Text, model.ProjectDetailInformationPath));
                Log.Error("Detail Information could not be opened from " + model.ProjectDetailInformationPath, ex);
            }
            e.Handled = true;
        }

    }
}
