/*
 * Code-behind for the preferred-implementation questionnaire, which binds to the model and passes
 * the Recommend and Clear button clicks on to it.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    public partial class PIQuestionsControl 
    {
        private readonly PreferredImplementationModel model;

        public PIQuestionsControl(PreferredImplementationModel model)
        {
            this.model = model;

            // The model is marked busy before the visual tree is built and cleared in the Loaded
            // handler, so the busy state covers the whole time the control is loading.
            model.Busy.BeBusy();
            InitializeComponent();

            DataContext = model;
        }

        private void PIQuestionsControl_Loaded(object sender, RoutedEventArgs e)
        {
            model.Busy.BeNotBusy();
        }

        private void Answer_Changed(object sender, SelectionChangedEventArgs e)
        {
        }

        private void Recommend_Click(object sender, RoutedEventArgs e)
        {
            model.RecalculateRecommendation();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            model.ClearAnswers();
        }
    }
}
