/*
 * Windows Forms window that embeds a WPF control through an ElementHost sized to fill the client
 * area, and keeps its title in step with the project service. The constructor wires the load and
 * closing handlers and the project events. The WPF control must be assigned through Control before
 * the window closes or receives a device-change message, because the closing handler and WndProc
 * both call into it. Window size and maximised state are written to user settings on closing and
 * read back on load. Device arrival or removal refreshes the hosted control, and activation brings
 * the classic frame host's popups forward.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace GardeNor.Frame.Plugin
{
    /// <summary>
    /// The main window that hosts the Frame's MainWindowControl
    /// </summary>
    public class MainWindowForm : Form, IMainWindow
    {
        private readonly CoDeSys.IProjectService projectService;
        private readonly ElementHost host;
        private MainWindowControl control;
        /// <summary>
        /// Base title captured once from the classic frame host; every later title is built as an
        /// optional project prefix plus this text.
        /// </summary>
        private readonly string originalWindowTitle;
        private readonly Classic.ClassicFrameHost classicFrameHost;

        /// <summary>
        /// Message and WParam codes checked in WndProc; only the arrival and remove-complete codes
        /// cause a refresh.
        /// </summary>
        private const int WM_DEVICECHANGE      = 537;
        private const int DBT_DEVICEARRIVAL    = 32768;
        private const int DBT_DEVICEREMOVECOMPLETE = 32772;


        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindowForm));
            this.SuspendLayout();
            // 
            // MainWindowForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1298, 782);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainWindowForm";
            this.Text = "MainWindowForm";
            this.ResumeLayout(false);

        }
        #endregion

        private IContainer components = null;

        public MainWindowForm(CoDeSys.IProjectService projectService, Classic.ClassicFrameHost classicFrameHost)
        {
            this.projectService = projectService;

            InitializeComponent();

            Name = "MainWindow";

            // must be called after initializeComponent so that nothing overwrites the title afterwards.
            originalWindowTitle = classicFrameHost.GetWindowTitle();
            this.classicFrameHost = classicFrameHost;


            Load += this.MainWindowForm_Load;
            Closing += this.MainWindowForm_Closing;

            host = new ElementHost();
            Controls.Add(host);

            // The host must exist before this call; sizing it now makes it fill the designer
            // client area before any resize event, and later resizes go through SizeChanged.
            ApplySize();
            SizeChanged += this.MainWindowForm_SizeChanged;

            projectService.PrimaryProjectChanged += projectService_PrimaryProjectChanged;
            projectService.DirtyChanged += projectService_DirtyChanged;

            // Shows the bare original title until a project event arrives.
            SetWindowTitle(null, false);
        }

        private void projectService_DirtyChanged(Domain.IProject project)
        {
            UpdateWindowTitle();
        }

        private void MainWindowForm_Closing(object sender, CancelEventArgs e)
        {
            SaveWindowSize();

            control.OnClosing(e);
        }

        private void SaveWindowSize()
        {
            // Skipped when minimised so a minimised size is never stored. When maximised,
            // RestoreBounds supplies the normal size, so a window maximised from 1000×700 stores
            // height 700, width 1000 and the flag true.
            if (!(WindowState == FormWindowState.Minimized))
            {
                Frame.Plugin.Properties.Settings.Default.MainHeight = WindowState == FormWindowState.Maximized ? RestoreBounds.Height : Height;
                Frame.Plugin.Properties.Settings.Default.MainWidth = WindowState == FormWindowState.Maximized ? RestoreBounds.Width : Width;
                Frame.Plugin.Properties.Settings.Default.MainWindowMaximized = WindowState == FormWindowState.Maximized;
            }
        }

        private void MainWindowForm_Load(object sender, EventArgs e)
        {
            RestoreWindowSize();
        }

        private void RestoreWindowSize()
        {
            // Normal is forced first so Height and Width set the normal size; maximising
            // afterwards keeps that size as the restore size.
            WindowState = FormWindowState.Normal;
            Height = Frame.Plugin.Properties.Settings.Default.MainHeight;
            Width = Frame.Plugin.Properties.Settings.Default.MainWidth;
            if (Frame.Plugin.Properties.Settings.Default.MainWindowMaximized)
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        private void MainWindowForm_SizeChanged(object sender, EventArgs e)
        {
            ApplySize();
        }

        private void ApplySize()
        {
            host.Width = ClientSize.Width;
            host.Height = ClientSize.Height;
        }

        private void projectService_PrimaryProjectChanged(CoDeSys.IProjectService ignore)
        {
            UpdateWindowTitle();
        }

        private void UpdateWindowTitle()
        {
            if (projectService.HasPrimaryProject)
            {
                // LastIndexOf gives -1 when there is no separator, so +1 yields 0 and the whole
                // path is used. For "a\b.proj" the separator is at 1, so the name starts at 2 and
                // is "b.proj".
                int sepIndex = projectService.PrimaryProject.Path.LastIndexOf(Path.DirectorySeparatorChar) + 1;
                SetWindowTitle(projectService.PrimaryProject.Path.Substring(sepIndex), projectService.PrimaryProject.IsDirty);
            }
            else
            {
                SetWindowTitle(null, false);
            }
        }

        /// <summary>
        /// Sets the WPF MainWindowControl that is displayed in this MainWindowForm.
        /// </summary>
        public MainWindowControl Control
        {
            set
            {
                // Stores the control for the closing and device-change handlers, makes it the
                // hosted WPF content and lets it close this form. Its OnClosing runs while the
                // form is closing, and OnClose runs after the form has closed.
                control = value;
                host.Child = value;
                value.SetCallbackForClose(() => Close());
                Closed += (sender, args) => value.OnClose();
            }
        }

        private void SetWindowTitle(string projectName, bool isDirty)
        {
            // With name "b.proj" and dirty, the title is "b.proj* - " followed by the original
            // title. With no name, the title is just the original title.
            var sep = isDirty ? "*" + " - " : " - ";
            string pre = projectName != null ? projectName + sep : string.Empty;
            var title = pre + originalWindowTitle;
            Text = title;
        }

        public void BringToFrontAgain()
        {
            Activate();
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Base handling runs first, so every message is processed normally before the
            // device-change check.
            base.WndProc(ref m);
            var msg = m.Msg;
            if(msg != WM_DEVICECHANGE)
                return;

            if ( (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE) || (m.WParam.ToInt32() == DBT_DEVICEARRIVAL) )
                control.RefreshMainWindowControls();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (classicFrameHost != null)
            {
                // Runs on every activation so the host's popups are not left behind this window.
                classicFrameHost.BringPopupsToForeground();
            }
        }
    }
}
