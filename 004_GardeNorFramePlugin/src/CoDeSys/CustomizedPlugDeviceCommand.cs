/*
 * Customizes the standard CODESYS command whose GUID is OriginalCommandGuid. Every member passes
 * straight through to the original command, with one exception. While the static Active flag is
 * true, IsVisible returns true whatever the original reports, for both menus and context menus.
 * Enablement, name, icons and execution always come from the original, so a command forced visible
 * can still show as disabled.
 */
using System;
using System.Drawing;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    [TypeGuid("{86C3DD7C-9BD0-47df-B743-94A13FC41DAE}")]
    public class CustomizedPlugDeviceCommand : ICustomizedStandardCommand
    {
        /// <summary>
        /// Public and static, so one flag drives every instance; at its default of false the class
        /// changes nothing.
        /// </summary>
        public static bool Active = false;

        /// <summary>
        /// Selects which standard command this customization wraps.
        /// </summary>
        private readonly Guid PLUG_DEVICE_CMD_GUID = new Guid("3c9bacd6-cc7d-4ae7-90a6-d35fe7685028");

        #region ICustomizedCommand Members

        /// <summary>
        /// Whether the call came from a context menu is ignored; the original builds the arguments.
        /// </summary>
        public string[] CreateBatchArguments(bool bInvokedByContextMenu, IStandardCommand originalCommand)
        {
            return originalCommand.CreateBatchArguments();
        }

        public void AddedToUI(ICommand originalCommand)
        {
            originalCommand.AddedToUI();
        }

        public void ExecuteBatch(string[] arguments, ICommand originalCommand)
        {
            originalCommand.ExecuteBatch(arguments);
        }

        public string[] GetBatchCommand(ICommand originalCommand)
        {
            return originalCommand.BatchCommand;
        }

        public Guid GetCategory(ICommand originalCommand)
        {
            return originalCommand.Category;
        }

        public string GetDescription(ICommand originalCommand)
        {
            return originalCommand.Description;
        }

        public bool GetEnabled(ICommand originalCommand)
        {
            return originalCommand.Enabled;
        }

        public Icon GetLargeIcon(ICommand originalCommand)
        {
            return originalCommand.LargeIcon;
        }

        public string GetName(ICommand originalCommand)
        {
            return originalCommand.Name;
        }

        public Icon GetSmallIcon(ICommand originalCommand)
        {
            return originalCommand.SmallIcon;
        }

        public string GetToolTipText(ICommand originalCommand)
        {
            return originalCommand.ToolTipText;
        }

        public bool IsVisible(bool bContextMenu, ICommand originalCommand)
        {
            // With the flag off, the original decides, and the context-menu flag is passed on to
            // it.
            if (!Active)
                return originalCommand.IsVisible(bContextMenu);

            return true;
        }

        public Guid OriginalCommandGuid
        {
            get { return PLUG_DEVICE_CMD_GUID; }
        }

        public void RemovedFromUI(ICommand originalCommand)
        {
            originalCommand.RemovedFromUI();
        }

        #endregion

    }
}
