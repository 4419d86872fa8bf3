// Stand-in for the host's API: a command shown with a check mark.
namespace _3S.CoDeSys.Core.Commands
{
    public interface IToggleCommand : IStandardCommand
    {
        bool RadioCheck { get; }
        bool Checked { get; }
    }
}
