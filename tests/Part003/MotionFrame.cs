using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Tests.Part003
{
    /// <summary>
    /// The frame a counter editor of another plug-in hands its variable pages: one hardware object
    /// whose variable 0 has a name parameter and a structured parameter of limits.
    /// </summary>
    internal class MotionFrame : IHardwareObjectEditorFrame, IMotionEditor, IHardwareObject
    {
        public readonly List<string> Calls = new List<string>();
        public Parameter NameParameter = new Parameter(1, "Name", "STRING") { Value = "'Axis1'" };
        public readonly Parameter Counter = new Parameter(2, "Counter", "STRUCT");

        public MotionFrame(IMetaObject metaObject)
        {
            MetaObject = metaObject;
            Counter.SubElements.Add(new DataElement("Min", "Min", "DINT") { Value = "0" });
            Counter.SubElements.Add(new DataElement("Max", "Max", "DINT") { Value = "100", Unit = "mm" });
            Counter.SubElements.Add(new DataElement("Mode", "Mode", "INT") { Value = "1" });
        }

        public Guid ModelGUID { get { return new Guid(CounterRules.Guid); } }
        public string PageNameBaseFormat { get { return "Counter {0}"; } }
        public IMetaObject MetaObject { get; private set; }

        public event EventHandler<ModeChangedEventArgs> ModeChanged;
        public IHardwareObject GetHardwareObject(bool forWrite) { return this; }
        public IParameter GetVarNameParameterToRead(int variableIdx) { return NameParameter; }
        public void SetVarNameParameter(int variableIdx, string name) { Calls.Add("name " + variableIdx + " " + name); }
        public void Save(int variableIdx, bool commit) { Calls.Add("save " + variableIdx); }
        public string GetVariable(int variableIdx) { return "Axis1"; }
        public void SetVariable(int variableIdx, string name) { Calls.Add("variable " + variableIdx + " " + name); }
        public IParameter GetParameterToRead(int variableIdx) { return Counter; }
    }

    /// <summary>The counter rules of that plug-in: the limits come first under "Limits", the mode under "Mode".</summary>
    [TypeGuid(Guid)]
    public class CounterRules : IHardwareObjectParameterRules, IDeviceParameterSorting
    {
        public const string Guid = "{6E0C2B71-3A55-4E0F-8D2C-91B7A4F0C3D2}";

        public event ParameterModified parameterModified;
        public void Initialize(IHardwareObjectEditorFrame hardwareEditorFrame, int counter) { }
        public bool CheckRules(long parameterId, string fieldName, object value) { return true; }
        public bool IsEnabled(long parameterId, string fieldName) { return true; }
        public void SaveValue(long parameterId, string fieldName, object value) { }

        public List<IDataElement> FilterSubElement(long parameterId, string fieldName, IDataElementCollection subElements)
        {
            List<IDataElement> elements = new List<IDataElement>();
            foreach (IDataElement element in subElements)
                elements.Add(element);
            return elements;
        }

        public string SubElementGroup(long parameterId, string fieldName)
        {
            return fieldName == "Mode" ? "Mode" : "Limits";
        }
    }
}
