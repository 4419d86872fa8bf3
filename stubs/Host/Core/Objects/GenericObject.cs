// Stand-in for the host's API: base of the host's objects, whose values are kept by name for
// serialization.
using System.Collections.Generic;

namespace _3S.CoDeSys.Core.Objects
{
    public abstract class GenericObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>The value stored under this name, or null.</summary>
        public object GetSerializableValue(string name)
        {
            object value;
            return _values.TryGetValue(name, out value) ? value : null;
        }

        public void SetSerializableValue(string name, object value)
        {
            _values[name] = value;
        }
    }
}
