// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>
    /// The frame of an editor of a hardware object (a counter or axis of a controller), which
    /// holds one variable, with its parameter, a page.
    /// </summary>
    public interface IHardwareObjectEditorFrame
    {
        IHardwareObject GetHardwareObject(bool forWrite);

        /// <summary>The parameter holding the name of the variable at this index.</summary>
        IParameter GetVarNameParameterToRead(int variableIdx);

        void SetVarNameParameter(int variableIdx, string name);

        /// <summary>Stores the variable at this index.</summary>
        void Save(int variableIdx, bool commit);

        /// <summary>A variable changed its mode, so the pages of the other variables refresh.</summary>
        event EventHandler<ModeChangedEventArgs> ModeChanged;
    }

    public interface IHardwareObject
    {
        IMetaObject MetaObject { get; }

        string GetVariable(int variableIdx);

        void SetVariable(int variableIdx, string name);

        IParameter GetParameterToRead(int variableIdx);
    }

    public class ModeChangedEventArgs : EventArgs
    {
        public ModeChangedEventArgs(int counterIdx, string fieldName)
        {
            CounterIdx = counterIdx;
            FieldName = fieldName;
        }

        public int CounterIdx { get; private set; }

        public string FieldName { get; private set; }
    }
}
