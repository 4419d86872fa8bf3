// Stand-in for the rule plug-in of the maker's counter/axis editor (see CounterEditor.cs): it sorts
// the elements of a counter's parameter into groups, the limits first under "Limits", the counting
// mode under "Mode", checks an edited value against its element (type and limits) and writes an
// accepted one into the counter's parameter through the editor's frame.
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace EditorPlugIns
{
    [TypeGuid(Guid)]
    public class CounterRules : IHardwareObjectParameterRules, IDeviceParameterSorting
    {
        public const string Guid = "{6E0C2B71-3A55-4E0F-8D2C-91B7A4F0C3D2}";

        private IHardwareObjectEditorFrame _frame;
        private int _counter;

        public event ParameterModified parameterModified;

        public void Initialize(IHardwareObjectEditorFrame hardwareEditorFrame, int counter)
        {
            _frame = hardwareEditorFrame;
            _counter = counter;
        }

        public bool CheckRules(long parameterId, string fieldName, object value)
        {
            return EditedValue.Check(Element(false, fieldName), value);
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            return true;
        }

        public void SaveValue(long parameterId, string fieldName, object value)
        {
            IDataElement element = Element(true, fieldName);
            if (element == null)
                return;
            element.Value = EditedValue.Text(element, value);
            _frame.Save(_counter, true);
        }

        public List<IDataElement> FilterSubElement(long parameterId, string fieldName, IDataElementCollection subElements)
        {
            List<IDataElement> elements = new List<IDataElement>();
            foreach (IDataElement element in subElements)
                if (SubElementGroup(parameterId, element.Identifier) == "Limits")
                    elements.Add(element);
            foreach (IDataElement element in subElements)
                if (SubElementGroup(parameterId, element.Identifier) == "Mode")
                    elements.Add(element);
            return elements;
        }

        public string SubElementGroup(long parameterId, string fieldName)
        {
            return fieldName == "Mode" ? "Mode" : "Limits";
        }

        private IDataElement Element(bool forWrite, string fieldName)
        {
            return EditedValue.Find(_frame.GetHardwareObject(forWrite).GetParameterToRead(_counter), fieldName);
        }
    }
}
