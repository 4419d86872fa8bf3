/*
 * Checks which Expert IO entries are used without authorisation. Analyse finds the device's first
 * Expert IO connector and collects the entries that have usages but are missing from the
 * authorised list. It then walks the application's POUs through AcceptPou, which visits each POU's
 * parse tree with a PouVisitor and follows into a called POU. It also refreshes a static
 * variable-to-address map for the device on every run.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.MSDPOUsAnalyserInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{C0099BDD-35C4-4b22-B181-B55EE545F865}")]
    class IOUsedRules : Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildAnalyserRule
    {
        /// <summary>
        /// Static, so all instances share it. It is replaced on each Analyse before the application
        /// exclusion check, so it is refreshed even when the application is excluded.
        /// </summary>
        public static Dictionary<string, string> VariablesMapping;

        public void Analyse(Zallanex.Automation.OEM.MxxxErrorProviderInterfaces.IBuildMessageLogger analyser)
        {
            IMetaObject metaMyPLC = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(metaMyPLC))
                return;

            VariablesMapping = Tools.GetVariableAndAddressesExpertIO(metaMyPLC);

            IMetaObject metaApplication = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(metaApplication))
                return;

            foreach (Guid guid in metaMyPLC.SubObjectGuids)
            {
                IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, guid);
                if (Tools.IsExcludeFromBuild(metaObject))
                    continue;

                IConnector connector = metaObject.Object as IConnector;
                // Only a connector whose interface is exactly "Zallanex.M258.ExpertIO" is checked.
                if( connector == null || connector.Interface != "Zallanex.M258.ExpertIO" )
                    continue;

                IOSummary.ExpertIOChecker expertIOChecker = new IOSummary.ExpertIOChecker(connector as IConnector5);
                Entries forbiddenUsedIOVars = new Entries();
                foreach (KeyValuePair<string, IOSummary.ListOfEntryUsage> KVP in expertIOChecker.Dictionary)
                {
                    // An entry is kept only if it has at least one usage and its key is not among
                    // the authorised addresses. Unused entries never reach the POU scan.
                    if (KVP.Value.Count > 0 && !Variables.AuthorizedAddress.Contains(KVP.Key))
                        forbiddenUsedIOVars.Add(KVP.Key, KVP.Value);
                }

                // Every context whose application is the primary project's active one, or that has
                // an empty application guid, gets a POU walk. A new analyser manager is created
                // for each such context.
                IPreCompileContext[] contexts = SystemInstances.LanguageModelMgr.AllPreCompileContexts(true, false);
                foreach (IPreCompileContext compileContext in contexts)
                {
                    if (compileContext.ApplicationGuid == SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication || compileContext.ApplicationGuid == Guid.Empty)
                    {
                        IPOUsAnalyserManager manager = ComponentManager.Singleton.CreateInstance(Constants.PousAnalyserManagerGuid) as IPOUsAnalyserManager;
                        manager.Intialize(analyser.ProjectHandle, analyser.Application);
                        while (manager.MoveNextPOU())
                        {
                            IAnalysingPOU currentPou = manager.Current;
                            AcceptPou(currentPou.POUName, compileContext, forbiddenUsedIOVars);
                        }
                    }
                }

                // Ends the method after the first Expert IO connector, so any later one is never
                // examined.
                return;
            }
        }

        /// <summary>
        /// Depth guard for the recursion into called POUs. It is decremented on the way back up,
        /// so it tracks the current call depth and scanning stops once it passes 50.
        /// </summary>
        private int _level;
        /// <summary>
        /// Finds every compiled POU in the context whose name matches pouName, ignoring case. It
        /// visits the POU's parse tree with the entries and then recurses into a called POU, one
        /// level deeper each time.
        /// </summary>
        private void AcceptPou(string pouName, IPreCompileContext preCompileContext, Entries entries)
        {
            if (_level > Constants.NumberMaxIteration)
                return;

            ISignature[] signatures = preCompileContext.AllSignatures;
            foreach (ISignature signature in signatures)
            {
                ICompiledPOU compiledPou = preCompileContext.GetCompiledPOU(signature.ObjectGuid);
                if (compiledPou != null && string.Compare(compiledPou.Name, pouName, true) == 0)
                {
                    IStatement seqStatement = compiledPou.ParseTree;
                    PouVisitor pouVisitor = new PouVisitor(entries);
                    seqStatement.AcceptVisitor(pouVisitor);

                    // The break means only the first called POU is followed at each level; _level
                    // is raised before the recursion and lowered after it.
                    foreach (string pou in pouVisitor.CalledPous)
                    {
                        _level++;
                        AcceptPou(pou, preCompileContext, entries);
                        _level--;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs an IO entry address with its usage list and an error flag. All three are fixed by the
    /// constructor, since the setters are private.
    /// </summary>
    class Entry
    {
        public Entry(string entry, IOSummary.ListOfEntryUsage listOfUsage, bool isError)
        {
            EntryAdress = entry;
            ListOfUsage = listOfUsage;
            IsError = isError;
        }

        public string EntryAdress { get; private set; }
        public IOSummary.ListOfEntryUsage ListOfUsage { get; private set; }
        public bool IsError { get; private set; }
    }
}
