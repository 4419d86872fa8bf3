using System.Collections.Generic;
using System.Linq;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    /// <summary>
    /// The Routing Manager manages individual routing contexts and handles the updates after changes in the properties of devices like x and y positions, size and rotation etc.
    /// </summary>
    public interface IRoutingManager
    {
        /// <summary>
        /// Has to be called before route can be called, passes on the connection models that are to be routed.
        /// </summary>
        /// <param name="connectionModel"></param>
        void Register(IConnectionModel connectionModel);

        /// <summary>
        /// Removes the Connection model from the list of connection models managed by the Routing manager.
        /// </summary>
        /// <param name="connectionModel">The connection model that is removed from the collection of connection models managed by the Routing manager.</param>
        void DeRegister(IConnectionModel connectionModel);

        /// <summary>
        /// Removes all connection models that were passed on by the <see cref="Register"/> method.
        /// </summary>
        void DeRegisterAll();

        /// <summary>
        /// Only connection models added through Register can be routed; unregistered ones must not
        /// be passed in.
        /// </summary>
        void Route(IEnumerable<IConnectionModel> connectionModels);
    }
}
