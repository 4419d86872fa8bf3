// Stand-in for the host's API: hands out increasing ids and remembers the ones in use.
using System.Collections.Generic;
using System.Linq;

namespace _3S.CoDeSys.Utilities
{
    public class DefaultUniqueIdGenerator
    {
        private readonly HashSet<long> used = new HashSet<long>();
        private long next = 1;

        public void Reset()
        {
            used.Clear();
            next = 1;
        }

        public long GetNext(bool remember)
        {
            while (used.Contains(next))
                next++;
            long id = next++;
            if (remember)
                used.Add(id);
            return id;
        }

        public void Use(long id)
        {
            used.Add(id);
        }

        public bool IsUsed(long id)
        {
            return used.Contains(id);
        }

        public void RestoreFromString(string data)
        {
            Reset();
            foreach (string s in (data ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                used.Add(long.Parse(s));
        }

        public string StoreToString()
        {
            return string.Join(",", used.OrderBy(i => i));
        }
    }
}
