/*
 * A user control whose XAML holds only an empty StackPanel named InformationStackPanel; the
 * constructor just loads that markup.
 */
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    /// <summary>
    /// Interaction logic for GeneralInfoControl.xaml
    /// </summary>
    public partial class GeneralInfoControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralInfoControl"/> class.
        /// </summary>
        public GeneralInfoControl()
        {
            InitializeComponent();
        }
    }
}
