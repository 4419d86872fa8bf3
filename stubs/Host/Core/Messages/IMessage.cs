// Stand-in for the host's API: one message of the host's message view, with where it points to
// in a project (handle -1 and an empty object guid when it points nowhere).
using System;

namespace _3S.CoDeSys.Core.Messages
{
    public enum Severity
    {
        Information,
        Warning,
        Error
    }

    public interface IMessage
    {
        int ProjectHandle { get; }

        Guid ObjectGuid { get; }

        long Position { get; }

        short PositionOffset { get; }

        short Length { get; }

        string Text { get; }

        Severity Severity { get; }
    }
}
