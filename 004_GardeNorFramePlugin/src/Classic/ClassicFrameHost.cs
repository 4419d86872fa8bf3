/*
 * Hosts a CoDeSys frame's form and moves it between hidden and shown as the user switches
 * workflows. Start runs once: it installs the frame in the system engine, subscribes to its Closed
 * event, and shows the form with no taskbar entry; it then views devices, pumps messages and hides
 * the form again. Show brings the form forward, rebuilds the workflow navigation bar, runs the
 * show callback, hands keyboard handling to CoDeSys and switches to the classic layout. Hide and
 * SwitchTo reverse this and pass the chosen workflow to the hide callback. The closed flag, set
 * only by the Closed handler, tells TryToCloseClassicFrame whether a close went through.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Interop;
using _3S.CoDeSys.Core.Views;
using GardeNor.Frame.Plugin.CoDeSys;
using static GardeNor.Frame.Plugin.Classic.DoNotUseOnlyNeededForClassicView;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.Workflow;

namespace GardeNor.Frame.Plugin.Classic
{
    public class ClassicFrameHost : IClassicFrameHost
    {
        public static readonly Guid ORIGINAL_FRAME_GUID = new Guid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}");
        private readonly ISystemEngine systemEngine;

        /// <summary>
        /// Set only by Form_Closed; TryToCloseClassicFrame reads it right after Form.Close() to
        /// learn whether the close was carried out or cancelled.
        /// </summary>
        private bool classicFormAlreadyClosed;
        /// <summary>
        /// The three callbacks start as no-ops so they can be invoked without null checks until the
        /// setters replace them.
        /// </summary>
        private Action callbackOnShutdown = () => { };
        private Action<AllWorkflows, Form> callInHide = (nextWorkflow, form) => { };
        private Action<Form> callInShow = (form) => { };
        /// <summary>
        /// Set to null only after a completed close; most members use it without a null check.
        /// </summary>
        private ICodeSysFrame classicFrame;
        private bool hasBeenStarted;
        /// <summary>
        /// Non-null exactly while a navigation bar is attached to the form;
        /// IsWorkflowNavigationViewVisible reports this.
        /// </summary>
        private WorkflowNavigationView navigationView;
        /// <summary>
        /// Shared by Start and InitialShow so the first show-and-hide sequence runs at most once,
        /// whichever of them runs first.
        /// </summary>
        private bool initialShowCompleted = false;

        public ClassicFrameHost(ICodeSysFrame classicFrame, ISystemEngine systemEngine)
        {
            this.classicFrame = classicFrame;
            this.systemEngine = systemEngine;
        }

        public void Start()
        {
            // A second call throws, because the Closed handler would otherwise be subscribed twice
            // and the frame reinstalled.
            if (hasBeenStarted)
            {
                throw new InvalidOperationException("Can only be started once");
            }

            hasBeenStarted = true;

            // Keyboard handling stays away from CoDeSys while the frame is hidden; Show hands it
            // over and Hide takes it back.
            SwitchKeyHandling.StopGivingKeyHandlingToCoDeSys();

            systemEngine.Frame = classicFrame;
            classicFrame.Form.Closed += Form_Closed;

            SetIcon();
            classicFrame.Form.Activate();
            classicFrame.Form.Focus();
            classicFrame.Form.BringToFront();
            classicFrame.Form.ShowInTaskbar = false;
            // The form is shown without a taskbar button and made to view devices, then hidden
            // again once pending messages are processed.
            classicFrame.Form.Show();

            systemEngine.ViewDevices();
                        
            // Lets the window messages queued by Show and ViewDevices be handled while the form is
            // still visible, before it is hidden.
            Application.DoEvents();
            
            classicFrame.Form.Visible = false;
            initialShowCompleted = true;
        }
        
        public void Show()
        {
            // If Show comes before Start, InitialShow does the same show-and-hide once, but
            // without engine setup, the Closed subscription, the icon or ViewDevices.
            if (!initialShowCompleted)
            {
                InitialShow();
            }

            classicFrame.Form.Activate();
            classicFrame.Form.Focus();
            classicFrame.Form.BringToFront();
            // Disposes any existing bar before adding a new one, so repeated Show calls keep a
            // single bar.
            AddViewsForProgramming();
            // The show callback receives the form before keyboard handling is handed over and
            // before the form becomes visible.
            callInShow(classicFrame.Form);

            SwitchKeyHandling.StartGivingKeyHandlingToCoDeSys();
            
            if (!classicFrame.Form.ShowInTaskbar)
            {
                // Restores the taskbar button that the first show turned off.
                classicFrame.Form.ShowInTaskbar = true;
            }
            classicFrame.Form.Visible = true;
            classicFrame.SwitchToClassic();
        }
        
        public void Hide(AllWorkflows switchToThisWorkflowItem)
        {
            // The hide callback runs first, while the form is still visible and its bar still
            // attached, and receives the workflow being switched to.
            callInHide(switchToThisWorkflowItem, classicFrame.Form);
            SwitchKeyHandling.StopGivingKeyHandlingToCoDeSys();

            HideWithoutSwitchback();
            
            systemEngine.CloseAllFormsOwnedByClassicFrame();

            // The taskbar flag is left true after hiding; only the first show clears it.
            classicFrame.Form.ShowInTaskbar = true;
            classicFrame.SwitchBackFromClassic();
        }

        /// <summary>
        /// Command values for the Win32 GetWindow call; this class passes GW_ENABLEDPOPUP.
        /// </summary>
        public enum uCmd : uint
        {
            GW_HWNDFIRST = 0,
            GW_HWNDLAST = 1,
            GW_HWNDNEXT = 2,
            GW_HWNDPREV = 3,
            GW_OWNER = 4,
            GW_CHILD = 5,
            GW_ENABLEDPOPUP = 6,
        }

        [DllImport("user32.dll", EntryPoint = "BringWindowToTop", CharSet = CharSet.Auto)]
        private static extern bool BringWindowToTop(int hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindow", CharSet = CharSet.Auto)]
        static extern int GetWindow(int hWnd, ClassicFrameHost.uCmd uCmd);

        [DllImport("user32.dll", EntryPoint = "GetParent", CharSet = CharSet.Auto)]
        private static extern int GetParent(int hWnd);
        
        /// <remarks>
        /// A parent window cannot be closed while its child windows exist.
        /// Bring Popups to foreground:
        /// The popup needs to be closed before the parent can be closed
        /// </remarks>
        private static bool BringPopupsToForeground(int parentWindowHandle)
        {
            bool success = false;

            try
            {
                // With GW_ENABLEDPOPUP, GetWindow returns the first enabled popup owned by the
                // window. If there is none, it returns the window's own handle, which is why the
                // handle is compared with the parent below.
                int windowOwnedByDriverFrame = GetWindow(parentWindowHandle, uCmd.GW_ENABLEDPOPUP);
                if (windowOwnedByDriverFrame != 0)
                {
                    Control windowFormControl = Control.FromHandle(new IntPtr(windowOwnedByDriverFrame));
                    // Raises the popup only if it is not the parent itself and is not a .NET
                    // control named AddDeviceFormEx; native windows (FromHandle returns null) are
                    // always raised.
                    if (windowOwnedByDriverFrame != parentWindowHandle && (windowFormControl == null || windowFormControl.Name != "AddDeviceFormEx"))
                    {
                        // Window owned by driver frame can not find itself
                        success = BringWindowToTop(windowOwnedByDriverFrame);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as false rather than thrown.
                Log.Error(e);
            }

            return success;
        }

        public bool TryToCloseClassicFrame()
        {
            // A frame already dropped or closed counts as successfully closed.
            if (classicFrame == null)
                return true;
            if (classicFormAlreadyClosed)
                return true;

            // When the close is not cancelled, Closed fires during this call, so Form_Closed has
            // set the flag before the check below.
            classicFrame.Form.Close();

            if (!classicFormAlreadyClosed)
            {
                // A cancelled close leaves the frame alive but hidden, and false is returned.
                classicFrame.Form.Visible = false;
            }
            else
            {
                // Dropping the reference makes every later call return true at the first check.
                classicFrame = null;
            }
            return classicFormAlreadyClosed;
        }

        public void SetCallbackOnShutDown(Action callback)
        {
            callbackOnShutdown = callback;
        }

        public void BringPopupsToForeground()
        {
            // Skips the popup search once the frame has been closed or released.
            if (classicFrame != null && classicFrame.Form != null && !classicFormAlreadyClosed)
            {
                BringPopupsToForeground((int)classicFrame.Form.Handle);
            }
        }

        private void SetIcon ()
        {
            using (Stream iconResourceStream = Assembly.GetExecutingAssembly().
                     GetManifestResourceStream("GardeNor.Frame.Plugin.Resources.IconIXMETOR_32x32.ico"))
            {
                // If the resource is missing, the stream is null and the form keeps its current
                // icon.
                if (iconResourceStream != null)
                {
                    classicFrame.Form.Icon = new Icon(iconResourceStream);
                }
            }
        }

        public bool IsWorkflowNavigationViewVisible
        {
            get
            {
                return (navigationView != null);
            }

            set
            {
                // Setting true adds a bar only when none is there yet.
                if (navigationView != null && !value)
                {
                    RemoveViewsForProgramming();
                }
                else if (value && navigationView == null)
                {
                    AddNavigationViewBar();
                }
            }
        }

        private void AddViewsForProgramming()
        {
            RemoveViewsForProgramming();

            AddNavigationViewBar();
            systemEngine.ViewDevices();
        }

        private void AddNavigationViewBar()
        {
            // A new bar is created on each call; callers must remove the previous one first, as
            // AddViewsForProgramming does.
            navigationView = new WorkflowNavigationView(systemEngine);
            navigationView.AddToMainForm(classicFrame.Form);
        }

        private void RemoveViewsForProgramming()
        {
            if (navigationView != null)
            {
                navigationView.Dispose();
            }
            // Cleared even when no bar existed, so the visibility property reads false afterwards.
            navigationView = null;
        }
        
        private void Form_Closed(object sender, EventArgs e)
        {
            // The flag is set and the bar disposed before the shutdown callback runs, so the
            // callback sees the frame as closed.
            classicFormAlreadyClosed = true;
            RemoveViewsForProgramming();
            callbackOnShutdown();
        }

        public void SetCallInHide(Action<AllWorkflows, Form> callbackWhenWorkingOnProject)
        {
            callInHide = callbackWhenWorkingOnProject;
        }
        
        /// <remarks>
        /// Like Hide but doesn't switch back to the other workflows.
        /// Needed since Close() would recreate the intial layout when restarting.
        /// </remarks>
        private void HideWithoutSwitchback()
        {
            RemoveViewsForProgramming();
            
            classicFrame.Form.Visible = false;
            systemEngine.CloseAllFormsOwnedByClassicFrame();
        }

        public void SetCallInShow(Action<Form> callbackWhenShowingClassicView)
        {
            callInShow = callbackWhenShowingClassicView;
        }

        public string GetWindowTitle()
        {
            return classicFrame.Form.Text;
        }

        public void SwitchTo(AllWorkflows nextWorkflow)
        {
            new CanBeBusy().BeBusyWhile(() =>
                {
                    // Open editors are saved before Hide closes the forms owned by the frame.
                    systemEngine.SaveAllEditors();
                    Hide(nextWorkflow);
                }
            );
        }

        public void InitialShow()
        {
            if (!initialShowCompleted)
            {
                // The flag is set first, so this sequence runs at most once, even if Show calls it
                // later.
                initialShowCompleted = true;
                classicFrame.Form.ShowInTaskbar = false;
                classicFrame.Form.Show();
                classicFrame.Form.Visible = false;
            }
        }
    }
}
