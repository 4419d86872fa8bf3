// Stand-in for the host's API: the I/O mapping of a channel parameter (its IEC address and the
// variables mapped onto it).
namespace _3S.CoDeSys.DeviceObject
{
    public interface IIoMapping
    {
        /// <summary>The address of the channel, e.g. "%IX0.2".</summary>
        string IecAddress { get; }

        IVariableMapping[] VariableMappings { get; }
    }

    public interface IVariableMapping
    {
        string Variable { get; }
    }
}
