// Stand-in for the host's API: one key of the option tree, with named values and sub-keys.
using System;

namespace _3S.CoDeSys.Core.Options
{
    public interface IOptionKey
    {
        object this[string stValueName] { get; set; }
        IOptionKey CreateSubKey(string stName);
        bool HasValue(string stValueName, Type type);
    }
}
