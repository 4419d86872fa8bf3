// Stand-in for the host's API: the kinds of access to an object that the engine checks.
namespace _3S.CoDeSys.Core.Objects
{
    public enum ObjectPermissionKind { View, Modify, Remove, AddOrRemoveChildren }
}
