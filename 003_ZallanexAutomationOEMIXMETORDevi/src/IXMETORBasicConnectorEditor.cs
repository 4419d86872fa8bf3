/*
 * Base of the connector editors: the derived editor creates its page and calls RegisterEvents;
 * from then on the page gets the parameter changes of whichever frame the host sets. The page is
 * the editor's only page and is shown in place of the generic editor.
 */
using System;
using _3S.CoDeSys.DeviceEditor;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    public abstract class IXMETORBasicConnectorEditor : IConnectorEditor
    {
        protected ParameterTreeTableView page;
        private IConnectorEditorFrame _frame;
        private bool _eventsRegistered;

        protected IXMETORBasicConnectorEditor()
        {
        }

        protected void RegisterEvents()
        {
            _eventsRegistered = true;
            if (_frame != null)
            {
                _frame.ParameterChanged += page.ConnectorEditorFrame_ParameterChanged;
            }
        }

        public IConnectorEditorFrame ConnectorEditorFrame
        {
            get { return _frame; }
            set
            {
                if (_frame != null && _eventsRegistered)
                {
                    _frame.ParameterChanged -= page.ConnectorEditorFrame_ParameterChanged;
                }
                _frame = value;
                if (_frame != null && _eventsRegistered)
                {
                    _frame.ParameterChanged += page.ConnectorEditorFrame_ParameterChanged;
                }
            }
        }

        public int ConnectorId { get; set; }

        public HideParameterDelegate GetParameterFilter()
        {
            return null;
        }

        public bool HideGenericEditor
        {
            get { return true; }
        }

        public IEditorPage[] Pages
        {
            get { return new IEditorPage[] { page }; }
        }

        public void Reload()
        {
            page.Reload();
        }

        public void Save(bool commit)
        {
        }

        public void Dispose()
        {
            ConnectorEditorFrame = null;
            page.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
