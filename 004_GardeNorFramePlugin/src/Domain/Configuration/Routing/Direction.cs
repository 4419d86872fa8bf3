namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    /// <summary>
    /// This enum specifies the direction a path is supposed to take, starting from a specific point.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Unknown is the default value of the enum, so it is what an unset direction holds.
        /// </summary>
        Unknown,
        East,
        West,
        North,
        South
    }
}
