/*
 * Code-behind for the start page, turning clicks and expander openings into calls on two workflow
 * objects. The owner assigns these objects after construction. Controller handles opening,
 * unpacking and creating projects and showing help. MachineWorkflow handles the controller tasks.
 * Most handlers first pass their sender to OnlineHelpProvider.SetTopParentHelpTopic and then
 * forward the request. The help list works through Selected events, and it attaches a mouse
 * handler while Examples is selected so that clicking that item again still opens it.
 */
using System.Windows;
using GardeNor.Frame.Plugin.Domain.Help;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Workflow.MachineWorkflows;


namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
	/// <summary>
	/// Interaction logic for StartControl.xaml
	/// </summary>
	public partial class StartControl
	{
		public StartControl()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Only the help-list handlers check this for null, so it must be assigned before the user
		/// can open or create a project.
		/// </summary>
		public IWorkflowBeforeProjectIsOpen Controller { get; set; }

        /// <summary>
        /// Dereferenced without a null check, so it must be assigned before the controller buttons
        /// are used.
        /// </summary>
        public IMachineWorkflow MachineWorkflow { get; set; }

		/// <summary>
		/// Opening the help section resets the list to Quick Overview. Selecting that item raises
		/// its Selected handler only if it was not already selected, so the direct call below still
		/// shows the overview in that case.
		/// </summary>
		private void Expander_Help_Expanded(object sender, RoutedEventArgs e)
		{
			this.ListViewItemExamples.IsSelected = false;
			this.ListViewItemELearning.IsSelected = false;
			this.ListViewItemTrainingManual.IsSelected = false;
			this.ListViewItemQuickView.IsSelected = true;

            if (this.Controller != null)
            {
                this.Controller.HelpQuickOverview();
            }
		}

        /// <summary>
        /// Bound to the Expanded event of the open section. Expanding it, including through
        /// HighlightOpenExisitingMachineButton, lists the last used projects.
        /// </summary>
        private void ShowMachine_Click(object sender, RoutedEventArgs e)
        {
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.Controller.BrowseLastUsedProjects();
        }

        /// <summary>
        /// Runs when the controller section is expanded and opens the machine workflow on
        /// Controller.
        /// </summary>
        private void MachineWorkflows_Click(object sender, RoutedEventArgs e)
        {
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.Controller.OpenMachineWorkflow();
        }

		private void QuickOverview_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            if (this.Controller != null)
            {
                this.Controller.HelpQuickOverview();
            }

		    // Leaving Examples detaches the re-click handler, so a later mouse press on Examples
		    // opens nothing until it is selected again.
		    this.ListViewItemExamples.PreviewMouseLeftButtonDown -= this.Examples_PreviewMouseLeftButtonDown;
		}

		private void Examples_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            if (this.Controller != null)
            {
                this.Controller.HelpExamples();
            }

		    // Selected fires only when the item becomes selected, not when an already selected
		    // item is clicked again. This preview handler is what reopens the examples on such a
		    // repeat click.
		    this.ListViewItemExamples.PreviewMouseLeftButtonDown += this.Examples_PreviewMouseLeftButtonDown;
		}

		private void ELearning_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            if (this.Controller != null)
            {
                this.Controller.HelpELearning();
            }

		    this.ListViewItemExamples.PreviewMouseLeftButtonDown -= this.Examples_PreviewMouseLeftButtonDown;
		}

		private void ListViewItemTrainingManual_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            if (this.Controller != null)
            {
                this.Controller.HelpTrainingManual();
            }

		    this.ListViewItemExamples.PreviewMouseLeftButtonDown -= this.Examples_PreviewMouseLeftButtonDown;
		}

        /// <summary>
        /// Attached only while Examples is the selected help item. It runs before selection
        /// changes, so the first click on Examples is served by Examples_Click alone.
        /// </summary>
        private void Examples_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.Controller != null)
            {
                this.Controller.HelpExamples();
            }
        }


		/// <summary>
		/// Expanding the section raises its Expanded event, so ShowMachine_Click runs and the last
		/// used projects are browsed. If the section is already open, nothing further happens.
		/// </summary>
		public void HighlightOpenExisitingMachineButton()
		{
			this.OpenExpander.IsExpanded = true;
		}

		/// <summary>
		/// Expanding the section raises Expander_Create_Expanded, which calls CreateNewMachine. An
		/// already expanded section raises no event.
		/// </summary>
		public void HighlightCreateNewMachineButton()
		{
		    this.CreateExpander.IsExpanded = true;
		}

		private void Example_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.Controller.CreateNewMachineFromExample();
		}

		private void PrefererredImplementation_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.Controller.CreateNewMachineFromPreferredImplementation();
		}

		private void Application_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.Controller.CreateNewMachineFromApplication();
		}

        /// <summary>
        /// Forwards directly to Controller and does not set a help topic first.
        /// </summary>
        private void CreateFromEmpty_Click(object sender, RoutedEventArgs e)
		{
		    this.Controller.CreateNewMachineFromEmptyProject();
		}

        private void CreateStandard_Click(object sender, RoutedEventArgs e)
		{
		    this.Controller.CreateStandardMachine();
		}

        private void StartFromExisting_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.Controller.CreateNewMachineFromExisting();
		}

		/// <summary>
		/// Runs on every expansion of the new-project section, before the user picks one of its
		/// create options.
		/// </summary>
		private void Expander_Create_Expanded(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.Controller.CreateNewMachine();
		}

		private void Browse_Existing_Click(object sender, RoutedEventArgs e)
		{
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
             this.Controller.OpenMachine();
		}

        private void DownloadToMachineButton_Click(object sender, RoutedEventArgs e)
        {
            this.MachineWorkflow.DownloadToMachine();
        }

        private void CommissionMachineButton_Click(object sender, RoutedEventArgs e)
        {
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.MachineWorkflow.CommissioningMachine();
        }

        private void UploadProjectButton_Click(object sender, RoutedEventArgs e)
        {
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.MachineWorkflow.CommissioningUploadProject();
        }

        /// <summary>
        /// Sets the help topic from the clicked item, then starts the firmware update on
        /// MachineWorkflow.
        /// </summary>
        private void UpdateFirmwareButton_Click(object sender, RoutedEventArgs e)
        {
            
                OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            
            this.MachineWorkflow.UpdateFirmware();
        }
        /// <summary>
        /// Forwards to Controller without a null check, so Controller must be set by the time this
        /// item is clicked.
        /// </summary>
        private void Extract_Archive_Click(object sender, RoutedEventArgs e)
        {
            this.Controller.ExtractArchiveAndWorkOnProject();
        }
    }
}
