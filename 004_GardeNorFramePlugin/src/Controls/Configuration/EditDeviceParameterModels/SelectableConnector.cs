/*
 * A tree-view item for one device connector. It exposes the connector's id, index and name from
 * its description, plus a command that opens the object editor dialog for that connector in the
 * given project. When the description or the parameter control is missing, members return null,
 * zero or no command instead of throwing.
 */
using System.Windows.Input;
using GardeNor.Frame.Plugin.Controls.Common.SelectableViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    /// <summary>
    /// This class represents a selectable item of the connector type (set and unset mode).
    /// It is part of the machine-tree on the parameter-page, in the middle of the Machine Configuration - navigation.
    /// </summary>
    internal class SelectableConnector : Selectable, ISelectableConnector
    {
        protected bool isSelected = false;

        readonly IConnectorDescription connectorDescription;

        readonly IPLCParameterControl plcParameterControl;

        readonly int projectHandle;

        public SelectableConnector(IConnectorDescription connectorDescription, ISelectable parent, IPLCParameterControl plcParameterControl, int projectHandle)
        {
            this.parent = parent;
            this.connectorDescription = connectorDescription;
            this.plcParameterControl = plcParameterControl;
            this.projectHandle = projectHandle;
        }

        public override System.Collections.Generic.ICollection<ISelectable> AllMyChildren()
        {
            // A plain connector is a leaf; SelectableConnectorCollection overrides this to return
            // its children.
            return null;
        }

        public override string Id
        {
            get
            {
                if (this.connectorDescription != null)
                {
                    return this.connectorDescription.ConnectorGuid.ToString();
                }
                
                return null;
            }
        }

        public int Index
        {
            get
            {
                if (this.connectorDescription != null)
                {
                    return this.connectorDescription.Index;
                }
                
                // 0 is also returned when there is no description, so callers cannot tell it apart
                // from a real index 0. SelectableConnectorCollection orders its children by this
                // value.
                return 0;
            }
        }
        
        public string ConnectorName
        {
            get
            {
                if (this.connectorDescription != null)
                {
                    return this.connectorDescription.Name;
                }

                return null;
            }
        }

        public ICommand Command
        {
            get
            {
                if (this.connectorDescription != null && this.plcParameterControl != null)
                {
                    // A new command is built on each read. Running it passes the stored project
                    // handle and the connector's guid to the parameter control.
                    return new Command(() => this.plcParameterControl.ShowObjectEditorDialog(this.projectHandle, this.connectorDescription.ConnectorGuid));
                }

                return null;
            }
        }

        string EscapeFirstUnderscore(string toBeCorrected)
        {
            if (toBeCorrected.Contains("_"))
            {
                // Only the first underscore is doubled, so 'Axis_1_In' becomes 'Axis__1_In'.
                return toBeCorrected.Insert(toBeCorrected.IndexOf('_'), "_");
            }
            return toBeCorrected;
        }
    }
}
