/*
 * Limits the data size of Profibus masters that sit on the PLC's PCI connector. Each master's
 * children are mapped through two module ID tables to input and output sizes, which are added up
 * separately. If either total goes over 244, the rule logs one error, raised only on download, and
 * stops checking that master. Exclusion from build is read from the first build property of the
 * device and of each connector.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{4400981E-0A30-414c-9FDB-79D54DCF7F52}")]
    class ProfibusDPRules : IBuildAnalyserRule
    {
        /// <summary>
        /// A PCI child counts as a Profibus master only when its device identification Id equals
        /// this string exactly.
        /// </summary>
        private const string ProfibusID = "101a 0034";
        /// <summary>
        /// Upper limit for each direction's total, checked on input and output on their own.
        /// </summary>
        private const int MaxSizeData = 244;
        /// <summary>
        /// Maps an input module ID to the size it adds. For example, module 38 adds 16.
        /// </summary>
        Dictionary<int, int> ModulesId_Input = new Dictionary<int, int>() { { 10, 2 }, { 14, 4 }, { 30, 8 }, { 34, 8 }, { 38, 16 }, { 46, 24 }, { 50, 16 }, { 62, 40 }, { 70, 64 } };
        /// <summary>
        /// Output module IDs with their sizes; an ID found in neither table adds nothing.
        /// </summary>
        Dictionary<int, int> ModulesId_Output = new Dictionary<int, int>() { { 12, 2 }, { 16, 4 }, { 32, 8 }, { 36, 8 }, { 40, 16 }, { 48, 24 }, { 52, 16 }, { 64, 40 }, { 72, 64 } };

        /// <summary>
        /// Call for analyze the configuration
        /// </summary>
        /// <param name="analyser">Object to add Log Message</param>
        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject metaObjDev = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (metaObjDev != null)
            {
                if (this.SkipBuildAnalysis(metaObjDev))
                    return;
                foreach (Guid metaObjDevGuid in metaObjDev.SubObjectGuids)
                {
                    IMetaObject metaObjDevChild = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, metaObjDevGuid);
                    if (metaObjDevChild != null)
                    {
                        IExplicitConnector expCon = metaObjDevChild.Object as IExplicitConnector;
                        if (expCon != null)
                        {
                            // An excluded connector is skipped; connectors listed after it are
                            // still checked.
                            if (SkipBuildAnalysis(metaObjDevChild))
                                continue;
                            // Only connectors with the PCI interface are searched for Profibus
                            // masters.
                            if (expCon.Interface == "Zallanex.Mxxx.PCI")
                            {
                                AnalyzePCISlots(expCon, analyser);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Aanlyze the pci slot to control the bife of data exhance (no accept more than 244)
        /// </summary>
        /// <param name="pciExplicitConnector">pci explicit object</param>
        /// <param name="analyser">object to add error</param>
        private void AnalyzePCISlots(IExplicitConnector pciExplicitConnector, IBuildMessageLogger analyser)
        {
            foreach (Guid pciObjectGuid in pciExplicitConnector.MetaObject.SubObjectGuids)
            {
                IMetaObject pciObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, pciObjectGuid);
                if (pciObject != null)
                {
                    if ((pciObject.Object as IDeviceObject) != null && (pciObject.Object as IDeviceObject).DeviceIdentification.Id == ProfibusID)
                    {
                        // The totals start at zero for each master, so the limit applies per
                        // master, not across the PCI connector.
                        int inputSizeDefinedByModules = 0;
                        int outputSizeDefinedByModules = 0;

                        foreach (Guid slaveProfibusGuid in pciObject.Object.MetaObject.SubObjectGuids)
                        {
                            IMetaObject slaveProfibus = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, slaveProfibusGuid);
                            if (slaveProfibus != null)
                            {
                                if ((slaveProfibus.Object as IDeviceObject) != null && (slaveProfibus.Object as IDeviceObject).DeviceIdentification is IModuleIdentification)
                                {

                                    int data = 0;
                                    // The input table is checked first, and the output table only
                                    // when the ID is not an input module.
                                    if (ModulesId_Input.TryGetValue(Convert.ToInt32((((slaveProfibus.Object as IDeviceObject).DeviceIdentification as IModuleIdentification).ModuleId)), out data))
                                        inputSizeDefinedByModules += data;
                                    else if (ModulesId_Output.TryGetValue(Convert.ToInt32((((slaveProfibus.Object as IDeviceObject).DeviceIdentification as IModuleIdentification).ModuleId)), out data))
                                        outputSizeDefinedByModules += data;
                                    
                                    
                                }

                                // The check runs after each child, so the error goes to the first
                                // child at which a total passes 244. For example, four modules
                                // with ID 70 give 64 × 4 = 256, and the fourth one is flagged. The
                                // break stops the scan, so each master gives at most one error.
                                if (inputSizeDefinedByModules > MaxSizeData || 
                                    outputSizeDefinedByModules > MaxSizeData)
                                {
                                    analyser.AddMessage(slaveProfibusGuid, 0, String.Format(Resources.M258BuildConfiguration.PCIProfibusLimit, MaxSizeData), CompilerMessage.Error, CompilerMessageWhen.OnlyOnDownload);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Verify if the build analyseis not exclude
        /// </summary>
        private bool SkipBuildAnalysis(IMetaObject metaObj)
        {
            // Only the first IBuildProperty found decides the result. If there is none, the object
            // is analysed.
            foreach (object member in metaObj.Properties)
            {
                IBuildProperty buildProperty = member as IBuildProperty;
                if (buildProperty != null)
                    return buildProperty.ExcludeFromBuild;
            }
            return false;
        }
    }
}
