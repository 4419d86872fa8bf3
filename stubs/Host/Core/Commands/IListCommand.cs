// Stand-in for the host's API: a command that shows a list of sub-commands (e.g. recent projects).
namespace _3S.CoDeSys.Core.Commands
{
    public interface IListCommand : ICommand
    {
        string[] Subcommands { get; }
    }

    public interface IListCommand2 : IListCommand
    {
    }
}
