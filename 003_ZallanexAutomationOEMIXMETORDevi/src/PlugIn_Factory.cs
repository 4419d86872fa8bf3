using System;

using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    #region IoApplicationItemZallanex

    /// <summary>
    /// Class to store a IO application
    /// </summary>
    internal class IoApplicationItemZallanex : IComparable
    {
        private Guid _guidApp;
        private string _stName;

        /// <summary>
        /// Constructor for a IO application
        /// </summary>
        /// <param name="guidApp">The Guid of the IO application</param>
        /// <param name="stName">The name of the IO application</param>
        internal IoApplicationItemZallanex(Guid guidApp, string stName)
        {
            _stName = stName;
            _guidApp = guidApp;
        }

        public int CompareTo(object obj)
        {
            // Sorts by name only. Comparing with an object that is not an
            // IoApplicationItemZallanex throws InvalidCastException, and comparing with null
            // throws NullReferenceException.
            return this._stName.CompareTo(((IoApplicationItemZallanex)obj)._stName);
        }

        public override string ToString()
        {
            return _stName;
        }

        internal Guid ApplicationGuid
        {
            get
            {
                return _guidApp;
            }
        }

    }
    #endregion

    #region EnumData

    /// <summary>
    /// Store the enumeration data
    /// </summary>
    internal class EnumData : IFixedChoiceData
    {
        private string visibleName = string.Empty;
        private string value = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="visibleName">The visible name</param>
        /// <param name="value">The source</param>
        public EnumData(string visibleName, string value)
        {
            this.visibleName = visibleName;
            this.value = value;
        }

        public override string ToString()
        {
            // Return the visible name
            return visibleName;
        }


        /// <summary>
        /// Gets the visible name
        /// </summary>
        public string VisibleName
        {
            get
            {
                return this.visibleName;
            }
        }

        /// <summary>
        /// Get the value
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }
        }
    }
    #endregion

    #region Constants

    internal static class Constants
    {
        public const string SerialLineModuleID ="SerialLine";
        public const int ModuleTypeSerialLine = 41001;
        
        public const int ModuleTypeProfibus = 34;

        /// <summary>
        /// Values 0 to 5 give the column order of the parameter table. Inserting a member shifts
        /// every column after it.
        /// </summary>
        public enum ColumnIndex
        {
            Parameter = 0,
            Type,
            Value,
            DefaultValue,
            Unit,
            Description
        }

        
        // enum for source value of countingmode
        internal const string UpDownCountMode = "UpDownCountMode";

        // enum fort scope enum of diagnostic and output channel
        internal const string ScopeEnum =  "scope_enum";
        /// <summary>
        /// Identifiers are matched case-sensitively against data element identifiers in
        /// InitializeValue.
        /// </summary>
        internal const string OutputScopeEnum = "Output_scope_enum";

        // to determine channel tpe
        public const string CustomProgrammable = "se:Programmable";

    }

    #endregion

}
