// Stand-in for the host's API: the host's main window with its views (IFrame and its later
// versions).
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.Core.Views
{
    public interface IFrame
    {
        event ViewCancelEventHandler ViewOpening;
        event ViewEventHandler ViewOpened;
        event ViewEventHandler ViewClosed;

        Form Form { get; }
        IViewFactoryManager ViewFactoryManager { get; }
        IView ActiveView { get; set; }
        IEditorView EditorViewInFront { get; set; }
        IMessageService MessageService { get; }
        bool FullScreen { get; set; }

        IEditorView OpenEditorView(IMetaObjectStub metaObject, Guid factoryGuid, string stInstanceData);
        IEditorView[] GetEditorViews();
        IEditorView[] GetEditorViews(IMetaObjectStub metaObject);
        IEditorView[] GetEditorViews(int nProjectHandle, Guid objectGuid);
        IView OpenView(Guid factoryGuid, string stInstanceData);
        void CloseView(IView view);
        IView[] GetViews();
        IView[] GetViews(Guid factoryGuid);
        void UpdateCaption(IView view);
        IProgressCallback StartLengthyOperation();
        void DisplayContextMenu(Guid defaultCommandGuid, Guid[] additionalCommandGuids, ContextMenuFilterCallback filterCallback, Control control, Point clientPos);
        Guid SelectEditorViewFactory(IMetaObjectStub mos);
        Icon GetIconForObject(IMetaObjectStub mos, bool bLargeIcon);
        Icon GetCommonIcon(string stIconName);
    }

    public interface IFrame2 : IFrame
    {
        Image GetComplexIconForObject(IMetaObjectStub mos, bool bLargeIcon);
    }

    public interface IFrame3 : IFrame2
    {
        event ModalViewCancelEventHandler ModalViewOpening;
    }

    public interface IFrame4 : IFrame3
    {
        event ViewCancelEventHandler ViewClosing;
    }
}
