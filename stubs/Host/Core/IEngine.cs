// Stand-in for the host's API: the host's engine; opens and holds projects.
namespace _3S.CoDeSys.Core
{
    public interface IEngine
    {
        IProjectManager Projects { get; }

        IMessageService MessageService { get; }
    }
}
