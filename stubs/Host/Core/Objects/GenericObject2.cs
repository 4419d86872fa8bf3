// Stand-in for the host's API: base of generic objects; stores, restores and copies the fields
// marked [DefaultSerialization].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace _3S.CoDeSys.Core.Objects
{
    public abstract class GenericObject2 : IArchivable, ICloneable, IComparable
    {
        private IEnumerable<KeyValuePair<string, FieldInfo>> Fields()
        {
            for (Type t = GetType(); t != null && t != typeof(GenericObject2); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = (DefaultSerializationAttribute)Attribute.GetCustomAttribute(f, typeof(DefaultSerializationAttribute));
                    if (a != null)
                        yield return new KeyValuePair<string, FieldInfo>(a.Name, f);
                }
        }

        public virtual string[] SerializableValueNames
        {
            get { return Fields().Select(p => p.Key).ToArray(); }
        }

        public virtual object GetSerializableValue(string stValueName)
        {
            return Fields().First(p => p.Key == stValueName).Value.GetValue(this);
        }

        public virtual void SetSerializableValue(string stValueName, object value)
        {
            Fields().First(p => p.Key == stValueName).Value.SetValue(this, value);
        }

        public virtual void BeforeSerialize() { }

        public virtual void AfterDeserialize() { }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public virtual int CompareTo(object obj)
        {
            GenericObject2 other = obj as GenericObject2;
            if (other == null || other.GetType() != GetType())
                return 1;
            foreach (var p in Fields())
                if (!Equals(p.Value.GetValue(this), p.Value.GetValue(other)))
                    return 1;
            return 0;
        }
    }
}
