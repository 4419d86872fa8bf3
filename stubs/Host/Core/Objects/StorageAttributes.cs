// Stand-in for the host's API: the attributes that say how a generic object's fields are stored
// and copied.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class StorageVersionAttribute : Attribute
    {
        public StorageVersionAttribute(string stVersion) { Version = stVersion; }
        public string Version { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DefaultSerializationAttribute : Attribute
    {
        public DefaultSerializationAttribute(string stName) { Name = stName; }
        public string Name { get; private set; }
    }

    public enum DuplicationMethod { Shallow, Deep }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DefaultDuplicationAttribute : Attribute
    {
        public DefaultDuplicationAttribute(DuplicationMethod method) { Method = method; }
        public DuplicationMethod Method { get; private set; }
    }
}
