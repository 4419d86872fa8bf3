// Stand-in for the host's API: a plug-in class that answers the host's customization questions,
// asked by section and key (e.g. whether the frame leaves a key to the plug-in).
namespace _3S.CoDeSys.Core
{
    public interface IOEMCustomizationProvider
    {
        bool HasValue(string stSection, string stKey);

        object GetValue(string stSection, string stKey);
    }
}
