/*
 * Keeps the I/O mapping entries of a module's five status words in step with the enable parameters
 * of one connector. For each word the code reads the connector's host parameters and ORs one bit
 * per enabled option into a 16-bit value. It then looks that value up in the word's table of type
 * names and replaces the mapping with that type, or removes the mapping when the value is zero.
 * SetInitialState works on a device object, while the public static BitfieldTypeForStatus methods
 * do the same work per word through an editor frame. The same four status-option parameters feed
 * words 00, 01 and 02, and the same four signal enables feed words 03 and 04, so one parameter
 * change can affect several mappings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.TM5.rules
{
    /// <summary>
    /// The static lookup tables are shared by all instances and by the static editor-frame methods;
    /// instances hold no state of their own, so one object can serve any module.
    /// </summary>
    [TypeGuid("{9BEE79D2-307D-4e3b-8251-02CCF22DE5F2}")]
    internal class TM5SAInHIoMapper : IDeviceIOMapping
    {
        #region --- constants ---
        /// <summary>
        /// Host-parameter ids read from the connector: the first two switch word 00 and words 01/02
        /// on, the next four are per-option enables shared by words 00, 01 and 02, and the last
        /// four are the signal enables for words 03 and 04.
        /// </summary>
        private const long Status0EnableId = 2147483674L;
        private const long Status1EnableId = 2147483675L;
        private const long StatusEnable1Id = 2147483699L;
        private const long StatusEnable2Id = 2147483774L;
        private const long StatusEnable3Id = 2147483849L;
        private const long StatusEnable4Id = 2147483924L;
        private const long SignalEnable1Id = 2147483726L;
        private const long SignalEnable2Id = 2147483801L;
        private const long SignalEnable3Id = 2147483876L;
        private const long SignalEnable4Id = 2147483951L;

        /// <summary>
        /// Ids of the I/O mapping entries that are replaced or removed, one per status word 00 to
        /// 04.
        /// </summary>
        private const long Status00MappingId = 50332289L;
        private const long Status01MappingId = 50333745L;
        private const long Status02MappingId = 50333747L;
        private const long Status03MappingId = 50397313L;
        private const long Status04MappingId = 50331777L;
        #endregion

        #region --- static ---
        /// <summary>
        /// Fills the five tables before any member of the class is used. Each table has one entry
        /// for each of the 15 non-zero combinations of its four option bits, so any non-zero value
        /// built by the methods below finds a key. Word 00 uses bits 1, 2, 4 and 8 plus a fixed
        /// 0x80, word 01 repeats each bit in both nibbles, word 02 uses the low nibble, and words
        /// 03 and 04 use the high nibble.
        /// </summary>
        static TM5SAInHIoMapper()
        {
            Status00Types = new Dictionary<ushort, string>();
            // Keys run from 0x81 to 0x8F because GetBitfieldTypeForStatus00 adds bit 7 whenever
            // any option is on, so 0x80 alone never occurs; options 1 and 4 give 0x85.
            Status00Types.Add(0x0081, "localTypes:TM5SAInH.BitfieldStatus00v129");
            Status00Types.Add(0x0082, "localTypes:TM5SAInH.BitfieldStatus00v130");
            Status00Types.Add(0x0083, "localTypes:TM5SAInH.BitfieldStatus00v131");
            Status00Types.Add(0x0084, "localTypes:TM5SAInH.BitfieldStatus00v132");
            Status00Types.Add(0x0085, "localTypes:TM5SAInH.BitfieldStatus00v133");
            Status00Types.Add(0x0086, "localTypes:TM5SAInH.BitfieldStatus00v134");
            Status00Types.Add(0x0087, "localTypes:TM5SAInH.BitfieldStatus00v135");
            Status00Types.Add(0x0088, "localTypes:TM5SAInH.BitfieldStatus00v136");
            Status00Types.Add(0x0089, "localTypes:TM5SAInH.BitfieldStatus00v137");
            Status00Types.Add(0x008A, "localTypes:TM5SAInH.BitfieldStatus00v138");
            Status00Types.Add(0x008B, "localTypes:TM5SAInH.BitfieldStatus00v139");
            Status00Types.Add(0x008C, "localTypes:TM5SAInH.BitfieldStatus00v140");
            Status00Types.Add(0x008D, "localTypes:TM5SAInH.BitfieldStatus00v141");
            Status00Types.Add(0x008E, "localTypes:TM5SAInH.BitfieldStatus00v142");
            Status00Types.Add(0x008F, "localTypes:TM5SAInH.BitfieldStatus00v143");

            Status01Types = new Dictionary<ushort, string>();
            // Keys have equal high and low nibbles because BitfieldTypeForStatus01 ORs 0x11, 0x22,
            // 0x44 or 0x88 per option; stopped plus running gives 0x33.
            Status01Types.Add(0x0011, "localTypes:TM5SAInH.BitfieldStatus01v17");
            Status01Types.Add(0x0022, "localTypes:TM5SAInH.BitfieldStatus01v34");
            Status01Types.Add(0x0033, "localTypes:TM5SAInH.BitfieldStatus01v51");
            Status01Types.Add(0x0044, "localTypes:TM5SAInH.BitfieldStatus01v68");
            Status01Types.Add(0x0055, "localTypes:TM5SAInH.BitfieldStatus01v85");
            Status01Types.Add(0x0066, "localTypes:TM5SAInH.BitfieldStatus01v102");
            Status01Types.Add(0x0077, "localTypes:TM5SAInH.BitfieldStatus01v119");
            Status01Types.Add(0x0088, "localTypes:TM5SAInH.BitfieldStatus01v136");
            Status01Types.Add(0x0099, "localTypes:TM5SAInH.BitfieldStatus01v153");
            Status01Types.Add(0x00AA, "localTypes:TM5SAInH.BitfieldStatus01v170");
            Status01Types.Add(0x00BB, "localTypes:TM5SAInH.BitfieldStatus01v187");
            Status01Types.Add(0x00CC, "localTypes:TM5SAInH.BitfieldStatus01v204");
            Status01Types.Add(0x00DD, "localTypes:TM5SAInH.BitfieldStatus01v221");
            Status01Types.Add(0x00EE, "localTypes:TM5SAInH.BitfieldStatus01v238");
            Status01Types.Add(0x00FF, "localTypes:TM5SAInH.BitfieldStatus01v255");

            Status02Types = new Dictionary<ushort, string>();
            // Keys 1 to 15 are the plain sums of the option bits 1, 2, 4 and 8 set by
            // BitfieldTypeForStatus02.
            Status02Types.Add(0x0001, "localTypes:TM5SAInH.BitfieldStatus02v1");
            Status02Types.Add(0x0002, "localTypes:TM5SAInH.BitfieldStatus02v2");
            Status02Types.Add(0x0003, "localTypes:TM5SAInH.BitfieldStatus02v3");
            Status02Types.Add(0x0004, "localTypes:TM5SAInH.BitfieldStatus02v4");
            Status02Types.Add(0x0005, "localTypes:TM5SAInH.BitfieldStatus02v5");
            Status02Types.Add(0x0006, "localTypes:TM5SAInH.BitfieldStatus02v6");
            Status02Types.Add(0x0007, "localTypes:TM5SAInH.BitfieldStatus02v7");
            Status02Types.Add(0x0008, "localTypes:TM5SAInH.BitfieldStatus02v8");
            Status02Types.Add(0x0009, "localTypes:TM5SAInH.BitfieldStatus02v9");
            Status02Types.Add(0x000A, "localTypes:TM5SAInH.BitfieldStatus02v10");
            Status02Types.Add(0x000B, "localTypes:TM5SAInH.BitfieldStatus02v11");
            Status02Types.Add(0x000C, "localTypes:TM5SAInH.BitfieldStatus02v12");
            Status02Types.Add(0x000D, "localTypes:TM5SAInH.BitfieldStatus02v13");
            Status02Types.Add(0x000E, "localTypes:TM5SAInH.BitfieldStatus02v14");
            Status02Types.Add(0x000F, "localTypes:TM5SAInH.BitfieldStatus02v15");

            Status03Types = new Dictionary<ushort, string>();
            // Keys are the signal bits 0x10 to 0x80 in the high nibble; all four signals on gives
            // 0xF0.
            Status03Types.Add(0x0010, "localTypes:TM5SAInH.BitfieldStatus03v16");
            Status03Types.Add(0x0020, "localTypes:TM5SAInH.BitfieldStatus03v32");
            Status03Types.Add(0x0030, "localTypes:TM5SAInH.BitfieldStatus03v48");
            Status03Types.Add(0x0040, "localTypes:TM5SAInH.BitfieldStatus03v64");
            Status03Types.Add(0x0050, "localTypes:TM5SAInH.BitfieldStatus03v80");
            Status03Types.Add(0x0060, "localTypes:TM5SAInH.BitfieldStatus03v96");
            Status03Types.Add(0x0070, "localTypes:TM5SAInH.BitfieldStatus03v112");
            Status03Types.Add(0x0080, "localTypes:TM5SAInH.BitfieldStatus03v128");
            Status03Types.Add(0x0090, "localTypes:TM5SAInH.BitfieldStatus03v144");
            Status03Types.Add(0x00A0, "localTypes:TM5SAInH.BitfieldStatus03v160");
            Status03Types.Add(0x00B0, "localTypes:TM5SAInH.BitfieldStatus03v176");
            Status03Types.Add(0x00C0, "localTypes:TM5SAInH.BitfieldStatus03v192");
            Status03Types.Add(0x00D0, "localTypes:TM5SAInH.BitfieldStatus03v208");
            Status03Types.Add(0x00E0, "localTypes:TM5SAInH.BitfieldStatus03v224");
            Status03Types.Add(0x00F0, "localTypes:TM5SAInH.BitfieldStatus03v240");

            Status04Types = new Dictionary<ushort, string>();
            // Same keys as word 03, since BitfieldTypeForStatus04 builds its value from the same
            // four signals; only the type names and the mapping id differ.
            Status04Types.Add(0x0010, "localTypes:TM5SAInH.BitfieldStatus04v16");
            Status04Types.Add(0x0020, "localTypes:TM5SAInH.BitfieldStatus04v32");
            Status04Types.Add(0x0030, "localTypes:TM5SAInH.BitfieldStatus04v48");
            Status04Types.Add(0x0040, "localTypes:TM5SAInH.BitfieldStatus04v64");
            Status04Types.Add(0x0050, "localTypes:TM5SAInH.BitfieldStatus04v80");
            Status04Types.Add(0x0060, "localTypes:TM5SAInH.BitfieldStatus04v96");
            Status04Types.Add(0x0070, "localTypes:TM5SAInH.BitfieldStatus04v112");
            Status04Types.Add(0x0080, "localTypes:TM5SAInH.BitfieldStatus04v128");
            Status04Types.Add(0x0090, "localTypes:TM5SAInH.BitfieldStatus04v144");
            Status04Types.Add(0x00A0, "localTypes:TM5SAInH.BitfieldStatus04v160");
            Status04Types.Add(0x00B0, "localTypes:TM5SAInH.BitfieldStatus04v176");
            Status04Types.Add(0x00C0, "localTypes:TM5SAInH.BitfieldStatus04v192");
            Status04Types.Add(0x00D0, "localTypes:TM5SAInH.BitfieldStatus04v208");
            Status04Types.Add(0x00E0, "localTypes:TM5SAInH.BitfieldStatus04v224");
            Status04Types.Add(0x00F0, "localTypes:TM5SAInH.BitfieldStatus04v240");

        }
        #endregion

        #region --- properties ---
        /// <summary>
        /// Set once by the static constructor and only read afterwards; indexing with a missing key
        /// throws KeyNotFoundException, which the callers avoid by looking up only non-zero values
        /// built from the bits above.
        /// </summary>
        private static Dictionary<UInt16, string> Status00Types { get; set; }
        private static Dictionary<UInt16, string> Status01Types { get; set; }
        private static Dictionary<UInt16, string> Status02Types { get; set; }
        private static Dictionary<UInt16, string> Status03Types { get; set; }
        private static Dictionary<UInt16, string> Status04Types { get; set; }
        #endregion

        #region --- members ---
        /// <summary>
        /// Finds the connector whose ConnectorId matches, then brings the mappings of all five
        /// status words in line with its parameters. A null module or a connectorId of -1 skips the
        /// search, and if no connector matches, nothing is changed.
        /// </summary>
        public void SetInitialState(IDeviceObject module, int connectorId)
        {
            IConnector currentConnector = null;
            if (module != null && connectorId != -1)
            {
                foreach (IConnector connector in module.Connectors)
                {
                    if (connector.ConnectorId == connectorId)
                    {
                        currentConnector = connector;
                        // Only the first connector with a matching id is used.
                        break;
                    }
                }
            }
            if (currentConnector != null)
            {
                // Each treatment touches its own mapping ids, so the three calls do not depend on
                // one another's results.
                TreatmentForStatus00(currentConnector, module, connectorId);
                TreatmentForStatus01AndStatus02(currentConnector, module, connectorId);
                TreatmentForStatus03AndStatus04(currentConnector, module, connectorId);
            }
        }

        /// <summary>
        /// Leaves word 00 as it is when its enable parameter is missing and removes the mapping
        /// when the enable is "0". Otherwise the value from GetBitfieldTypeForStatus00 picks the
        /// type, or the mapping is removed when no option is on.
        /// </summary>
        private void TreatmentForStatus00(IConnector currentConnector, IDeviceObject module, int connectorId)
        {
            IParameter EnableStatus0 = currentConnector.HostParameterSet.GetParameter(Status0EnableId);
            if (EnableStatus0 != null)
            {
                // Only exactly "0" removes here; any other value goes on to the bit calculation,
                // which yields zero, and so removes the mapping, unless the value is "1".
                if (EnableStatus0.Value == "0")
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, Status00MappingId);
                }
                else
                {
                    // Non-zero results always lie in 0x81 to 0x8F, all of which are keys of
                    // Status00Types.
                    UInt16 bitfieldType = GetBitfieldTypeForStatus00(currentConnector, connectorId);
                    if (bitfieldType != 0)
                    {
                        string bitfieldTypeName = string.Empty;
                        bitfieldTypeName = Status00Types[bitfieldType];

                        Tools.ReplaceIOMappingParameter(module, connectorId, Status00MappingId, bitfieldTypeName);
                    }
                    else
                    {
                        Tools.RemoveIOMappingParameter(module, connectorId, Status00MappingId);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike word 00, this only ever removes the word 01 and 02 mappings and never writes a
        /// type, so when any option is on, the existing entries stay as they are.
        /// </summary>
        private void TreatmentForStatus01AndStatus02(IConnector currentConnector, IDeviceObject module, int connectorId)
        {
            IParameter EnableStatus1 = currentConnector.HostParameterSet.GetParameter(Status1EnableId);
            if (EnableStatus1 != null)
            {
                // Both words share this enable, so turning it off removes both mappings together.
                if (EnableStatus1.Value == "0")
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, Status01MappingId);
                    Tools.RemoveIOMappingParameter(module, connectorId, Status02MappingId);
                }
                else
                {
                    // Each flag starts true and is cleared when its option parameter is exactly
                    // "1", so all four stay true only when no option is on; a missing parameter
                    // counts as off.
                    bool isStopped = true; 
                    bool isRunning = true; 
                    bool isCalibrating = true; 
                    bool isInitializing = true;
                    IParameter EnableStopped = currentConnector.HostParameterSet.GetParameter(StatusEnable1Id);
                    if (EnableStopped != null && EnableStopped.Value == "1")
                        isStopped = false;
                    IParameter EnableRunning = currentConnector.HostParameterSet.GetParameter(StatusEnable2Id);
                    if (EnableRunning != null && EnableRunning.Value == "1")
                        isRunning = false;
                    IParameter EnableCalibrating = currentConnector.HostParameterSet.GetParameter(StatusEnable3Id);
                    if (EnableCalibrating != null && EnableCalibrating.Value == "1")
                        isCalibrating = false;
                    IParameter EnableInitializing = currentConnector.HostParameterSet.GetParameter(StatusEnable4Id);
                    if (EnableInitializing != null && EnableInitializing.Value == "1")
                        isInitializing = false;
                    // With the enable on and only the running option at "1", isRunning is false
                    // and both mappings are kept.
                    if (isStopped && isRunning && isCalibrating && isInitializing)
                    {
                        Tools.RemoveIOMappingParameter(module, connectorId, Status01MappingId);
                        Tools.RemoveIOMappingParameter(module, connectorId, Status02MappingId);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the word 03 and 04 mappings only when none of the four signal enables is on;
        /// there is no master enable here, and no type is written.
        /// </summary>
        private void TreatmentForStatus03AndStatus04(IConnector currentConnector, IDeviceObject module, int connectorId)
        {
            bool hasSignal1 = false;
            bool hasSignal2 = false;
            bool hasSignal3 = false;
            bool hasSignal4 = false;
            IParameter EnableSignal1 = currentConnector.HostParameterSet.GetParameter(SignalEnable1Id);
            // A signal enable counts as on for any value other than "0", while the status options
            // above need exactly "1".
            if (EnableSignal1 != null && EnableSignal1.Value != "0")
                hasSignal1 = true;
            IParameter EnableSignal2 = currentConnector.HostParameterSet.GetParameter(SignalEnable2Id);
            if (EnableSignal2 != null && EnableSignal2.Value != "0")
                hasSignal2 = true;
            IParameter EnableSignal3 = currentConnector.HostParameterSet.GetParameter(SignalEnable3Id);
            if (EnableSignal3 != null && EnableSignal3.Value != "0")
                hasSignal3 = true;
            IParameter EnableSignal4 = currentConnector.HostParameterSet.GetParameter(SignalEnable4Id);
            if (EnableSignal4 != null && EnableSignal4.Value != "0")
                hasSignal4 = true;
            // If only signal 2 is "1", both mappings are kept; if all four are "0" or absent, both
            // are removed.
            if (!hasSignal1 && !hasSignal2 && !hasSignal3 && !hasSignal4)
            {
                Tools.RemoveIOMappingParameter(module, connectorId, Status03MappingId);
                Tools.RemoveIOMappingParameter(module, connectorId, Status04MappingId);
            }
        }

        /// <summary>
        /// Editor-frame form of the word 00 update, which builds the value with
        /// GetBitfieldTypeForStatus00 on the frame's connector and replaces or removes the mapping
        /// through the frame. It has no separate branch for an enable of "0"; that case yields zero
        /// and so removes the mapping in the same way.
        /// </summary>
        public static void BitfieldTypeForStatus00(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            IConnector connector = (connectorEditorFrame).GetConnector(connectorId, true);

            UInt16 bitfieldType = GetBitfieldTypeForStatus00(connector, connectorId);
            if (bitfieldType != 0)
            {
                string bitfieldTypeName = string.Empty;
                bitfieldTypeName = Status00Types[bitfieldType];

                Tools.ReplaceIOMappingParameter(connectorEditorFrame, connectorId, Status00MappingId, bitfieldTypeName);
            }
            else
            {
                Tools.RemoveIOMappingParameter(connectorEditorFrame, connectorId, Status00MappingId);
            }
        }

        /// <summary>
        /// Builds the word 01 value: when the status 1 enable is "1", each option set to "1" adds a
        /// bit pattern that has the same bit in both nibbles. Stopped and initializing give 0x11 |
        /// 0x88 = 0x99, which maps to BitfieldStatus01v153. A zero value, from a disabled word or
        /// no option set, removes the mapping.
        /// </summary>
        public static void BitfieldTypeForStatus01(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            IParameter parEnableStatus1 = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(Status1EnableId);
            IParameter parEnableIsStopped = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable1Id);
            IParameter parEnableIsRunning = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable2Id);
            IParameter parEnableIsCalibrating = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable3Id);
            IParameter parEnableIsInitializing = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable4Id);
            UInt16 valueByte = 0;
            string typeName = string.Empty;
            // Any enable value other than "1" leaves valueByte at zero, so the mapping is removed
            // below.
            if (parEnableStatus1.Value == "1")
            {
                if (parEnableIsStopped != null && parEnableIsStopped.Value == "1")
                    valueByte |= 0x0011;
                if (parEnableIsRunning != null && parEnableIsRunning.Value == "1")
                    valueByte |= 0x0022;
                if (parEnableIsCalibrating != null && parEnableIsCalibrating.Value == "1")
                    valueByte |= 0x0044;
                if (parEnableIsInitializing != null && parEnableIsInitializing.Value == "1")
                    valueByte |= 0x0088;
            }
            // Non-zero values here are always one of the 15 keys of Status01Types, so the lookup
            // finds an entry.
            if (valueByte != 0)
            {
                typeName = Status01Types[valueByte];
                Tools.ReplaceIOMappingParameter(connectorEditorFrame, connectorId, Status01MappingId, typeName);
            }
            else
            {
                Tools.RemoveIOMappingParameter(connectorEditorFrame, connectorId, Status01MappingId);
            }
        }

        /// <summary>
        /// Uses the same parameters and rule as BitfieldTypeForStatus01, but each option adds a
        /// single low-nibble bit, so word 02 gets the plain 4-bit mask; stopped and initializing
        /// give 0x09.
        /// </summary>
        public static void BitfieldTypeForStatus02(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            IParameter parEnableStatus1 = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(Status1EnableId);
            IParameter parEnableIsStopped = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable1Id);
            IParameter parEnableIsRunning = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable2Id);
            IParameter parEnableIsCalibrating = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable3Id);
            IParameter parEnableIsInitializing = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(StatusEnable4Id);
            UInt16 valueByte = 0;
            string typeName = string.Empty;
            if (parEnableStatus1.Value == "1")
            {
                if (parEnableIsStopped != null && parEnableIsStopped.Value == "1")
                    valueByte |= 0x0001;
                if (parEnableIsRunning != null && parEnableIsRunning.Value == "1")
                    valueByte |= 0x0002;
                if (parEnableIsCalibrating != null && parEnableIsCalibrating.Value == "1")
                    valueByte |= 0x0004;
                if (parEnableIsInitializing != null && parEnableIsInitializing.Value == "1")
                    valueByte |= 0x0008;
            }
            if (valueByte != 0)
            {
                typeName = Status02Types[valueByte];
                Tools.ReplaceIOMappingParameter(connectorEditorFrame, connectorId, Status02MappingId, typeName);
            }
            else
            {
                Tools.RemoveIOMappingParameter(connectorEditorFrame, connectorId, Status02MappingId);
            }
        }

        /// <summary>
        /// Builds the word 03 value from the four signal enables, adding 0x10, 0x20, 0x40 or 0x80
        /// for each enable whose value is not "0"; a missing parameter adds nothing. The first and
        /// third signals give 0x50, which maps to BitfieldStatus03v80.
        /// </summary>
        public static void BitfieldTypeForStatus03(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            IParameter EnableActiveJumperMissing = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable1Id);
            IParameter EnableActiveMisMatchedJumper = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable2Id);
            IParameter EnableActiveSupplyFailed = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable3Id);
            IParameter EnableSupplyOverload = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable4Id);
            UInt16 valueByte = 0;
            string typeName = string.Empty;
            if (EnableActiveJumperMissing != null && EnableActiveJumperMissing.Value != "0")
                valueByte |= 0x0010;
            if (EnableActiveMisMatchedJumper != null && EnableActiveMisMatchedJumper.Value != "0")
                valueByte |= 0x0020;
            if (EnableActiveSupplyFailed != null && EnableActiveSupplyFailed.Value != "0")
                valueByte |= 0x0040;
            if (EnableSupplyOverload != null && EnableSupplyOverload.Value != "0")
                valueByte |= 0x0080;
            if (valueByte != 0)
            {
                typeName = Status03Types[valueByte];
                Tools.ReplaceIOMappingParameter(connectorEditorFrame, connectorId, Status03MappingId, typeName);
            }
            else
            {
                Tools.RemoveIOMappingParameter(connectorEditorFrame, connectorId, Status03MappingId);
            }
        }

        /// <summary>
        /// Computes the same value as BitfieldTypeForStatus03 from the same parameters and applies
        /// it to word 04's table and mapping id, so the two words get matching bit patterns.
        /// </summary>
        public static void BitfieldTypeForStatus04(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            IParameter EnableActiveJumperMissing = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable1Id);
            IParameter EnableActiveMisMatchedJumper = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable2Id);
            IParameter EnableActiveSupplyFailed = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable3Id);
            IParameter EnableSupplyOverload = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(SignalEnable4Id);
            UInt16 valueByte = 0;
            string typeName = string.Empty;
            if (EnableActiveJumperMissing != null && EnableActiveJumperMissing.Value != "0")
                valueByte |= 0x0010;
            if (EnableActiveMisMatchedJumper != null && EnableActiveMisMatchedJumper.Value != "0")
                valueByte |= 0x0020;
            if (EnableActiveSupplyFailed != null && EnableActiveSupplyFailed.Value != "0")
                valueByte |= 0x0040;
            if (EnableSupplyOverload != null && EnableSupplyOverload.Value != "0")
                valueByte |= 0x0080;
            if (valueByte != 0)
            {
                typeName = Status04Types[valueByte];
                Tools.ReplaceIOMappingParameter(connectorEditorFrame, connectorId, Status04MappingId, typeName);
            }
            else
            {
                Tools.RemoveIOMappingParameter(connectorEditorFrame, connectorId, Status04MappingId);
            }
        }

        /// <summary>
        /// Returns the word 00 value for a connector. It is zero when the status 0 enable is not
        /// "1" or no option is "1"; otherwise it is bits 1, 2, 4 and 8 for the four options plus
        /// 0x80. The first and second options give 0x03, which then becomes 0x83.
        /// </summary>
        private static UInt16 GetBitfieldTypeForStatus00(IConnector connector, int connectorId)
        {
            IParameter EnableStatus0 = connector.HostParameterSet.GetParameter(Status0EnableId);
            // These are the same four parameter ids that drive words 01 and 02, read here under
            // other local names.
            IParameter EnableNotConfigured = connector.HostParameterSet.GetParameter(StatusEnable1Id);
            IParameter EnableNotRecognized = connector.HostParameterSet.GetParameter(StatusEnable2Id);
            IParameter EnableVersionNoLongerSupported = connector.HostParameterSet.GetParameter(StatusEnable3Id);
            IParameter EnableVersionNotSupported = connector.HostParameterSet.GetParameter(StatusEnable4Id);
            UInt16 valueByte = 0x0000;
            if (EnableStatus0.Value == "1")
            {
                if (EnableNotConfigured != null && EnableNotConfigured.Value == "1")
                {
                    valueByte |= 0x0001;
                }
                if (EnableNotRecognized != null && EnableNotRecognized.Value == "1")
                {
                    valueByte |= 0x0002;
                }
                if (EnableVersionNoLongerSupported != null && EnableVersionNoLongerSupported.Value == "1")
                {
                    valueByte |= 0x0004;
                }
                if (EnableVersionNotSupported != null && EnableVersionNotSupported.Value == "1")
                {
                    valueByte |= 0x0008;
                }
                // Bit 7 is added only when some option bit is set, so the result is either 0 or in
                // 0x81 to 0x8F, and never 0x80.
                if (valueByte != 0x00)
                {
                    valueByte |= 0x0080;
                }
            }
            return valueByte;
        }
        #endregion

    }
}
