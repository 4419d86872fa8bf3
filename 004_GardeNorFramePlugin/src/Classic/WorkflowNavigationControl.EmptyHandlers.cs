namespace GardeNor.Frame.Plugin.Classic
{
    /// <summary>
    /// This class actually implements the navigation bar control via WPF - so this is the control that will be shown inside the NavigationBar
    /// It's all about reacting to the events in the user interface...
    /// </summary>
    public partial class WorkflowNavigationControl
    {
        /// <summary>
        /// Empty handlers kept so members referenced by the WPF view still resolve.
        /// </summary>
        void Configure_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
        }

        public void OpenConfigurationMenu()
        {
        }

        public void Configuration()
        {
        }

        public void ConfigurationXmlContainer()
        {
        }
    }
}
