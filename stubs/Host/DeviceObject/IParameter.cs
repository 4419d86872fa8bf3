// Stand-in for the host's API: a parameter of a parameter set.
namespace _3S.CoDeSys.DeviceObject
{
    public enum ChannelType
    {
        None,
        Input,
        Output
    }

    public enum DiagType
    {
        None,
        Diagnostic
    }

    public interface IParameterSection
    {
        string Name { get; }

        IParameterSection Section { get; }
    }

    public interface IParameter : IDataElement
    {
        long Id { get; }

        IParameterSection Section { get; }

        ChannelType ChannelType { get; }

        /// <summary>The sub-element with this identifier, or null.</summary>
        IDataElement this[string identifier] { get; }

        /// <summary>The I/O mapping of a channel parameter; null for other parameters.</summary>
        IIoMapping IoMapping { get; }
    }

    public interface IParameter2 : IParameter
    {
        /// <summary>Whether the parameter reports a diagnosis rather than a setting.</summary>
        DiagType DiagType { get; }
    }

    public interface IParameter9 : IParameter2
    {
    }
}
