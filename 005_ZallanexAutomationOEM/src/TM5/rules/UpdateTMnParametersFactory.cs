using System;
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Components;
using System.Text.RegularExpressions;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{068789EF-9C98-4ff6-89F1-1A0B7F121F66}")]
    public class UpdateTMnParametersFactory : IUpdateDeviceParametersFactory
    {
        private bool isNewAI4H;

        private bool isNewCompactIo;

        private readonly Version v3113 = new Version(3, 1, 1, 3);

        private readonly Version v3117 = new Version(3, 1, 1, 7);

        private List<string> compactIos = new List<string>() { "TM5C12D6T6L", "TM5C12D8T", "TM5C24D12R", "TM5C24D18T" };


        public bool GetMatch(IDeviceObject deviceObject, IConnector connector)
        {
            // for device build label version label don't match
            if (deviceObject == null
                || deviceObject.DeviceIdentification == null
                || string.IsNullOrEmpty(deviceObject.DeviceIdentification.Version)
                || !Regex.IsMatch(deviceObject.DeviceIdentification.Version, @"^\d+\.\d+\.\d+\.\d+$"))
                return false;

            Version referenceVersion = new Version(deviceObject.DeviceIdentification.Version);
            isNewAI4H = string.Compare(deviceObject.DeviceInfo.Name, "TM5SAI4H", StringComparison.OrdinalIgnoreCase) == 0
                && referenceVersion >= v3113;
            // The name is upper-cased before the lookup, so "tm5c12d8t" matches; both flags are
            // set even when the connector test below returns false.
            isNewCompactIo = compactIos.Contains(deviceObject.DeviceInfo.Name.ToUpper()) 
                && referenceVersion >= v3117;

            return connector.ConnectorRole == ConnectorRole.Child
                && (connector.Interface == "Zallanex.Mxxx.Xbus" || connector.Interface == "Zallanex.Mxxx.XbusEmbedded");
        }


        public bool AddParameter(IParameterSet paramset, IParameter newparam)
        {
            // Allows adding only the parameter with this id, and only after GetMatch has flagged a
            // newer compact IO device.
            return isNewCompactIo && newparam.Id == 0x3000802;
        }

        public bool MergeParameter(IParameterSet paramset, IParameter oldparam, IParameter newparam)
        {
            // Existing parameters are never merged.
            return false;
        }

        public void StartUpdateParameters(IDeviceObject deviceObject, IConnector connector)
        {
        }

        public void EndUpdateParameters(IDeviceObject deviceObject, IConnector connector)
        {
            if (isNewAI4H)
            {
                IParameterSet4 paramset = connector.HostParameterSet as IParameterSet4;
                // Without the newer parameter-set or string-table interface, the update stops
                // without changes.
                if (paramset == null)
                    return;
                IStringTable3 stringTable = paramset.StringTable as IStringTable3;
                if (stringTable == null)
                    return;

                int bitStatus01 = 0;
                var param1 = paramset.GetParameter(0x80000033);
                var param2 = paramset.GetParameter(0x8000007E);
                var param3 = paramset.GetParameter(0x800000C9);
                var param4 = paramset.GetParameter(0x80000114);
                // Each status parameter set to "1" adds its own weight; the first and third
                // together give 17 + 68 = 85, and each of the 16 combinations gives a different
                // sum.
                if (param1.Value == "1")
                {
                    bitStatus01 += 17;
                }
                if (param2.Value == "1")
                {
                    bitStatus01 += 34;
                }
                if (param3.Value == "1")
                {
                    bitStatus01 += 68;
                }
                if (param4.Value == "1")
                {
                    bitStatus01 += 136;
                }

                IParameter9 bitfieldStatus01 = paramset.GetParameter(0x3000831) as IParameter9;

                if (bitfieldStatus01 != null)
                {
                    int index = 0;
                    foreach (IDataElement7 subElement in bitfieldStatus01.SubElements)
                    {
                        // With a sum of 85, a sub-element's name key is
                        // "TM5SAInH.BitfieldStatus01v85." followed by its identifier, and its
                        // description key adds ".Description"; the current visible name and
                        // description are passed in when the references are created.
                        string languageId = string.Format("TM5SAInH.BitfieldStatus01v{0}.{1}", bitStatus01.ToString(), subElement.Identifier);
                        IStringRef nameRef = stringTable.CreateStringRef("localStrings", languageId, subElement.VisibleName);
                        IStringRef descRef = stringTable.CreateStringRef("localStrings", languageId + ".Description", subElement.Description);

                        subElement.SetName(nameRef);
                        subElement.SetDescription(descRef);
                        index++; 
                    }

                }
            }
        }
    }
}
