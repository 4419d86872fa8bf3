// Part of the maker's library Zallanex.Automation.OEM.MxxxErrorProviderInterfaces,
// used by the build rules of part 001.
namespace Zallanex.Automation.OEM.MxxxErrorProviderInterfaces
{
    /// <summary>The severity of a build message.</summary>
    public enum CompilerMessage
    {
        Error,
        Warning
    }

    /// <summary>When a build message applies.</summary>
    public enum CompilerMessageWhen
    {
        Build,
        Compile,
        OnCompile,
        OnBuild,
        DuringAnyBuild,
        UnDefine,
        Online,
        OnlyOnDownload
    }
}
