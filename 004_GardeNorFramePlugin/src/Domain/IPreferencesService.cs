namespace GardeNor.Plugin.Interfaces
{
    /// <summary>
    /// The frame's preferences that other plug-ins read through the component manager.
    /// </summary>
    public interface IPreferencesService
    {
        /// <summary>
        /// Whether the gateway service is to be stopped when the program exits.
        /// </summary>
        bool StopGatewayOnExit { get; }
    }
}
