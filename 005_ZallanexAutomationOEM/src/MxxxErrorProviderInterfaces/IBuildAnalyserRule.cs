// Part of the maker's library Zallanex.Automation.OEM.MxxxErrorProviderInterfaces,
// used by the build rules of part 001.
namespace Zallanex.Automation.OEM.MxxxErrorProviderInterfaces
{
    /// <summary>
    /// A build check. On a build the host creates each [TypeGuid] class implementing it and calls
    /// Analyse once per device and application; the check reports through the logger.
    /// </summary>
    public interface IBuildAnalyserRule
    {
        void Analyse(IBuildMessageLogger analyser);
    }
}
