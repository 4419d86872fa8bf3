// Part of the maker's library Zallanex.Automation.OEM.MxxxErrorProviderInterfaces,
// used by the build rules of part 001.
using System;

namespace Zallanex.Automation.OEM.MxxxErrorProviderInterfaces
{
    /// <summary>What a build check analyses (project, device, application) and where it reports.</summary>
    public interface IBuildMessageLogger
    {
        int ProjectHandle { get; }

        Guid Device { get; }

        Guid Application { get; }

        /// <summary>
        /// Adds a message on an object (Guid.Empty: none) at a position inside it (0: the object
        /// itself; else e.g. a parameter's language model position).
        /// </summary>
        void AddMessage(Guid objectGuid, long position, string message, CompilerMessage kind, CompilerMessageWhen when);
    }
}
