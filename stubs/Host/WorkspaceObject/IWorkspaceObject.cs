// Stand-in for the host's API: the project's workspace settings, which keep the project options.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.WorkspaceObject
{
    public interface IWorkspaceObject : IObject
    {
        byte[] OptionData { get; set; }
    }
}
