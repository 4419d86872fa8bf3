// Stand-in for the host's API: a plug-in class that the host starts at start-up (created by its
// type GUID and run); the frame plug-in's runner builds and shows the main window.
namespace _3S.CoDeSys.Core.Components
{
    public interface IRunnable
    {
        void Run();
    }
}
