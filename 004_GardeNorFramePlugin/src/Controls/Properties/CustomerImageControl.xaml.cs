/*
 * Routes the panel's button clicks to the InformationModel held in the DataContext. Add and change
 * both call AddImage, while remove first asks the user and calls RemoveCustomerImage only on OK.
 * The control keeps no state of its own, so the DataContext must be an InformationModel before any
 * button is clicked.
 */
namespace GardeNor.Frame.Plugin.Controls.Properties
{
    using GardeNor.Frame.Plugin.Localisation;
    using System.Windows;
    using System.Windows.Controls;
    using GardeNor.Frame.Plugin.ViewModel.Properties;
    using _3S.CoDeSys.Core;

    /// <summary>
    /// Interaction logic for CustomerImageControl.xaml
    /// </summary>
    public partial class CustomerImageControl : UserControl
    {
        public CustomerImageControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Handle the AddImageButton click event
        /// </summary>
        private void addImage_Clicked(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type makes this cast throw, and a null one fails at the
            // call below.
            InformationModel infoModel = (InformationModel)this.DataContext;

            infoModel.AddImage();
        }

        private void image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handel the changeImageButton click event
        /// </summary>
        private void changeImage_Clicked(object sender, RoutedEventArgs e)
        {
            InformationModel infoModel = (InformationModel)this.DataContext;

            // Change reuses AddImage, so the add and change buttons behave the same.
            infoModel.AddImage();
        }

        /// <summary>
        /// Handle the removeImageButton click event
        /// </summary>
        private void removeImage_Clicked(object sender, RoutedEventArgs e)
        {
            // The cast runs before the prompt, so a wrong DataContext throws before the user is
            // asked.
            InformationModel infoModel = (InformationModel)this.DataContext;
            PromptResult res = UserMessage.PromptWithCancel(new Loc("Properties:Remove_Customer_Image_msg").Text);
            // Cancel, or any result other than OK, leaves the image as it is.
            if (res == PromptResult.OK)
            {
                infoModel.RemoveCustomerImage();
            }
        }
    }
}
