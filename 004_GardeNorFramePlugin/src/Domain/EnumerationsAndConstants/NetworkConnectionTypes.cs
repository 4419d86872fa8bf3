namespace GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants
{
    /// <summary>
    /// The numeric values may be stored, so existing members must not be renumbered.
    /// </summary>
    public enum NetworkConnectionTypes
    {
        SerialConnection = 0,
        EthernetConnection = 1,
        CanBus = 2,
        Profibus = 3,
        ASIConnection = 4,
        VirtualConnection = 5,
        USB = 6
    }
}
