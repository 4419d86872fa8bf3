// Stand-in for the host's API: localized strings of a device description.
namespace _3S.CoDeSys.DeviceObject
{
    public interface IStringRef
    {
        string Namespace { get; }

        string Identifier { get; }

        string Default { get; }
    }

    public interface IStringTable
    {
        /// <summary>The text of the entry, or null.</summary>
        string ResolveString(string ns, string identifier);
    }

    public interface IStringTable3 : IStringTable
    {
        IStringRef CreateStringRef(string ns, string identifier, string defaultText);
    }
}
