// Stand-in for the host's API: a parameter of a parameter set.
namespace _3S.CoDeSys.DeviceObject
{
    public enum ChannelType
    {
        None,
        Input,
        Output
    }

    public interface IParameterSection
    {
        string Name { get; }

        string Description { get; }

        IParameterSection Section { get; }
    }

    public interface IParameter : IDataElement
    {
        long Id { get; }

        IParameterSection Section { get; }

        ChannelType ChannelType { get; }
    }

    public interface IParameter2 : IParameter
    {
    }

    public interface IParameter9 : IParameter2
    {
    }
}
