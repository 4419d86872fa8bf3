// Stand-in for the host's API: the localized strings of a device description.
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>
    /// Keeps entries in memory keyed by namespace and identifier joined with a newline.
    /// ResolveString gives null for a pair that has no entry, and StringRef.Text then falls back to
    /// the reference's default text.
    /// </summary>
    public class StringTable : IStringTable3
    {
        private readonly Dictionary<string, string> _entries = new Dictionary<string, string>();

        public void Add(string ns, string identifier, string text)
        {
            _entries[ns + "\n" + identifier] = text;
        }

        public void AddFrom(StringTable other)
        {
            foreach (var entry in other._entries)
                _entries[entry.Key] = entry.Value;
        }

        public IEnumerable<KeyValuePair<string, string>> Entries
        {
            get { return _entries; }
        }

        public string ResolveString(string ns, string identifier)
        {
            string text;
            return _entries.TryGetValue(ns + "\n" + identifier, out text) ? text : null;
        }

        public IStringRef CreateStringRef(string ns, string identifier, string defaultText)
        {
            return new StringRef(this, ns, identifier, defaultText);
        }
    }

    public class StringRef : IStringRef
    {
        private readonly IStringTable _table;

        internal StringRef(IStringTable table, string ns, string identifier, string defaultText)
        {
            _table = table;
            Namespace = ns;
            Identifier = identifier;
            Default = defaultText;
        }

        public string Namespace { get; private set; }

        public string Identifier { get; private set; }

        public string Default { get; private set; }

        /// <summary>The text of the reference: the table's entry, else its default.</summary>
        internal static string Text(IStringRef stringRef)
        {
            var own = stringRef as StringRef;
            string text = own != null && own._table != null ? own._table.ResolveString(stringRef.Namespace, stringRef.Identifier) : null;
            return text ?? stringRef.Default;
        }
    }
}
