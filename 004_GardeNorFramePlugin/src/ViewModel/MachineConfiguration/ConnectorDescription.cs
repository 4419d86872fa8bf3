/*
 * Holds one connector's identity, name, position and expandability, plus its children for a tree
 * view. The child list stays null until AddChildConnector first runs, so ChildConnectors may
 * return null and callers should test HasChildConnectors first.
 */
using System;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    public class ConnectorDescription : IConnectorDescription
    {
        #region properties

        /// <summary>
        /// Gets and sets a globally unique id for this connector concept
        /// </summary>
        public Guid ConnectorGuid { get; set; }

        /// <summary>
        /// Gets and sets whether the connector may have children
        /// </summary>
        public bool Expandable { get; set; }

        /// <summary>
        /// Gets and sets the name of the connector
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets and sets the index of the connector
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Only AddChildConnector assigns this field, and it never resets it.
        /// </summary>
        private ObservableCollection<IConnectorDescription> childConnectors;
        /// <summary>
        /// Gets the list of child connectors
        /// </summary>
        public ObservableCollection<IConnectorDescription> ChildConnectors
        {
            get
            {
                return childConnectors;
            }
        }
        #endregion // properties

        #region public methods

        /// <summary>
        /// Creates the collection on first use, then appends; Expandable is not consulted, and null
        /// or repeated entries are added as given.
        /// </summary>
        public void AddChildConnector(IConnectorDescription childConnector)
        {
            if (childConnectors == null)
            {
                childConnectors = new ObservableCollection<IConnectorDescription>();
            }
            childConnectors.Add(childConnector);
        }

        #endregion // public methods

        #region derived properties

        public bool HasChildConnectors
        { 
            get
            {
                // The null test comes first, so a connector that never had children returns false
                // instead of throwing.
                return childConnectors != null && childConnectors.Count > 0;
            }
        }

        #endregion // derived properties
    }
}
