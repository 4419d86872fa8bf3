/*
 * Drives the toggle between the main window and the classic window using recording fakes for the
 * workflow chains and the classic frame host. Switches records every requested workflow. Host
 * sends both SwitchTo and Hide to a delegate that the test points at the toggle's hide handler, so
 * a custom command leaving the classic view runs the real hide path. The first test shows the
 * classic view, executes four commands by guid and checks which workflow each one requests. The
 * second checks the fallback when no project is open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;
using Xunit;

namespace Tests.Part004
{
    /// <summary>
    /// Leaving the classic view through the host's custom commands. ClassicFrameHost's navigation bar
    /// is WPF (its Show adds it and its Hide disposes of it), so the host is replaced by one that starts
    /// hiding as ClassicFrameHost.Hide starts: with the hide callback Runner gives it.
    /// </summary>
    public class ClassicViewTests
    {
        /// <summary>The workflow chains (the top one and WorkOnProject's), whose screens are WPF: record the switches.</summary>
        private class Switches : IWorkflowChain, IWorkOnProject
        {
            /// <summary>
            /// Holds every SwitchTo request in call order. IsCurrentlySwitchedToAnyWorkflow becomes
            /// true after the first one.
            /// </summary>
            public readonly List<AllWorkflows> To = new List<AllWorkflows>();
            public bool IsCurrentlySwitchedToAnyWorkflow { get { return To.Count > 0; } }
            public event Action<AllWorkflows> WorkflowItemChanged;
            public void SwitchTo(AllWorkflows nextWorkflowItem) { To.Add(nextWorkflowItem); }
            public void CleanUp() { }
            public void Add(IWorkflowItem item, IMainFrame frame, AllWorkflows allWorkflows) { }
        }

        private class Host : IClassicFrameHost
        {
            public Action<AllWorkflows> Hide;
            /// <summary>
            /// Both routes call the Hide delegate, so it must be assigned before either route is
            /// used, or a NullReferenceException follows.
            /// </summary>
            public void SwitchTo(AllWorkflows nextWorkflow) { Hide(nextWorkflow); }
            void IClassicFrameHost.Hide(AllWorkflows switchToThisWorkflowItem) { Hide(switchToThisWorkflowItem); }
            public void SetCallbackOnShutDown(Action callback) { }
            public void Start() { }
            public void InitialShow() { }
            public void Show() { }
            public bool TryToCloseClassicFrame() { return true; }
            public bool IsWorkflowNavigationViewVisible { get; set; }
            public void BringPopupsToForeground() { }
        }

        [Fact]
        public void EachCustomCommandLeavesTheClassicViewForItsWorkflow()
        {
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            projects.OpenAsPrimaryProject(ProjectTests.Conveyor());
            // As Runner joins them; the main window is a plain form here (MainWindowForm hosts the WPF main control).
            Switches chain = new Switches(), workOnProject = new Switches();
            var before = new WorkflowBeforeProjectIsOpen(projects) { WorkflowChain = chain };
            // The classic form gets fixed bounds so the test can check that the main window takes
            // them over when it returns.
            Form mainWindow = new Form(), classic = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(40, 30, 700, 500) };
            var toggle = new ComposedToggleClassic(new ToggleClassic(before, projects, workOnProject), new ToggleForms(), mainWindow);
            // The host is static and global, so it is reset to null in finally.
            DoNotUseOnlyNeededForClassicView.ClassicFrameHost = new Host { Hide = next => toggle.CallInHide(next, classic) };
            // The commands run in this order, and the nth command must request the nth workflow in
            // the assertion after the loop.
            var commands = new[] { "{72826157-C7C6-4cc9-8E4F-2EA1A7AD2239}", "{5C7B4680-8B2D-4417-B08F-D79F75EC5E02}",
                "{63394CE5-9E38-443e-AFFA-A0FEBCAC837C}", "{6459366D-9E25-442f-A4F9-F2A31DE53148}" };

            try
            {
                foreach (string command in commands)
                {
                    // Shows the classic view again on each pass, which hides the main window.
                    toggle.CallInShow(classic);
                    Assert.False(mainWindow.Visible);

                    ((IStandardCommand)ComponentManager.Singleton.CreateInstance(new Guid(command))).ExecuteBatch(new string[0]);

                    Assert.True(mainWindow.Visible);
                    // The main window returns with the classic window's bounds, here 40,30
                    // 700×500.
                    Assert.Equal(classic.Bounds, mainWindow.Bounds);
                }
                Assert.Equal(new[] { AllWorkflows.Commissioning, AllWorkflows.MachineConfigurationWorkflow, AllWorkflows.ProjectProperties, AllWorkflows.Report }, workOnProject.To.ToArray());
                // The top chain may be asked for WorkOnProject once per command; Distinct reduces
                // the repeats so the check is that it is the only workflow requested.
                Assert.Equal(new[] { AllWorkflows.WorkOnProject }, chain.To.Distinct().ToArray());
            }
            finally
            {
                DoNotUseOnlyNeededForClassicView.ClassicFrameHost = null;
                mainWindow.Dispose();
                classic.Dispose();
            }
        }

        [Fact]
        public void LeavingTheClassicViewWithNoProjectOpenShowsTheStartPage()
        {
            // Closes every project, so switching back finds no primary project.
            foreach (IProject open in SystemInstances.Engine.Projects.Projects.ToArray())
                open.Close();
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            Switches chain = new Switches(), workOnProject = new Switches();

            // Switching back from Report with no project open goes to Start on the top chain and
            // never reaches WorkOnProject.
            new ToggleClassic(new WorkflowBeforeProjectIsOpen(projects) { WorkflowChain = chain }, projects, workOnProject).CallWhenSwitchingBackFromClassic(AllWorkflows.Report);

            Assert.Equal(new[] { AllWorkflows.Start }, chain.To.ToArray());
            Assert.Empty(workOnProject.To);
        }
    }
}
