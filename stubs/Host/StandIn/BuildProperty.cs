// Stand-in for the host's API: the build property of an object.
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>
    /// Keeps one flag, ExcludeFromBuild, as its only serializable value; Clone copies it.
    /// </summary>
    [TypeGuid("{3E1B7F2C-5A64-4D0B-8C9E-61F2A7D4B915}")]
    public class BuildProperty : IBuildProperty
    {
        public bool ExcludeFromBuild { get; set; }

        public string[] SerializableValueNames
        {
            get { return new[] { "ExcludeFromBuild" }; }
        }

        public object GetSerializableValue(string stValueName)
        {
            return stValueName == "ExcludeFromBuild" ? (object)ExcludeFromBuild : null;
        }

        public void SetSerializableValue(string stValueName, object value)
        {
            if (stValueName == "ExcludeFromBuild")
                ExcludeFromBuild = (bool)value;
        }

        public void BeforeSerialize() { }

        public void AfterDeserialize() { }

        public object Clone()
        {
            return new BuildProperty { ExcludeFromBuild = ExcludeFromBuild };
        }
    }
}
