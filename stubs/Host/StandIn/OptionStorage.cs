// Stand-in for the host's API: the option storage kept in memory; Save writes a root's values as
// lines "key/sub-key/name=value".
using System;
using System.Collections.Generic;
using System.IO;
using _3S.CoDeSys.Core.Options;

namespace _3S.CoDeSys.StandIn
{
    public class OptionStorage : IOptionStorage
    {
        private readonly Dictionary<OptionRoot, OptionKey> roots = new Dictionary<OptionRoot, OptionKey>();

        public IOptionKey GetRootKey(OptionRoot root)
        {
            OptionKey key;
            if (!roots.TryGetValue(root, out key))
                roots[root] = key = new OptionKey("");
            return key;
        }

        public void Save(OptionRoot root, Stream stream)
        {
            var writer = new StreamWriter(stream);
            ((OptionKey)GetRootKey(root)).Write(writer);
            writer.Flush();
        }

        private class OptionKey : IOptionKey
        {
            private readonly string path;
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            private readonly Dictionary<string, OptionKey> subKeys = new Dictionary<string, OptionKey>();

            public OptionKey(string path) { this.path = path; }

            public object this[string stValueName]
            {
                get
                {
                    object value;
                    return values.TryGetValue(stValueName, out value) ? value : null;
                }
                set { values[stValueName] = value; }
            }

            public IOptionKey CreateSubKey(string stName)
            {
                OptionKey key;
                if (!subKeys.TryGetValue(stName, out key))
                    subKeys[stName] = key = new OptionKey(path + stName + "/");
                return key;
            }

            public bool HasValue(string stValueName, Type type)
            {
                object value;
                return values.TryGetValue(stValueName, out value) && value != null && type.IsInstanceOfType(value);
            }

            public void Write(TextWriter writer)
            {
                foreach (var v in values)
                    writer.WriteLine(path + v.Key + "=" + v.Value);
                foreach (var k in subKeys.Values)
                    k.Write(writer);
            }
        }
    }
}
