/*
 * Base class for custom IDE commands that share one view category, a pair of embedded icons and
 * fixed UI behaviour, leaving only the name, tooltip text and action to subclasses. The
 * description is the tooltip text. Icons are read on first access from manifest resources of the
 * assembly that declares the runtime subclass, and are cached in fields. Each command is always
 * enabled, is hidden in context menus, has no batch command and produces an empty argument list,
 * so subclasses differ only in their three abstract members.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using _3S.CoDeSys.Core.Commands;

namespace GardeNor.Frame.Plugin.Classic.CustomCoDeSysCommands
{
    public abstract class CoDeSysCustomCommandBase : IStandardCommand
    {
        /// <summary>
        /// One category GUID is shared by every subclass, so all of these commands are grouped
        /// under the same category.
        /// </summary>
        private static readonly Guid VIEW_CATEGORY_GUID = new Guid("{7550CC92-8A35-4635-A6A8-7B1882215928}");
        /// <summary>
        /// Cache for LargeIcon. It stays null until a load succeeds.
        /// </summary>
        private Icon icon;
        private Icon smallIcon;

        public Guid Category
        {
            get { return VIEW_CATEGORY_GUID; }
        }

        public string Description
        {
            get { return ToolTipText; }
        }

        public Icon SmallIcon
        {
            get
            {
                // GetType() gives the concrete subclass, so the resource is looked up in that
                // subclass's assembly. If the resource is missing, the stream is null and null is
                // returned; the lookup then runs again on the next access.
                if (smallIcon == null)
                {
                    using (Stream myStream = Assembly.GetAssembly(GetType())
                        .GetManifestResourceStream(@"GardeNor.Frame.Plugin.Resources.IconIXMETOR_16x16.ico"))
                    {
                        if (myStream != null)
                        {
                            smallIcon = new Icon(myStream);
                        }
                    }
                }
                return smallIcon;
            }
        }

        /// <summary>
        /// Gets the large icon of the command.
        /// </summary>
        /// <value>
        /// The large icon of the command.
        /// </value>
        public Icon LargeIcon
        {
            get
            {
                // Same lazy load as SmallIcon, but for the 32x32 resource and cached in the icon
                // field.
                if (icon == null)
                {
                    using (Stream myStream = Assembly.GetAssembly(GetType())
                        .GetManifestResourceStream(@"GardeNor.Frame.Plugin.Resources.IconIXMETOR_32x32.ico"))
                    {
                        if (myStream != null)
                        {
                            this.icon = new Icon(myStream);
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

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        /// <summary>
        /// The command is hidden in context menus and shown everywhere else.
        /// </summary>
        public bool IsVisible(bool bContextMenu)
        {
            if (bContextMenu)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns a new empty array on each call, so the command needs no batch arguments.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            return new string[]
            {
            };
        }

        public abstract string Name { get; }
        public abstract string ToolTipText { get; }
        /// <summary>
        /// Runs the command's action. The base class passes no arguments of its own.
        /// </summary>
        public abstract void ExecuteBatch(string[] arguments);
    }
}
