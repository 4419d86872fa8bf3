// Stand-in for the host's API: the option storage (SystemInstances.OptionStorage).
using System.IO;

namespace _3S.CoDeSys.Core.Options
{
    public interface IOptionStorage
    {
        IOptionKey GetRootKey(OptionRoot root);
        void Save(OptionRoot root, Stream stream);
    }
}
