/*
 * Forwards a language choice from the combo box to the LanguageSelectionModel held as DataContext,
 * passing both the culture newly selected and the one it replaced.
 */
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.ViewModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls
{
    /// <summary>
    /// Interaction logic for LanguageSelectionControl.xaml
    /// </summary>
    public partial class LanguageSelectionControl : UserControl
    {
        public LanguageSelectionControl()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LanguageSelectionModel currentContext = this.DataContext as LanguageSelectionModel;

			CultureInfo newLanguage = null;
			CultureInfo oldLanguage = null;

            // Only the first added item counts, and only if it is a LanguageInfo; otherwise
            // newLanguage stays null.
            if (e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] is CoDeSys.LanguageInfo)
            {
                newLanguage = (e.AddedItems[0] as CoDeSys.LanguageInfo).CultureInfo;
            }

			// On the first selection nothing is removed, so oldLanguage is null and SelectLanguage
			// gets no previous culture.
			if (e.RemovedItems != null && e.RemovedItems.Count > 0 && e.RemovedItems[0] is CoDeSys.LanguageInfo)
            {
                oldLanguage = (e.RemovedItems[0] as CoDeSys.LanguageInfo).CultureInfo;
            }

            currentContext.SelectLanguage(newLanguage, oldLanguage);
        }
	}
}
