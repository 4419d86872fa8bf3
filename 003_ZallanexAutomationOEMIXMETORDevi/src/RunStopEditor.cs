/*
 * The device editor that RunStopFactory creates: one page, the PLC options (RunStopView), shown
 * beside the generic editor. The view saves each change itself through the frame's editor.
 */
using System;
using _3S.CoDeSys.DeviceEditor;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    public class RunStopEditor : IDeviceEditor
    {
        private readonly RunStopView _view = new RunStopView();

        public IDeviceEditorFrame DeviceEditorFrame
        {
            get { return _view.DeviceEditorFrame; }
            set { _view.DeviceEditorFrame = value; }
        }

        public HideParameterDelegate GetParameterFilter()
        {
            return null;
        }

        public bool HideGenericEditor
        {
            get { return false; }
        }

        public IEditorPage[] Pages
        {
            get { return new IEditorPage[] { _view }; }
        }

        public void Reload()
        {
            _view.Reload();
        }

        public void Save(bool commit)
        {
        }

        public void Dispose()
        {
            _view.DeviceEditorFrame = null;
            _view.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
