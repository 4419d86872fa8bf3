using System;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using System.Drawing;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// Replaces the CODESYS edit/delete device command and passes every call on to the original,
    /// except for visibility.
    /// </summary>
    [TypeGuid( "{1B0AED53-C88F-4b9d-B09B-055848757591}" )]
    public class CustomizedDeleteEditDeviceCommand : ICustomizedStandardCommand
    {
        public string[] CreateBatchArguments( bool bInvokedByContextMenu, IStandardCommand originalCommand )
        {
            return originalCommand.CreateBatchArguments( );
        }

        public void AddedToUI( ICommand originalCommand )
        {
            originalCommand.AddedToUI( );
        }

        public void ExecuteBatch( string[] arguments, ICommand originalCommand )
        {
            originalCommand.ExecuteBatch( arguments );
        }


        /// <summary>
        /// Gets the wished batch command
        /// </summary>
        public string[] GetBatchCommand( ICommand originalCommand )
        {
            return originalCommand.BatchCommand;
        }

        /// <summary>
        /// Gets the wished command category
        /// </summary>
        public Guid GetCategory( ICommand originalCommand )
        {
            return originalCommand.Category;
        }

        /// <summary>
        /// Gets the wished description
        /// </summary>
        public string GetDescription( ICommand originalCommand )
        {
            return originalCommand.Description;
        }

        /// <summary>
        /// Gets the wished status enabled
        /// </summary>
        public bool GetEnabled( ICommand originalCommand )
        {
            return originalCommand.Enabled;
        }

        /// <summary>
        /// Gets the wished large icon
        /// </summary>
        public Icon GetLargeIcon( ICommand originalCommand )
        {
            return originalCommand.LargeIcon;
        }

        /// <summary>
        /// Gets the wished name
        /// </summary>
        public string GetName( ICommand originalCommand )
        {
            return originalCommand.Name;
        }

        /// <summary>
        /// Gets the wished small icon
        /// </summary>
        public Icon GetSmallIcon( ICommand originalCommand )
        {
            return originalCommand.SmallIcon;
        }

        /// <summary>
        /// Gets the wished tooltip
        /// </summary>
        public string GetToolTipText( ICommand originalCommand )
        {
            return originalCommand.ToolTipText;
        }

        /// <summary>
        /// Gets the wished visible state
        /// </summary>
        public bool IsVisible( bool bContextMenu, ICommand originalCommand )
        {
            // While Active is false, visibility comes from the original command; while it is true,
            // the command is shown in every menu.
            if ( !Active )
            {
                return originalCommand.IsVisible( bContextMenu );
            }
            else
            {
                return true; // always visible
            }
        }

        /// <summary>
        /// Gets the original command GUID
        /// </summary>
        public System.Guid OriginalCommandGuid
        {
            get
            {
                // the original command GUID which shall be replaced
                return EDIT_DELETE_DEVICE_CMD_GUID;
            }
        }

        /// <summary>
        /// Static, so one switch applies to all instances; it is false until set elsewhere.
        /// </summary>
        public static bool Active = false;

        /// <summary>
        /// Identifies the standard command this class overrides.
        /// </summary>
        private readonly Guid EDIT_DELETE_DEVICE_CMD_GUID = new Guid( "c5aaecf0-f55a-4864-871e-4584d1ccc9af" );
        #region ICustomizedCommand Member

        public void RemovedFromUI( ICommand originalCommand )
        {
            originalCommand.RemovedFromUI();
        }

        #endregion
    }
}
