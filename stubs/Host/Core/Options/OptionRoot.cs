// Stand-in for the host's API: the roots of the option tree (current settings, user, machine
// registry, project, ...).
namespace _3S.CoDeSys.Core.Options
{
    public enum OptionRoot { Current, User, HKCU, Project, Plugin, Application }
}
