// Stand-in for the host's API: the engine with its project manager, command manager, editor
// manager, frame and message service.
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.StandIn
{
    public class Engine : IEngine2
    {
        private IFrame _frame;

        public ProjectManager ProjectManager { get; } = new ProjectManager();

        public IProjectManager Projects
        {
            get { return ProjectManager; }
        }

        public IMessageService MessageService { get; private set; } = new MessageService();

        public ICommandManager CommandManager { get; } = new CommandManager();

        public IEditorManager EditorManager { get; } = new EditorManager();

        /// <summary>The host's main window; the stand-in's plain frame until a plug-in sets its own.</summary>
        public IFrame Frame
        {
            get { return _frame ?? (_frame = new Frame()); }
            set { _frame = value; }
        }

        /// <summary>Set once the frame plug-in says its screens are up.</summary>
        public bool UIReady { get; private set; }

        public void ReportUIReady()
        {
            UIReady = true;
        }

        /// <summary>There are no user rights here: an existing object may always be accessed.</summary>
        public Exception CheckObjectAccess(int nProjectHandle, Guid objectGuid, ObjectPermissionKind permission)
        {
            return Services.ObjectManager.ExistsObject(nProjectHandle, objectGuid) ? null : new InvalidObjectGuidException(nProjectHandle, objectGuid);
        }

        public void SetMessageService(IMessageService4 messageService)
        {
            MessageService = messageService;
        }
    }
}
