// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using System;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.DeviceEditor;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>A hardware object editor whose variable pages show the parameters of a rule plug-in.</summary>
    public interface IMotionEditor
    {
        /// <summary>The TypeGuid of the rule plug-in of the parameters.</summary>
        Guid ModelGUID { get; }

        /// <summary>The page name, with {0} for the variable index.</summary>
        string PageNameBaseFormat { get; }
    }

    /// <summary>The editor of a controller's counters: every mode change refreshes every page.</summary>
    public interface IHSCControllerEditor
    {
    }

    /// <summary>The editor of one counter object: a mode change refreshes the other pages.</summary>
    public interface IHSCObjectEditor
    {
    }

    /// <summary>The page of one variable of a motion or counter editor.</summary>
    public interface IMotionEditorPage : IEditorPage, IPrintableEx
    {
        IHardwareObjectEditorFrame EditorFrame { get; set; }
        int VariableIdx { get; set; }
        bool Editable { set; }
        void Reload();
        void RefreshMode(int variableIdx, string fieldName);
        bool TrySelect(long lPosition, int nOffset, int nLength);
    }
}
