// Stand-in for the host's API: an object the host stores as named values.
namespace _3S.CoDeSys.Core.Objects
{
    public interface IArchivable
    {
        string[] SerializableValueNames { get; }
        object GetSerializableValue(string stValueName);
        void SetSerializableValue(string stValueName, object value);
        void BeforeSerialize();
        void AfterDeserialize();
    }
}
