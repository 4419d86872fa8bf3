// Stand-in for the host's API: shows messages to the user.
namespace _3S.CoDeSys.Core
{
    public interface IMessageService
    {
        void Error(string message);
    }
}
