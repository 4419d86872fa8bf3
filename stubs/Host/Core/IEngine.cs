// Stand-in for the host's API: the engine (SystemInstances.Engine) and its later version.
using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.Core
{
    public interface IEngine
    {
        IProjectManager Projects { get; }
        ICommandManager CommandManager { get; }
        IEditorManager EditorManager { get; }
        IFrame Frame { get; set; }
        IMessageService MessageService { get; }
        void ReportUIReady();
    }

    public interface IEngine2 : IEngine
    {
        /// <summary>Null when the access is allowed, else the reason it is denied.</summary>
        Exception CheckObjectAccess(int nProjectHandle, Guid objectGuid, ObjectPermissionKind permission);
        void SetMessageService(IMessageService4 messageService);
    }
}
