/*
 * Backs the plugin's main WPF window. The constructor wires the classic frame's shutdown callback,
 * splitter drag handlers, expander resizers and the menu's data context, and the menu and command
 * handlers mostly pass the work to MainWindowModel. SetDataContext must run before the Loaded
 * event, because MainWindow_Loaded and RefreshMainWindowControls use mainFrame, which starts as
 * null. Closing can start on either side: the host calls OnClosing, which asks the model to close
 * the classic frame, or the classic frame shuts down and ClassicFrameHasBeenClosed invokes
 * closeCallback. The isClosing flag keeps the first path from triggering the second.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Controls;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Controls.OpenOrCreateProject;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Help;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin
{
    /// <summary>
    /// Interaction logic for MainWindowControl.xaml
    /// </summary>
    public partial class MainWindowControl : UserControl
    {
        private readonly IClassicFrameHost classicFrameHost;
        private readonly MainWindowModel model;
        private readonly ISpecialPaths specialPaths;
        private IMainFrame mainFrame = null;
        /// <summary>
        /// Does nothing until SetCallbackForClose replaces it, so Exit or a classic frame shutdown
        /// before then closes nothing.
        /// </summary>
        private Action closeCallback = () => { };
        /// <summary>
        /// True only while OnClosing runs; ClassicFrameHasBeenClosed checks it so a shutdown caused
        /// by OnClosing's own close request does not call closeCallback again.
        /// </summary>
        private bool isClosing = false;
        private readonly ISystemEngine systemEngine;

        public MainWindowControl(IClassicFrameHost classicFrameHost, MainWindowModel model, ISpecialPaths specialPaths, ISystemEngine systemEngine)
        {
            this.classicFrameHost = classicFrameHost;
            this.model = model;
            this.specialPaths = specialPaths;
            this.systemEngine = systemEngine;
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            // Registered in the constructor, before MainWindow_Loaded starts the classic frame, so
            // no shutdown of that frame goes unnoticed.
            this.classicFrameHost.SetCallbackOnShutDown(ClassicFrameHasBeenClosed);
            LeftGridSplitter.DragCompleted += LeftGridSplitter_DragCompleted;
            RightGridSplitter.DragCompleted += RightGridSplitter_DragCompleted;
            BottomGridSplitter.DragCompleted += BottomGridSplitter_DragCompleted;

            new ExpandableColumnResizer(RightExpander, RightColumnDefinition);
            new ExpandableColumnResizer(LeftExpander, LeftColumnDefinition);
            new ExpandableRowResizer(BottomExpander, BottomRowDefinition);

            GardeNorMenu.DataContext = model;

            OnlineHelpProvider.RegisterTopParentHelpProvider(this);
        }

        /// <summary>
        /// Keeps the frame for the Loaded and refresh handlers and makes it the binding source of
        /// the whole control; the menu keeps the model as its own DataContext, set in the
        /// constructor.
        /// </summary>
        public void SetDataContext(IMainFrame frame)
        {
            mainFrame = frame;
            DataContext = frame;
        }

        public void SetCallbackForClose(Action callbackToClose)
        {
            closeCallback = callbackToClose;
        }

        private void ClassicFrameHasBeenClosed()
        {
            if(!isClosing)
            {
                Close();
            }
        }

        private void Close()
        {
            closeCallback();
        }

        /// <summary>
        /// Stores the height only while the panel is expanded, so drags on a collapsed panel leave
        /// the remembered size unchanged. Convert.ToInt32 rounds halves to even, e.g. 180.5 becomes
        /// 180 and 180.6 becomes 181. The value stays in memory until OnClose saves Settings.
        /// </summary>
        void BottomGridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (BottomExpander.IsExpanded)
                Settings.Default.BottomPanelSize = Convert.ToInt32(BottomRowDefinition.Height.Value);
        }

        /// <summary>
        /// Same rule as the bottom splitter, applied to the right column width.
        /// </summary>
        void RightGridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (RightExpander.IsExpanded)
                Settings.Default.RightPanelSize = Convert.ToInt32(RightColumnDefinition.Width.Value);
        }

        void LeftGridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (LeftExpander.IsExpanded)
                Settings.Default.LeftPanelSize = Convert.ToInt32(LeftColumnDefinition.Width.Value);
        }

        public Grid PanelLeft
        {
            get { return panelLeft; }
        }

        public Grid PanelInCenter
        {
            get { return panelInCenter; }
        }

        public Grid PanelRight
        {
            get { return panelRight; }
        }

        /// <summary>
        /// Starts the classic frame first, then hides the bottom panel and stops it from being
        /// expanded, and only then loads projects or shows home; mainFrame must already have been
        /// set by SetDataContext.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            classicFrameHost.Start(); //start the classic frame
            
            //Hide Empty Panels
            mainFrame.IsBottomPanelExpanded = false;
            mainFrame.IsBottomPanelExpandable = false;
            
            //Load Projects
            model.WorkOnInitialProjectOrShowHome(); //load projects!
        }

        private void Home_Clicked(object sender, RoutedEventArgs e)
        {
            // Takes focus, then passes the clicked element to the help provider as the top-level
            // help topic before showing home.
            HomeButton.Focus();

            if (e.OriginalSource is DependencyObject)
            {
                OnlineHelpProvider.SetTopParentHelpTopic((DependencyObject) e.OriginalSource);
            }

            model.ShowHome();
        }

        private void Save_Clicked(object sender, RoutedEventArgs e)
        {
            // Makes a hidden placeholder visible and moves focus onto it, so the control being
            // edited loses focus and can commit its value before the model saves. The finally
            // block collapses the placeholder again even when saving throws.
            GetFocusOnSave.Visibility = Visibility.Visible;
            try
            {
                GetFocusOnSave.Focus();
                model.SaveCurrentProject();
            }
            finally
            {
                GetFocusOnSave.Visibility = Visibility.Collapsed;
            }
        }

        private void About_Clicked(object sender, RoutedEventArgs e)
        {
            model.ShowAbout();
        }

        private void Help_Clicked(object sender, RoutedEventArgs e)
        {
            model.ShowIXMETORHelp();
        }

        private void Preferences_Clicked(object sender, RoutedEventArgs e)
        {
            // Creates a new model and dialog on each click; ShowDialog blocks until the dialog
            // closes, with the main form as its owner.
            PreferencesModel preferencesModel = new PreferencesModel(specialPaths, systemEngine);
            var preferencesDialog = new PreferencesDialog(preferencesModel) { SizeToContent = SizeToContent.WidthAndHeight};
            WindowOwnerHelper.SetMainFormAsWindowOwner(preferencesDialog);
            preferencesDialog.ShowDialog();
        }

        private void Exit_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void OnClosing(System.ComponentModel.CancelEventArgs args)
        {
            // Cancels the close when the model cannot close the classic frame. The flag is reset
            // in finally, so a close request that throws does not leave later shutdown callbacks
            // ignored.
            isClosing = true;
            try
            {
                args.Cancel = !model.TryToCloseClassicFrame();
            }
            finally
            {
                isClosing = false;
            }
        }

        /// <summary>
        /// Persists the panel sizes recorded by the splitter handlers.
        /// </summary>
        public void OnClose()
        {
            Settings.Default.Save();
        }
        private void SaveAs_Clicked(object sender, RoutedEventArgs e)
        {
            model.SaveCurrentProjectAs();
        }

        /// <summary>
        /// Save and Save As are enabled only while a primary project is loaded.
        /// </summary>
        private void SaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = model.PrimaryProjectLoaded;
        }

        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = model.PrimaryProjectLoaded;
        }

        private void Help_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SaveSendArchive_Clicked(object sender, RoutedEventArgs e)
        {
            model.SaveSendCurrentProjectAsArchive();
        }

        private void Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RefreshMainWindowControls();
        }

        /// <summary>
        /// Refreshes the tree of the first BrowseMachineProjectControl among the frame's current
        /// controls and stops there; when there is none, nothing happens.
        /// </summary>
        public void RefreshMainWindowControls()
        {
            {
                foreach (System.Windows.Controls.Control control in mainFrame.CurrentControls)
                {
                    var browseMachineProjectControl = control as BrowseMachineProjectControl;
                    if (browseMachineProjectControl != null)
                    {
                        browseMachineProjectControl.RefreshTreeView();
                        break;
                    }
                }
            }
        }

        private void Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens the button's own context menu on a normal click instead of waiting for a right
        /// click.
        /// </summary>
        private void HelpButton_Clicked(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                ((Button) sender).ContextMenu.IsOpen = true;
            }
        }
        
        /// <summary>
        /// Each help entry differs only in the fixed name it hands to OpenHelpLink.
        /// </summary>
        private void Help_Examples_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Examples");
        }

        private void Help_ELearning_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("E-Learning");
        }

        private void Help_QuickOverview_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Quick Overview");
        }

        private void Help_TrainingManual_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Training Manual");
        }

        private void Help_Documentation_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Documentation");
        }
    }
}
