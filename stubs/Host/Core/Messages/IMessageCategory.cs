// Stand-in for the host's API: the group a message is shown under in the host's message view.
using System.Drawing;

namespace _3S.CoDeSys.Core.Messages
{
    public interface IMessageCategory
    {
        string Text { get; }

        Icon Icon { get; }
    }
}
