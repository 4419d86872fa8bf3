/*
 * Sets up the WPF application, loading its markup-declared resources through InitializeComponent.
 */
using System.Windows;

namespace GardeNor.Frame.Plugin
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
