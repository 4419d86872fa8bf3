// Stand-in for the host's API: the host's main window (its "classic" frame). A plain Windows Forms
// form whose views are kept in a list; editor views come from the view factories, the active view
// is the one in front.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}")]
    public class Frame : IFrame4
    {
        private readonly List<KeyValuePair<IView, Guid>> _views = new List<KeyValuePair<IView, Guid>>();
        private Form _form;
        private IView _activeView;

        public event ViewCancelEventHandler ViewOpening;
        public event ViewEventHandler ViewOpened;
        public event ViewEventHandler ViewClosed;
        public event ModalViewCancelEventHandler ModalViewOpening;
        public event ViewCancelEventHandler ViewClosing;

        public Form Form
        {
            get { return _form ?? (_form = new Form { Text = "Host" }); }
        }

        public IViewFactoryManager ViewFactoryManager { get; } = new ViewFactoryManager();

        public IView ActiveView
        {
            get { return _activeView; }
            set
            {
                if (value != null && !_views.Any(v => v.Key == value))
                    throw new ArgumentException("The view is not open in the frame.");
                _activeView = value;
            }
        }

        public IEditorView EditorViewInFront
        {
            get { return _activeView as IEditorView; }
            set { ActiveView = value; }
        }

        public IMessageService MessageService
        {
            get { return Services.Engine.MessageService; }
        }

        public bool FullScreen
        {
            get { return _form != null && _form.WindowState == FormWindowState.Maximized; }
            set { Form.WindowState = value ? FormWindowState.Maximized : FormWindowState.Normal; }
        }

        public IEditorView OpenEditorView(IMetaObjectStub metaObject, Guid factoryGuid, string stInstanceData)
        {
            if (factoryGuid == Guid.Empty)
                factoryGuid = SelectEditorViewFactory(metaObject);
            var factory = ViewFactoryManager.GetEditorViewFactory(factoryGuid) as IModelessEditorViewFactory;
            if (factory == null)
                return null;
            IEditorView view = factory.Create();
            view.Editor.SetObject(metaObject.ProjectHandle, metaObject.ObjectGuid);
            return Open(view, factoryGuid) ? view : null;
        }

        public IEditorView[] GetEditorViews()
        {
            return _views.Select(v => v.Key).OfType<IEditorView>().ToArray();
        }

        public IEditorView[] GetEditorViews(IMetaObjectStub metaObject)
        {
            return GetEditorViews(metaObject.ProjectHandle, metaObject.ObjectGuid);
        }

        public IEditorView[] GetEditorViews(int nProjectHandle, Guid objectGuid)
        {
            return GetEditorViews().Where(v => v.Editor != null && v.Editor.ProjectHandle == nProjectHandle && v.Editor.ObjectGuid == objectGuid).ToArray();
        }

        /// <summary>Opens a view (a [TypeGuid] class implementing IView) that is no editor.</summary>
        public IView OpenView(Guid factoryGuid, string stInstanceData)
        {
            var view = ComponentManager.Singleton.CreateInstance(factoryGuid) as IView;
            return view != null && Open(view, factoryGuid) ? view : null;
        }

        public void CloseView(IView view)
        {
            var args = new ViewCancelEventArgs(view);
            if (ViewClosing != null)
                ViewClosing(this, args);
            if (args.Cancel)
                return;
            _views.RemoveAll(v => v.Key == view);
            if (_activeView == view)
                _activeView = _views.Select(v => v.Key).LastOrDefault();
            if (view is IEditorView && ((IEditorView)view).Editor != null)
                Services.Engine.EditorManager.CloseEditor(((IEditorView)view).Editor);
            if (ViewClosed != null)
                ViewClosed(this, new ViewEventArgs(view));
        }

        public IView[] GetViews()
        {
            return _views.Select(v => v.Key).ToArray();
        }

        public IView[] GetViews(Guid factoryGuid)
        {
            return _views.Where(v => v.Value == factoryGuid).Select(v => v.Key).ToArray();
        }

        public void UpdateCaption(IView view)
        {
            if (view == _activeView && _form != null)
                _form.Text = view.Caption;
        }

        public IProgressCallback StartLengthyOperation()
        {
            return new ProgressCallback();
        }

        /// <summary>Shows the enabled commands that pass the filter in a context menu.</summary>
        public void DisplayContextMenu(Guid defaultCommandGuid, Guid[] additionalCommandGuids, ContextMenuFilterCallback filterCallback, Control control, Point clientPos)
        {
            var menu = new ContextMenuStrip();
            foreach (Guid guid in new[] { defaultCommandGuid }.Concat(additionalCommandGuids ?? new Guid[0]))
            {
                if (guid == Guid.Empty || (filterCallback != null && !filterCallback(guid)))
                    continue;
                var command = Services.Engine.CommandManager.GetCommand(guid);
                if (command == null || !command.IsVisible(true))
                    continue;
                var item = new ToolStripMenuItem(command.Name) { Enabled = command.Enabled };
                item.Click += (s, e) => ((ICommandManager2)Services.Engine.CommandManager).ExecuteStandardCommand(guid, true);
                menu.Items.Add(item);
            }
            menu.Show(control, clientPos);
        }

        public Guid SelectEditorViewFactory(IMetaObjectStub mos)
        {
            return ViewFactoryManager.GetDefaultEditorViewFactory(mos.ObjectType, mos.EmbeddedObjectTypes);
        }

        /// <summary>The stand-in has no icons of its own.</summary>
        public Icon GetIconForObject(IMetaObjectStub mos, bool bLargeIcon)
        {
            return null;
        }

        public Icon GetCommonIcon(string stIconName)
        {
            return null;
        }

        public Image GetComplexIconForObject(IMetaObjectStub mos, bool bLargeIcon)
        {
            return null;
        }

        private bool Open(IView view, Guid factoryGuid)
        {
            var args = new ViewCancelEventArgs(view);
            if (ViewOpening != null)
                ViewOpening(this, args);
            if (args.Cancel)
                return false;
            _views.Add(new KeyValuePair<IView, Guid>(view, factoryGuid));
            _activeView = view;
            if (view is IEditorView && ((IEditorView)view).Editor != null)
                Services.Engine.EditorManager.AddEditor(((IEditorView)view).Editor);
            if (ViewOpened != null)
                ViewOpened(this, new ViewEventArgs(view));
            return true;
        }

        private class ProgressCallback : IProgressCallback
        {
            public bool Abortable { get; set; }
            public bool Aborting { get { return false; } }
            public void Finish() { }
            public void NextTask(string stTask, int nItemsTotal, string stItemsUnit) { Console.Error.WriteLine(stTask); }
            public void TaskProgress(string stItem, int nItemsCompletedIncrement) { }
            public void TaskProgress(string stItem) { }
        }
    }
}
