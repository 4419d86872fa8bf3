// Stand-in for the maker's rule plug-in of a controller's own parameters (outside this project,
// not to be had), which the controller's "ZallanexEditor" item names: the controller parameter
// editor of part 003 asks it before and while a value is edited. It checks a value against its
// parameter (type and limits) and writes an accepted one into the controller's parameter through
// the device editor frame.
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace EditorPlugIns
{
    [TypeGuid(Guid)]
    public class ControllerRules : IControllerParameterRules
    {
        public const string Guid = "{2B7E4C90-5D1A-4F3E-8A6B-0C9D8E7F6A51}";

        private IDeviceEditorFrame _frame;

        public event ParameterModified parameterModified;

        public void Initialize(IDeviceEditorFrame deviceEditorFrame)
        {
            _frame = deviceEditorFrame;
        }

        public bool CheckRules(long parameterId, string fieldName, object value)
        {
            return EditedValue.Check(Element(false, parameterId, fieldName), value);
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            return true;
        }

        public void SaveValue(long parameterId, string fieldName, object value)
        {
            IDataElement element = Element(true, parameterId, fieldName);
            if (element != null)
                element.Value = EditedValue.Text(element, value);
        }

        private IDataElement Element(bool forWrite, long parameterId, string fieldName)
        {
            return EditedValue.Find(_frame.GetDeviceObject(forWrite).DeviceParameterSet.GetParameter(parameterId), fieldName);
        }
    }
}
