// Stand-in for the host's API: a command that asks the user for its arguments before it runs.
namespace _3S.CoDeSys.Core.Commands
{
    public interface IStandardCommand : ICommand
    {
        /// <summary>Asks for the arguments; null when the user cancels.</summary>
        string[] CreateBatchArguments();
    }
}
