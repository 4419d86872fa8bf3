/*
 * Keeps report print settings, meaning the position and whether to print, for each project or item
 * GUID. They are stored as one array in the user's option storage under a fixed subkey.
 * ReportItemParameters is the archivable record: it serializes three known values, and while
 * loaded it holds other incoming names in a table that is cleared before it is saved again. The
 * static service reads, updates or appends, and removes entries by GUID, and always writes the
 * whole array back. When no usable array is stored, it creates a one-element array.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Options;
using _3S.CoDeSys.ObjectCommands;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;


namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    /// <summary>
    /// Report settings of the project or of a single item, kept in the option storage
    /// </summary>
    [TypeGuidAttribute("{D10F324A-A960-4e42-9AA2-8E338A5426AB}")]
    public class ReportItemParameters: IArchivable
    {
        /// <summary>
        /// -1 marks a position that was never set; a record loaded without a Position value keeps
        /// it.
        /// </summary>
        private int _position = -1; //Initialized with "wrong" value
        private bool _toBePrinted = true;

        /// <summary>Position in the report because there are 2 types of Reports one Project report the other the specific item report</summary>
        public int Position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>Item should be printed</summary>
        public bool ToBePrinted
        {
            get { return _toBePrinted; }
            set { _toBePrinted = value; }
        }
        /// <summary>ObjectGuid of the project or the item defining which item it is</summary>
        private Guid _guid;
        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        #region IArchivable
        public void AfterDeserialize()
        {
        }

        public void BeforeSerialize()
        {
            // Clearing the table before writing means only Position, ToBePrinted and Guid are
            // saved; any extra values read at load time are dropped.
            if (_unknown != null)
                _unknown.Clear();
        }

        public object GetSerializableValue(string stValueName)
        {
            // Known names return their property. Any other name is looked up in the table and
            // yields null when there is no table or the key is missing, because the Hashtable
            // indexer returns null for absent keys.
            if (stValueName == PositionName)
                return Position;
            else if (stValueName == ToBePrintedName)
                return ToBePrinted;
            else if (stValueName == GuidName)
                return Guid;

            else if (_unknown != null)
            {
                return _unknown[stValueName];
            }
            return null;
        }

        public string[] SerializableValueNames
        {
            get
            {
                if (_unknown != null)
                {
                    ArrayList a = new ArrayList();
                    a.Add(PositionName);
                    a.Add(ToBePrintedName);
                    a.Add(GuidName);
                    a.AddRange(_unknown);
                    string[] sa = new string[a.Count];
                    a.CopyTo(sa);
                    return sa;
                }
                else
                {
                    // With no table, the names come in the fixed order Position, ToBePrinted,
                    // Guid.
                    string[] sa = new string[3];
                    sa[0] = PositionName;
                    sa[1] = ToBePrintedName;
                    sa[2] = GuidName;
                    return sa;
                }
            }
        }

        public void SetSerializableValue(string stValueName, object value)
        {
            // A value is taken only if its type matches. A Position that is not an int, or a
            // ToBePrinted that is not a bool, goes to the table instead. A Guid value sets the
            // property and is also stored in the table under "Guid".
            if (stValueName == PositionName && value is int)
            {
                Position = (int)value;
            }
            else if (stValueName == ToBePrintedName && value is bool)
            {
                ToBePrinted = (bool)value;
            }
            else
            {
                if (stValueName == GuidName && value is Guid)
                {
                    Guid = (Guid)value;
                }
                if (_unknown == null)
                    _unknown = new Hashtable();
                _unknown[stValueName] = value;
            }
        }
        #endregion

        public static string PositionName = "Position";
        public static string ToBePrintedName = "ToBePrinted";
        public static string GuidName = "Guid";

        Hashtable _unknown = null;
    }
    public static class ProjectItemReportService
    {
        private const string REPORT_ITEMS_PARAMETERS = "SoMReportItemsParameters";
        private const string SUB_KEY = "{34259954-4C7B-4228-8A6C-A22EBFDEAF87}";

        private static IOptionKey OptionKey
        {
            get
            {
                // Every read of OptionKey starts again from the current user's root key and calls
                // CreateSubKey, so each HasValue, read and write below goes through the storage
                // again.
                return (SystemInstances.OptionStorage.GetRootKey(OptionRoot.HKCU).CreateSubKey(SUB_KEY));
            }
        }
        public static ReportItemParameters GetProjectReportItemsParameters(Guid guid)
        {
            // Only a stored array of ReportItemParameters counts. Anything else, or no value at
            // all, gives null.
            if (OptionKey.HasValue(REPORT_ITEMS_PARAMETERS, typeof(ReportItemParameters[])))
            {
                var parameterList = (ReportItemParameters[])OptionKey[REPORT_ITEMS_PARAMETERS];

                if (parameterList != null)
                {
                    var parameter = from curParameter in parameterList
                                      where curParameter.Guid == guid
                                      select curParameter;
                    // Exactly one match is required. No match, or two entries with the same GUID,
                    // returns null.
                    if (parameter.Count() == 1)
                    {
                        var newParameters = parameter.ElementAt(0);
                        if (newParameters != null)
                        {
                               // A copy is returned, so changing it does not alter the stored
                               // entry until SetProjectReportItemsParameters writes it back.
                               return new ReportItemParameters { Position = newParameters.Position, ToBePrinted = newParameters.ToBePrinted, Guid = newParameters.Guid };
                        }
                    }
                   
                }
            }
            return null;
        }


        public static void SetProjectReportItemsParameters(ReportItemParameters reportItemParameters)
        {
            if (OptionKey.HasValue(REPORT_ITEMS_PARAMETERS, typeof(ReportItemParameters[])))
            {
                var parameterList = (ReportItemParameters[])OptionKey[REPORT_ITEMS_PARAMETERS];
                ReportItemParameters newParameter = null;
                if (parameterList != null)
                {
                    var result = from parameter in parameterList
                                      where parameter.Guid == reportItemParameters.Guid
                                      select parameter;
                    if (result.Count() == 1)
                    {
                        // A single match is updated in place. Its Guid is left as it is, and the
                        // assignment below stores the changed array.
                        newParameter = result.ElementAt(0);
                        if (newParameter != null)
                        {
                            newParameter.Position = reportItemParameters.Position;
                            newParameter.ToBePrinted = reportItemParameters.ToBePrinted;
                        }
                    }
                  
                    // A new entry is appended when there is no match and also when there are
                    // duplicates. For example, [A] plus a setting for B becomes [A, B], while [A,
                    // A] plus A becomes three entries.
                    if(newParameter == null)
                    {
                        var createParameter = new ReportItemParameters();
                        createParameter.Position = reportItemParameters.Position;
                        createParameter.ToBePrinted = reportItemParameters.ToBePrinted;
                        createParameter.Guid = reportItemParameters.Guid;
                        List<ReportItemParameters> extentedList = parameterList.ToList();
                        extentedList.Add(createParameter);
                        parameterList = extentedList.ToArray();
                    }

                     OptionKey[REPORT_ITEMS_PARAMETERS] = parameterList;
                }
                else
                {
                    // A stored null, like a missing or wrongly typed value, is replaced by a new
                    // one-element array.
                    InitializeOptions(reportItemParameters);
                    return;
                }
            }
            else
            {
                InitializeOptions(reportItemParameters);
            }
        }

        /// <summary>
        /// Remove given Guid from store
        /// </summary>
        /// <param name="guid">object guid to remove</param>
        public static void RemoveProjectReportItemsParameters(Guid guid)
        {
            if (OptionKey.HasValue(REPORT_ITEMS_PARAMETERS, typeof(ReportItemParameters[])))
            {
                var parameterList = (ReportItemParameters[])OptionKey[REPORT_ITEMS_PARAMETERS];
                if (parameterList != null)
                {
                    var list =
                         parameterList.ToList();

                    // Every entry with the GUID is removed, duplicates included. The array is
                    // written back even when nothing matched.
                    var results = list.Where(curParameter=> curParameter.Guid == guid).ToList();
                    results.ForEach(curParameter => list.Remove(curParameter));
                   
                    parameterList = list.ToArray();
                    OptionKey[REPORT_ITEMS_PARAMETERS] = parameterList;
                }
            }

        }

        private static void InitializeOptions(ReportItemParameters reportItemParameters)
        {
            // The fields are copied into a fresh record, so the caller's object is never stored
            // itself.
            var reportParameters = new ReportItemParameters[1];
            reportParameters[0] = new ReportItemParameters();
            reportParameters[0].Position = reportItemParameters.Position;
            reportParameters[0].ToBePrinted = reportItemParameters.ToBePrinted;
            reportParameters[0].Guid = reportItemParameters.Guid;
            OptionKey[REPORT_ITEMS_PARAMETERS] = reportParameters;
        }
    }
}
