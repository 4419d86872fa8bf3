/*
 * Menu toggle that shows or hides the workflow navigation view of the classic frame host. Checked
 * reads the host's current visibility and ExecuteBatch writes its inverse, so each execution flips
 * the state. Both read the static ClassicFrameHost: when it is null, Checked reports false and
 * ExecuteBatch does nothing. Both icons are loaded on first request from embedded resources and
 * cached in fields.
 */
using System.Reflection;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using log4net;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using Loc = GardeNor.Frame.Plugin.Localisation.Loc;
using System.Drawing;
using System;

namespace GardeNor.Frame.Plugin.Classic
{
    [TypeGuid("{FF5E4FCE-82FB-4219-86F3-2BD55CF6CDF1}")]
    public class ToggleWorkflowNavigationViewCommand : IToggleCommand
    {
        private static readonly Guid VIEW_CATEGORY_GUID = new Guid("{7550CC92-8A35-4635-A6A8-7B1882215928}");

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public bool IsVisible(bool bContextMenu)
        {
            // Offered only in menus and toolbars, never in context menus.
            return !bContextMenu;
        }

        public void ExecuteBatch(string[] arguments)
        {
            if (DoNotUseOnlyNeededForClassicView.ClassicFrameHost != null)
            {
                // Writes the negation of Checked, which reads the same property, so a visible view
                // becomes hidden and a hidden one visible.
                DoNotUseOnlyNeededForClassicView.ClassicFrameHost.IsWorkflowNavigationViewVisible = !Checked;
            }
        }

        public Guid Category
        {
            get { return VIEW_CATEGORY_GUID; }
        }

        public string Name
        {
            get { return new Loc("Default:HideWorkflowBarMenuInClassic_Command_Name").Text; }
        }

        public string Description
        {
            get { return ToolTipText; }
        }

        public string ToolTipText
        {
            get { return new Loc("Default:HideWorkflowBarMenuInClassic_Command_Tooltip").Text; }
        }

        /// <summary>
        /// Cache for LargeIcon, which loads the 32x32 resource; smallIcon caches the 16x16 one for
        /// SmallIcon.
        /// </summary>
        private Icon icon;

        public Icon SmallIcon
        {
            get
            {
                // Loads only once when found; if the resource stream is missing the field stays
                // null, the getter returns null and the lookup is repeated on the next call.
                if (smallIcon == null)
                {
                    using (var s = Assembly.GetAssembly(GetType()).GetManifestResourceStream("GardeNor.Frame.Plugin.Resources.IconIXMETOR_16x16.ico"))
                    {
                        if (s != null)
                        {
                            smallIcon = new Icon(s);
                        }
                    }
                }
                return smallIcon;
            }
        }

        private Icon smallIcon;

        public Icon LargeIcon
        {
            get
            {
                if (icon == null)
                {
                    using (var s = Assembly.GetAssembly(GetType()).GetManifestResourceStream("GardeNor.Frame.Plugin.Resources.IconIXMETOR_32x32.ico"))
                    {
                        if (s != null)
                        {
                            icon = new Icon(s);
                        }
                    }
                }
                return icon;
            }
        }

        public bool Enabled
        {
            get { return true; }
        }

        public string[] BatchCommand
        {
            get { return null; }
        }

        public string[] CreateBatchArguments()
        {
            // The single argument is the localised command name; ExecuteBatch ignores its
            // arguments.
            return new[] { Name };
        }

        public bool RadioCheck
        {
            get { return false; }
        }

        /// <summary>
        /// Reports unchecked when the classic frame host is not set,
        /// like ExecuteBatch.
        /// </summary>
        public bool Checked
        {
            get
            {
                // The host is read once, so the null check and the visibility read use the same
                // instance.
                var host = DoNotUseOnlyNeededForClassicView.ClassicFrameHost;
                return host != null && host.IsWorkflowNavigationViewVisible;
            }
        }
    }
}
