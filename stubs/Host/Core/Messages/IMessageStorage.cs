// Stand-in for the host's API: the store behind the host's message view.
namespace _3S.CoDeSys.Core.Messages
{
    public interface IMessageStorage
    {
        void AddMessage(IMessageCategory category, IMessage message);
    }
}
