using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using _3S.CoDeSys;
using log4net;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Help;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel;

namespace GardeNor.Frame.Plugin.Classic
{
    /// <summary>
    /// This is the old navigation bar view as a pattern for the newer versions.
    /// </summary>
	public class WorkflowNavigationView : INotifyPropertyChanged, IDisposable
	{
		private const string ROOT_PATH_TO_LINKFILE = "NewGUI";

        readonly CanBeBusy busy = new CanBeBusy();

        readonly UserControl navigationControl;

        readonly System.Windows.Forms.Integration.ElementHost elementHost 
            = new System.Windows.Forms.Integration.ElementHost();

        readonly TD.SandDock.DockableWindow sandockWindow;

        readonly ISystemEngine systemEngine;

        HelpLinks helpLinks;

        public WorkflowNavigationView(ISystemEngine systemEngine)
        {
            this.systemEngine = systemEngine;
			
            this.navigationControl = new WorkflowNavigationControl
            {
                Model = this
            };

            this.elementHost.Child = this.navigationControl;
            this.elementHost.BackColor = System.Drawing.Pens.White.Color;
            this.navigationControl.VerticalContentAlignment = VerticalAlignment.Bottom;
            // The host height fixes the window height later set in AddToMainForm.
            this.elementHost.Height = (int)WindowSizes.MaxHeightOfWorkflowBarElements;

            this.sandockWindow = new TD.SandDock.DockableWindow();

            this.sandockWindow.BackColor = System.Drawing.Color.DodgerBlue;
            this.sandockWindow.AllowClose = false;
            this.sandockWindow.AllowCollapse = false;
            this.sandockWindow.AllowDrop = false;
            this.sandockWindow.Visible = true;
            this.sandockWindow.Dock = System.Windows.Forms.DockStyle.Top;

            // Keeps the WPF host as wide as the docked window whenever it resizes.
            this.sandockWindow.SizeChanged += (sender, args) =>
            {
                this.elementHost.Width = this.sandockWindow.Width;
            };
            
            this.elementHost.Parent = this.sandockWindow;
            
            this.helpLinks = new HelpLinks();
            // Links are read from the NewGUI folder under the root path; the path is concatenated
            // without a separator.
            this.helpLinks.ReadLinks(SpecialPaths.RootPath + ROOT_PATH_TO_LINKFILE);
        }

        /// <summary>
        /// Bind this in the WPF view! This is not compatible with the inheritance from the INotifyPropertyChanged which is requested by the model-interface.
        /// That's the reason why this tiny method implements this.
        /// </summary>
        public CanBeBusy Busy
        {
            get
            {
                return this.busy;
            }
        }


        /// <summary>
        /// ID of the selected item. This also references the order of the workflow-items.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Always reports index 2, so the bar shows that item as selected whatever was
                // clicked.
                return 2;
            }
            // This switches to the clicked workflow-item.
            set
            {
                // Index 2 is the current item and does nothing; values outside 0-4 are ignored.
                switch (value)
                {
                    case 0:
                        this.SwitchTo(Workflow.AllWorkflows.ProjectProperties);
                        break;

                    case 1:
                        this.SwitchTo(Workflow.AllWorkflows.MachineConfigurationWorkflow);
                        break;
                        
                    case 2:
                        break;

                    case 3:
						this.SwitchTo(Workflow.AllWorkflows.Commissioning);
                        break;
                    case 4:
                        this.SwitchTo(Workflow.AllWorkflows.Report);
                        break;
                }
            }
        }
		
		/// <summary>
		/// Editors are saved before the frame switches, and the busy flag covers both steps.
		/// </summary>
		private void SwitchTo(Workflow.AllWorkflows nextWorkflow)
		{
            this.busy.BeBusyWhile(() => {
			    this.systemEngine.SaveAllEditors();
                DoNotUseOnlyNeededForClassicView.ClassicFrameHost.Hide(nextWorkflow);
		    });
		}

        /// <summary>
        /// Historical command handler: this command is used for closing the open project
        /// and for switching back to the welcome screen.
        /// </summary>
        public void GoHome()
        {
            // Editors are saved before closing; the start screen is only shown if closing
            // succeeded.
            this.systemEngine.SaveAllEditors();
            bool wasClosingSuccessful = DoNotUseOnlyNeededForClassicView.ProjectService.ClosePrimaryProject();
            if (wasClosingSuccessful)
            {
                this.busy.BeBusyWhile(() => DoNotUseOnlyNeededForClassicView.ClassicFrameHost.Hide(Workflow.AllWorkflows.Start));
            }
        }

        /// <summary>
        /// Open the Help document.
        /// </summary>
		public void ShowHelp()
		{
            DoNotUseOnlyNeededForClassicView.HelpService.ShowIXMETORHelp();
		}

        /// <summary>
        /// Open a folder.
        /// </summary>
        /// <param name="title">The title to look up the folder.</param>
        public void OpenHelpLink(string title)
        {
			string link = this.helpLinks.GetLink(title);
            // Only existing directories are opened; unknown titles or missing folders do nothing.
            if ((link != null) && Directory.Exists(link))
			{ 
				GardeNor.Frame.Plugin.Util.ProcessStarter.ShellExecute(link);
			}
        }

        /// <summary>
        /// Not used anymore.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            // Accepts and drops subscribers, so no change notification is ever raised.
            add { }
            remove { }
        }

        public void Dispose()
        {
            // Detaches from the parent before disposing so the host form no longer holds the
            // controls.
            this.elementHost.Parent = null;
            this.elementHost.Dispose();

            this.sandockWindow.Parent = null;
            this.sandockWindow.Dispose();
        }

        /// <summary>
        /// Add the navigation bar toolbar to a CoDeSys form, into the top dock area.
        /// </summary>
        /// <param name="coDeSysMainForm">The main window of CoDeSys.</param>
        public void AddToMainForm(System.Windows.Forms.Form coDeSysMainForm)
        {
            this.sandockWindow.Parent = coDeSysMainForm;
            this.sandockWindow.Dock = System.Windows.Forms.DockStyle.Top;

            this.elementHost.Width = this.sandockWindow.Width;
            // The window height follows the fixed host height set in the constructor.
            this.sandockWindow.Height = this.elementHost.Height;
        }
	}
}
