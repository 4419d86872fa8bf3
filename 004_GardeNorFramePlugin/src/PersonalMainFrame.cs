/*
 * Wraps another IMainFrame and forwards every call to it. Controls placed through ShowCenter,
 * ShowRight, ShowLeft or ShowTopCenter are also recorded in a list, so HideAll can hide and remove
 * exactly those controls. Grid placement and the panel flags pass straight through and are not
 * tracked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin
{
    public class PersonalMainFrame : IMainFrame
    {
        /// <summary>
        /// The wrapped frame that actually displays controls.
        /// </summary>
        readonly IMainFrame realFrame;

        public PersonalMainFrame(IMainFrame realFrame)
        {
            this.realFrame = realFrame;
        }

        #region IMainFrame Members

        public void ShowCenter(Control control)
        {
            Remember(control);
            realFrame.ShowCenter(control);
        }

        public void ShowRight(Control control)
        {
            Remember(control);
            realFrame.ShowRight(control);
        }

        public void ShowLeft(Control control)
        {
            Remember(control);
            realFrame.ShowLeft(control);
        }

        /// <summary>
        /// Returns the live tracking list, not a copy, so changes made by callers affect what
        /// HideAll later removes.
        /// </summary>
        public List<Control> CurrentControls
        {
            get { return controls; }
        }

        public void ShowTopCenter(Control control)
        {
            Remember(control);
            realFrame.ShowTopCenter(control);
        }

        public void HideAll()
        {
            // With nothing tracked there is nothing to hide or remove.
            if (controls.Count == 0) return;
            // Every tracked control is hidden first and then removed from the real frame. Clearing
            // the list afterwards means a second HideAll does nothing until new controls are
            // shown.
            controls.ForEach(control => control.Visibility = Visibility.Hidden);
            controls.ForEach(realFrame.Remove);
            controls.Clear();
        }

        public void ShowInGrid(UIElement control, int column, int row, int columnSpan, int rowSpan)
        {
            // Grid elements are not recorded, so HideAll leaves them in place and only
            // HideAllInGrid clears them.
            realFrame.ShowInGrid(control, column, row, columnSpan, rowSpan);
        }

        public void HideAllInGrid()
        {
            realFrame.HideAllInGrid();
        }

        public void Remove(Control control)
        {
            // Untracked controls are still removed from the real frame below.
            if (controls.Contains(control))
            {
                controls.Remove(control);
            }

            realFrame.Remove(control);
        }
        #endregion

        /// <summary>
        /// Controls shown through this wrapper, in the order they were shown.
        /// </summary>
        readonly List<Control> controls = new List<Control>();

        public bool IsRightHandPanelVisible
        {
            get
            {
                return realFrame.IsRightHandPanelVisible;
            }

            set
            {
                realFrame.IsRightHandPanelVisible = value;
            }
        }

        public bool IsBottomPanelExpanded
        {
            get
            {
                return realFrame.IsBottomPanelExpanded;
            }

            set
            {
                realFrame.IsBottomPanelExpanded = value;
            }
        }

        public bool IsBottomPanelExpandable
        {
            get
            {
                return realFrame.IsBottomPanelExpandable;
            }

            set
            {
                realFrame.IsBottomPanelExpandable = value;
            }
        }

        void Remember(Control control)
        {
            controls.Add(control);
        }
    }
}
