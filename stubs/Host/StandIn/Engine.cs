// Stand-in for the host's API: the engine with its project manager.
using _3S.CoDeSys.Core;

namespace _3S.CoDeSys.StandIn
{
    public class Engine : IEngine
    {
        private readonly ProjectManager _projects = new ProjectManager();

        public IProjectManager Projects
        {
            get { return _projects; }
        }

        public IMessageService MessageService { get; } = new MessageService();
    }
}
