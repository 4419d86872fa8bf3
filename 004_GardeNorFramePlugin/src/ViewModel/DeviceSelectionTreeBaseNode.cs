/*
 * Stores a node name once, at construction, and exposes it read-only through the Name property
 * that IDeviceSelectionTreeBaseNode requires. Concrete nodes of the device selection tree derive
 * from this class.
 */
namespace GardeNor.Frame.Plugin.ViewModel
{
    internal abstract class DeviceSelectionTreeBaseNode : IDeviceSelectionTreeBaseNode
    {

        #region Data and Properties

        /// <summary>
        /// Name of this node.
        /// </summary>
        private string _name;

        #endregion


        #region Construction

        /// <summary>
        /// Initializes new instance of this class.
        /// </summary>
        /// <param name="name">Name of the node.</param>
        public DeviceSelectionTreeBaseNode(string name)
        {
            // The name is kept exactly as passed, including null, and nothing here changes it
            // afterwards.
            _name = name;
        }

        #endregion


        #region IDeviceSelectionTreeBaseNode

        public string Name
        {
            get
            {
                return _name;
            }
        }
        #endregion
    }
}
