/*
 * Wraps a classic frame created by the system engine and forwards almost every view, editor, icon,
 * context-menu and property call straight to it, so the engine can be pointed either at this
 * wrapper or directly at that frame. SwitchToClassic installs the wrapped frame as the engine's
 * Frame, and SwitchBackFromClassic installs this wrapper again. Event accessors pass handlers
 * through to the wrapped frame. Events that exist only on IFrame3 or IFrame4 are silently dropped
 * when the frame lacks that interface. StartLengthyOperation is the one member not forwarded: it
 * hands out the injected LengthyOperationModel instead.
 */
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.Workflow;
using GardeNor.Frame.Plugin.Workflow.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Classic
{
    // keep a reference to original to set back later
    public class CodeSysFrame : ICodeSysFrame
    {
        /// <summary>
        /// Created once in the constructor and never replaced. It is the target of every forwarded
        /// call and the object SwitchToClassic installs.
        /// </summary>
        private readonly IFrame frame;
        private readonly ISystemEngine systemEngine;
        /// <summary>
        /// The same instance is returned by every StartLengthyOperation call and is reset with
        /// StartNew each time.
        /// </summary>
        private readonly LengthyOperationModel lengthyOperationCallback;

        public CodeSysFrame(ISystemEngine systemEngine, LengthyOperationModel lengthyOperationCallback)
        {
            // store the original when initializing
            frame = systemEngine.CreateClassicFrame();

            this.systemEngine = systemEngine;
            this.lengthyOperationCallback = lengthyOperationCallback;
        }

        /// <summary>
        /// Handlers are stored on the wrapped frame, not on this object. Removing one through this
        /// accessor or through the wrapped frame has the same effect.
        /// </summary>
        public event ViewCancelEventHandler ViewOpening
        {
            add { frame.ViewOpening += value; }
            remove { frame.ViewOpening -= value; }
        }

        public event ViewEventHandler ViewOpened
        {
            add { frame.ViewOpened += value; }
            remove { frame.ViewOpened -= value; }
        }

        public event ViewEventHandler ViewClosed
        {
            add { frame.ViewClosed += value; }
            remove { frame.ViewClosed -= value; }
        }

        public event ModalViewCancelEventHandler ModalViewOpening
        {
            add
            {
                // If the wrapped frame does not implement IFrame3, subscribing is a no-op and the
                // handler never fires. Removal is ignored the same way.
                if (frame is IFrame3)
                {
                    (frame as IFrame3).ModalViewOpening += value;  
                }
            }
            remove
            {
                if (frame is IFrame3)
                {
                    (frame as IFrame3).ModalViewOpening -= value;
                }
            }
        }

        public event ViewCancelEventHandler ViewClosing
        {
            add
            {
                // Same pattern as ModalViewOpening, but it needs IFrame4. Without it, ViewClosing
                // handlers are dropped.
                if (frame is IFrame4)
                {
                    (frame as IFrame4).ViewClosing += value;
                }
            }
            remove
            {
                if (frame is IFrame4)
                {
                    (frame as IFrame4).ViewClosing -= value;
                }
            }
        }

        public Image GetComplexIconForObject(IMetaObjectStub mos, bool bLargeIcon)
        {
            // Returns null when the wrapped frame lacks IFrame4, so callers must handle a null
            // image.
            if (frame is IFrame4)
            {
                return (frame as IFrame4).GetComplexIconForObject(mos, bLargeIcon);
            }
            return null;
        }

        /// <summary>
        /// After this call the engine talks to the wrapped frame directly, so StartLengthyOperation
        /// on this wrapper is bypassed until SwitchBackFromClassic runs.
        /// </summary>
        public void SwitchToClassic()
        {
            systemEngine.Frame = frame;
        }

        public void SwitchBackFromClassic()
        {
            // Makes this wrapper the engine's frame again; the wrapped frame stays alive in the
            // field.
            systemEngine.Frame = this;
        }

        public IEditorView OpenEditorView(IMetaObjectStub metaObject, Guid factoryGuid, string stInstanceData)
        {
            return frame.OpenEditorView(metaObject, factoryGuid, stInstanceData);
        }

        public IEditorView[] GetEditorViews()
        {
            return frame.GetEditorViews();
        }

        public IEditorView[] GetEditorViews(IMetaObjectStub metaObject)
        {
            return frame.GetEditorViews(metaObject);
        }

        public IEditorView[] GetEditorViews(int nProjectHandle, Guid objectGuid)
        {
            return frame.GetEditorViews(nProjectHandle, objectGuid);
        }

        public IView OpenView(Guid factoryGuid, string stInstanceData)
        {
            return frame.OpenView(factoryGuid, stInstanceData);
        }

        public void CloseView(IView view)
        {
            frame.CloseView(view);
        }

        public IView[] GetViews()
        {
            return frame.GetViews();
        }

        public IView[] GetViews(Guid factoryGuid)
        {
            return frame.GetViews(factoryGuid);
        }

        public void UpdateCaption(IView view)
        {
            frame.UpdateCaption(view);
        }

        /// <summary>
        /// StartNew resets the shared model before it is handed out. Overlapping operations would
        /// therefore share and reset one progress state.
        /// </summary>
        public _3S.CoDeSys.Core.IProgressCallback StartLengthyOperation()
        {
            lengthyOperationCallback.StartNew();
            return lengthyOperationCallback;
        }

        public void DisplayContextMenu(Guid defaultCommandGuid, Guid[] additionalCommandGuids, ContextMenuFilterCallback filterCallback, System.Windows.Forms.Control control, Point clientPos)
        {
            frame.DisplayContextMenu(defaultCommandGuid, additionalCommandGuids, filterCallback, control, clientPos);
        }

        public Guid SelectEditorViewFactory(IMetaObjectStub mos)
        {
            return frame.SelectEditorViewFactory(mos);
        }

        public Icon GetIconForObject(IMetaObjectStub mos, bool bLargeIcon)
        {
            return frame.GetIconForObject(mos, bLargeIcon);
        }

        public Icon GetCommonIcon(string stIconName)
        {
            return frame.GetCommonIcon(stIconName);
        }

        /// <summary>
        /// Read live from the wrapped frame on each access; nothing is cached here.
        /// </summary>
        public Form Form
        {
            get { return frame.Form; }
        }

        public IViewFactoryManager ViewFactoryManager
        {
            get { return frame.ViewFactoryManager; }
        }

        public IView ActiveView
        {
            get { return frame.ActiveView; }
            set { frame.ActiveView = value; }
        }

        public IEditorView EditorViewInFront
        {
            get { return frame.EditorViewInFront; }
            set { frame.EditorViewInFront = value; }
        }

        public _3S.CoDeSys.Core.IMessageService MessageService
        {
            get { return frame.MessageService; }
        }

        public bool FullScreen
        {
            get { return frame.FullScreen; }
            set { frame.FullScreen = value; }
        }
    }
}
