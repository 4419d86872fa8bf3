/*
 * Holds shared string constants for two device families, so callers compare against one definition
 * instead of repeating the literals.
 */
namespace GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants
{

    public class DeviceFamilyTypes
    {
        /// <summary>
        /// Device family for bus managers.
        /// </summary>
        public const string BUS_MANAGER_FAMILY = "4122:1050";

        /// <summary>
        /// Device family for communication expansion modules.
        /// </summary>
        public const string COMMUNICATION_EXPANSION_MODULE = "4122:1040";
    }
}
