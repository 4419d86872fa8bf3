/*
 * Checks serial-line settings on the device being built and reports any problems as build
 * messages; nothing is returned. Analyse scans the device's direct child connectors. An embedded
 * serial connector leads to its first readable child, while a PCI connector leads, through each
 * slot device of type 41000, to that slot's first readable child. Each manager found goes to
 * AnalyzeSerialLineConfiguration, which finds the used connector, checks the baud rate and reads
 * the data bit count. It then dispatches on device type to the ASCII, Modbus or Modbus I/O scanner
 * checks. A device or connector whose first build property says excluded is skipped before any
 * check runs.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.MxxxCustomParameterValidation;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{874BFAE3-2615-40f1-B9E9-25290E772659}")]
    internal class SerialLineRules : IBuildAnalyserRule
    {
        //Constants
        public static class ModbusIOScanner
        {
            /// <summary>
            /// Compared against DeviceIdentification.Type in the dispatch switch, alongside the
            /// ASCII and Modbus manager types.
            /// </summary>
            public const int TYPE = 90;
            public const string INTERFACE = "Zallanex.ModbusSerial";

            public const long MODE = 9000;
            public const long TIME_BETWEEN_FRAMES = 9002;

            /// <summary>
            /// The quotes are part of the value, because the raw parameter Value text is matched
            /// against these strings. They also appear inside the formatted error message.
            /// </summary>
            public const string MODE_RTU = "'RTU'";
            public const string MODE_ASCII = "'ASCII'";
        }

        private const string InterframeDelayValidateMethod = "InterframeDelayValidate";
        /// <summary>
        /// These are IDs of the protocol-specific parameters read from the host parameter set of
        /// the matching connector.
        /// </summary>
        private const long ASCIIParameter = 10010;
        private const long ModbusParameter = 10020;
        public const string Baudrate = "Bauds";
        /// <summary>
        /// The limit is inclusive: a rate of exactly 38400 passes, while 57600 or 115200 raises an
        /// error.
        /// </summary>
        public const int BaurateLimit = 38400;
        private const int PCISerialType = 41000;
        private const int ASCIIType = 41100;
        private const int ModbusType = 41101;
        /// <summary>
        /// Managers of this type are exempt from the baud rate check and match no case in the
        /// protocol dispatch, so they receive no checks at all.
        /// </summary>
        private const int GardeNorType = 41102;
        public const string DataFormat = "DataFormat";
        public const string Timeout = "FrameReceivedTimeout";
        public const string FrameLengthReceived = "FrameLengthReceived";
        public const string CharFrameStart = "CharFrameStart";
        public const string CharFrameEnd1 = "CharFrameEnd1";
        public const string CharFrameEnd2 = "CharFrameEnd2";
        private const int BIT_NUMBER = 11;
        public const string Mode = "Mode";
        public const string TimeBetweenFrames = "InterframeDelay";
        public const string Address = "Address";
        /// <summary>
        /// These are compared with the numeric Mode sub-element after it is parsed, so a mode of 0
        /// means RTU and 1 means ASCII.
        /// </summary>
        public const long EnumRTU = 0;
        public const long EnumASCII = 1;

        //Methods
        /// <summary>
        /// Analyse: General analysis function of the SerialLine plugin
        /// </summary>
        public void Analyse(IBuildMessageLogger analyser)
        {
            // A null device object means nothing is analysed and no message is produced.
            IMetaObject deviceObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            //ExcludeBuild ?
            if (deviceObject != null)
            {
                if (SkipBuildAnalysis(deviceObject))
                    return;

                //It's a device, let's find sub object and analyse it
                IMetaObject connectorMetaObject;
                IExplicitConnector explicitConnector;

                //Find into children
                foreach (Guid guid in deviceObject.SubObjectGuids)
                {
                    connectorMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                    if (connectorMetaObject != null)
                    {
                        explicitConnector = connectorMetaObject.Object as IExplicitConnector;

                        if (explicitConnector != null)
                        {
                            //ExcludeBuild ?
                            if (SkipBuildAnalysis(connectorMetaObject))
                                continue;

                            //Embedded Serial Line ?
                            if (explicitConnector.Interface == "Zallanex.Mxxx.Serial1")
                                this.AnalyzeEmbeddedSerialLine(explicitConnector, analyser);
                            else
                            //or PCI Box case ?
                                if (explicitConnector.Interface == "Zallanex.Mxxx.PCI")
                                this.AnalyzeSerialLineOnPCI(explicitConnector, analyser);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the named sub-element into value and asks CustomParameterValidation whether it is
        /// valid. On failure, it logs the validator's message against the device and returns false.
        /// </summary>
        private bool GetAndCheckValue(IParameter param, string subParamName, string visibleParamName, out long value, IBuildMessageLogger analyser, IDeviceObject device, IConnector connector)
        {
            value = 0;
            String message;
            IDataElement dataElement = param.SubElements[subParamName];
            // TryParse leaves value at 0 when the text is not numeric, so the checks downstream
            // see such text as 0. The validator still decides whether an error is reported.
            long.TryParse(dataElement.Value, out value);
            if (!CustomParameterValidation.IsParameterValid(device, connector, param, dataElement, out message))
            {
                analyser.AddMessage(device.MetaObject.ObjectGuid, 0, message, CompilerMessage.Error, CompilerMessageWhen.Build);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only IConnector7 connectors are followed, and only the first readable child is treated
        /// as the serial line manager; the loop breaks after it.
        /// </summary>
        private void AnalyzeEmbeddedSerialLine(IExplicitConnector slExplicitConnector, IBuildMessageLogger analyser)
        {
            if (slExplicitConnector is IConnector7)
            {
                foreach (Guid guid in slExplicitConnector.MetaObject.SubObjectGuids)
                {
                    IMetaObject IOMgrMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                    if (IOMgrMetaObj != null)
                    {
                        IDeviceObject IOMgrDevice = IOMgrMetaObj.Object as IDeviceObject;

                        AnalyzeSerialLineConfiguration(IOMgrDevice, analyser);
                        break;
                    }
                }
            }
        }
        private void AnalyzeSerialLineOnPCI(IExplicitConnector pciExplicitConnector, IBuildMessageLogger analyser)
        {
            IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            // If more than one serial-line card is counted, the error is raised with the limit 1,
            // without an object GUID, at the Online stage. The analysis goes on regardless.
            int cardNumber = Tools.GetCountSerialLineDevice(deviceMetaObject);

            if (cardNumber > 1)
            {
                 analyser.AddMessage(Guid.Empty, 0, string.Format(M258BuildConfiguration.PciCardsLimit, 1),
                        CompilerMessage.Error, CompilerMessageWhen.Online);
            }

            if (pciExplicitConnector is IConnector7)
            {
                foreach (Guid guid in pciExplicitConnector.MetaObject.SubObjectGuids)
                {
                    IMetaObject IOMgrMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                    if (IOMgrMetaObj != null)
                    {
                        IDeviceObject IOMgrDevice = IOMgrMetaObj.Object as IDeviceObject;

                        // Only slot devices of type 41000 are searched, and inside each one only
                        // the first readable sub-object is analysed.
                        if (IOMgrDevice.DeviceIdentification.Type == PCISerialType)
                        {
                            // Look for the Serial Line Manager that should be present into the Serial Slot
                            foreach (Guid guidInSlot in IOMgrMetaObj.SubObjectGuids)
                            {
                                IMetaObject subMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guidInSlot);

                                if (subMetaObject != null)
                                {
                                    IDeviceObject subDevice = subMetaObject.Object as IDeviceObject;

                                    AnalyzeSerialLineConfiguration(subDevice, analyser);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AnalyzeSerialLineConfiguration(IDeviceObject slManager, IBuildMessageLogger analyser)
        {
            IConnector7 implicitConnector = null;
            // Returns the connector actually in use and sets implicitConnector through the out
            // argument. A null result means no configuration check runs.
            IConnector7 used = global::MxxxCommon.Tools.GetUsedConnector(slManager, out implicitConnector);

            if (used != null)
            {
                // Get Common Parameter from Implicit Connector
                IParameter configParam = implicitConnector.HostParameterSet.GetParameter(10000);

                // Check if Baudrate is less or equal than 38400
                int baudrate; 

                if (slManager.DeviceIdentification.Type != GardeNorType)
                {
                    // A baud value that cannot be parsed raises no error. For example, 115200
                    // parses, exceeds 38400, and reports the limit "38400".
                    if (int.TryParse(configParam[Baudrate].Value, out baudrate) && baudrate > BaurateLimit)
                    {
                        string compilerMessage = string.Format(M258BuildConfiguration.SerialLineBaudrateLimit, BaurateLimit.ToString());
                        Guid idCheck = Guid.Empty;
                        // The message is attached to the connector's own object when it is
                        // explicit, and otherwise to the device that owns it.
                        if (implicitConnector is IExplicitConnector)
                        {
                            idCheck = ((IExplicitConnector)implicitConnector).MetaObject.ObjectGuid;
                        }
                        else
                        {
                            idCheck = implicitConnector.GetDeviceObject().MetaObject.ObjectGuid;
                        }
                        analyser.AddMessage(idCheck, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                    }
                }

                // Get Number of Data bits
                long DataBits = long.Parse(configParam.SubElements[DataFormat].Value);

                // Types other than ASCII, Modbus and the I/O scanner, including the GardeNor type,
                // get no protocol check.
                switch (slManager.DeviceIdentification.Type)
                {
                    case ASCIIType:
                        this.AnalyzeASCIIConfiguration(slManager, used.Interface, DataBits, analyser);
                        break;
                    case ModbusType:
                        this.AnalyzeModbusConfiguration(slManager, used.Interface, DataBits, analyser);
                        break;
                    case ModbusIOScanner.TYPE:
                        this.AnalyzeModbusIOScannerConfiguration(slManager, DataBits, analyser);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handles only the first connector whose interface equals the used one. It validates the
        /// five framing values, then checks how they combine against each other and against the
        /// data bit count.
        /// </summary>
        private void AnalyzeASCIIConfiguration(IDeviceObject deviceManager, String interfaceName, long DataBits, IBuildMessageLogger analyser)
        {
            foreach (IConnector expConnector in deviceManager.Connectors)
            {
                if (expConnector.Interface.Equals(interfaceName))
                {
                    //Get Protocol specific Parameter
                    IParameter parameter = expConnector.HostParameterSet.GetParameter(ASCIIParameter);

                    bool error = false;
                    long frameStart = 0;
                    bool charFrameStartValid = GetAndCheckValue(parameter, CharFrameStart, "Start Character", out frameStart, analyser, deviceManager, expConnector);
                    // Each `error |= !GetAndCheckValue(...)` still calls the method, so every
                    // invalid field logs its own message before the early return.
                    error |= !charFrameStartValid;

                    long frameEnd1 = 0;
                    error |= !GetAndCheckValue(parameter, CharFrameEnd1, "First End Character", out frameEnd1, analyser, deviceManager, expConnector);

                    long frameEnd2 = 0;
                    error |= !GetAndCheckValue(parameter, CharFrameEnd2, "Second End Character", out frameEnd2, analyser, deviceManager, expConnector);

                    long frameReceived = 0;
                    error |= !GetAndCheckValue(parameter, FrameLengthReceived, "Frame Length Received", out frameReceived, analyser, deviceManager, expConnector);

                    long timeOut = 0;
                    error |= !GetAndCheckValue(parameter, Timeout, "Frame Received Timeout", out timeOut, analyser, deviceManager, expConnector);

                    if (error)
                    {
                        // stop all processing as it may lead to configuration exception
                        return;
                    }

                    // Check if Stop Mode and Received Mode are parametered
                    if (timeOut != 0 && frameReceived != 0)
                    {
                        string compilerMessage = M258BuildConfiguration.SerialLineWithTooStopMode;
                        analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                    }

                    // Check if timeout or Frame Received mode is set vs Character Frame End
                    if (timeOut == 0 && frameReceived == 0 && frameEnd1 == 0)
                    {
                        string compilerMessage = M258BuildConfiguration.SerialLineWithoutStopMode;
                        analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                    }

                    // Check if first character end is empty but second is set
                    if (frameEnd1 == 0 && frameEnd2 != 0)
                    {
                        string compilerMessage = M258BuildConfiguration.SerialLineWithoutFirstEndCharacter;
                        analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                    }

                    // Check if frame uses 7 data bits and characters with bit #8 = 1
                    if (DataBits == 7 && (frameStart > Byte.MaxValue / 2 || frameEnd1 > Byte.MaxValue / 2 || frameEnd2 > Byte.MaxValue / 2))
                    {
                        string compilerMessage = M258BuildConfiguration.SerialLineDataFormat;
                        analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Validates mode, interframe delay and address on the first connector matching the used
        /// interface. It then checks the data bit count the mode needs: ASCII (1) needs 7 and RTU
        /// (0) needs 8. Any other mode value is not checked.
        /// </summary>
        private void AnalyzeModbusConfiguration(IDeviceObject deviceManager, String interfaceName, long DataBits, IBuildMessageLogger analyser)
        {
            foreach (IConnector expConnector in deviceManager.Connectors)
            {
                if (expConnector.Interface.Equals(interfaceName))
                {
                    //Get Protocol specific Parameter
                    IParameter parameter = expConnector.HostParameterSet.GetParameter(ModbusParameter);

                    bool error = false;
                    long mode = 0;
                    error |= !GetAndCheckValue(parameter, Mode, "Transmission Mode", out mode, analyser, deviceManager, expConnector);                    

                    long timeBetweenFrames = 0;
                    error |= !GetAndCheckValue(parameter, TimeBetweenFrames, "Time Between Frames", out timeBetweenFrames, analyser, deviceManager, expConnector);                    

                    long address = 0;
                    // Address is passed both as the sub-element name and as the visible name.
                    error |= !GetAndCheckValue(parameter, Address, Address, out address, analyser, deviceManager, expConnector);                    

                     if (error)
                     {
                        // stop all processing as it may lead to configuration exception
                        return;
                     }

                    // Check Data Format
                    switch (mode)
                    {                      
                        case EnumASCII: 
                            if (DataBits != 7)
                                {
                                    string compilerMessage = string.Format(M258BuildConfiguration.ModbusMode, "ASCII", "7");
                                    analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                                }                            
                            break;
                        case EnumRTU:
                            // For example, mode 0 (RTU) with 7 data bits logs the message
                            // formatted with "RTU" and "8".
                            if (DataBits != 8)
                                 {
                                    string compilerMessage = string.Format(M258BuildConfiguration.ModbusMode, "RTU", "8");
                                    analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                                 }                            
                            break;
                        default:
                            break;
                    }                    

                    break;
                }
            }
        }

        /// <summary>
        /// Unlike the ASCII and Modbus checks, this one has no break, so every connector with the
        /// scanner interface is examined. A mode or interframe parameter that is missing is skipped
        /// rather than reported.
        /// </summary>
        private void AnalyzeModbusIOScannerConfiguration(IDeviceObject deviceManager, long dataBits, IBuildMessageLogger analyser)
        {
            foreach (IConnector expConnector in deviceManager.Connectors)
            {
                if (expConnector.Interface.Equals(ModbusIOScanner.INTERFACE))
                {
                    //Get Mode param (from connector)
                    IParameter modeParameter = expConnector.HostParameterSet.GetParameter(ModbusIOScanner.MODE);
                    if (modeParameter != null)
                    {
                        // A mode text that matches neither quoted literal falls to default and is
                        // not checked.
                        switch (modeParameter.Value)
                        {
                            case ModbusIOScanner.MODE_ASCII:
                                if (dataBits != 7)
                                {
                                    string compilerMessage = string.Format(M258BuildConfiguration.ModbusMode, ModbusIOScanner.MODE_ASCII, "7");
                                    analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                                }
                                break;
                            case ModbusIOScanner.MODE_RTU:
                                if (dataBits != 8)
                                {
                                    string compilerMessage = string.Format(M258BuildConfiguration.ModbusMode, ModbusIOScanner.MODE_RTU, "8");
                                    analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, compilerMessage, CompilerMessage.Error, CompilerMessageWhen.Build);
                                }
                                break;
                            default:
                                break;
                        }

                    } // End of check of Mode parameter

                    //Get Time between Frames param (from connector) and check his value
                    IParameter interframeParameter = expConnector.HostParameterSet.GetParameter(ModbusIOScanner.TIME_BETWEEN_FRAMES);
                    if (interframeParameter != null)
                    {
                        String messageError = String.Empty;
                        // The validator fills messageError by reference, and that text becomes the
                        // build error against the manager device.
                        if (!CustomParameterValidation.InterframeDelayValidate4IOScanner(interframeParameter.Value, deviceManager, expConnector, ref messageError))
                            analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, messageError, CompilerMessage.Error, CompilerMessageWhen.Build);

                    }
                    // End of check of Time between Frames parameter
                }
            }

        }

        /// <summary>
        /// Returns the ExcludeFromBuild flag of the first IBuildProperty found in the object's
        /// properties. Later build properties are never consulted, and the result is false when
        /// there is none.
        /// </summary>
        private bool SkipBuildAnalysis(IMetaObject metaObj)
        {
            foreach (Object prop in metaObj.Properties)
            {
                IBuildProperty buildProperty = prop as IBuildProperty;
                if (buildProperty != null)
                {
                    return buildProperty.ExcludeFromBuild;
                }
            }
            return false;
        }
    }
}
