// Stand-in for the host's API: the compiler is not rebuilt here, so the manager keeps which
// objects have a language model, scans and converts IEC text, gives each application of an open
// project a precompile context of its POUs (their parse trees come from the project file), collects
// the messages put on code, and keeps per application the code and data ids that a build gives
// (new ones after Changed).
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class LanguageModelManager : ILanguageModelManager2
    {
        private readonly HashSet<Guid> _objects = new HashSet<Guid>();
        private readonly Dictionary<Guid, Guid[]> _downloadIds = new Dictionary<Guid, Guid[]>();

        public void RemoveLanguageModelOfObject(int projectHandle, Guid objectGuid)
        {
            _objects.Remove(objectGuid);
        }

        public void PutLanguageModel(object languageModelProvider, bool bRecompile)
        {
            IObject obj = languageModelProvider as IObject;
            if (obj != null && obj.MetaObject != null)
                _objects.Add(obj.MetaObject.ObjectGuid);
        }

        public bool HasLanguageModel(Guid objectGuid)
        {
            return _objects.Contains(objectGuid);
        }

        public IScanner CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4)
        {
            return new Scanner(stText);
        }

        public IConverterFromIEC GetConverterFromIEC()
        {
            return new IecConverter();
        }

        public IConverterToIEC GetConverterToIEC(bool bUpperCase, bool bRadixPrefix, DisplayMode mode)
        {
            return new IecConverter(bUpperCase, bRadixPrefix, mode);
        }

        /// <summary>Stand-in's own: the messages nodes of the code got, in the order they came.</summary>
        public List<CodeMessage> CodeMessages { get; } = new List<CodeMessage>();

        public IPreCompileContext[] AllPreCompileContexts(bool bIncludeLibraries, bool bIncludeEmpty)
        {
            var contexts = new List<IPreCompileContext>();
            foreach (var project in Services.Engine.Projects.Projects)
                foreach (Guid guid in Services.ObjectManager.GetAllObjects(project.Handle))
                {
                    IMetaObject meta = Services.ObjectManager.GetObjectToRead(project.Handle, guid);
                    if (meta.Object is IApplicationObject)
                    {
                        var context = new PreCompileContext(meta);
                        if (bIncludeEmpty || !context.IsEmpty())
                            contexts.Add(context);
                    }
                }
            return contexts.ToArray();
        }

        public IPreCompileContext GetPrecompileContext(Guid applicationGuid)
        {
            return AllPreCompileContexts(false, true).FirstOrDefault(c => c.ApplicationGuid == applicationGuid);
        }

        public ICompileContext GetReferenceContextIfAvailable(Guid applicationGuid)
        {
            return null;
        }

        public bool IsUpToDate(Guid applicationGuid, out bool bOnlineChangePossible)
        {
            bOnlineChangePossible = false;
            return _downloadIds.ContainsKey(applicationGuid);
        }

        public void GetDownloadIds(Guid applicationGuid, ref Guid codeId, ref Guid dataId)
        {
            Guid[] ids;
            if (!_downloadIds.TryGetValue(applicationGuid, out ids))
                _downloadIds[applicationGuid] = ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
            codeId = ids[0];
            dataId = ids[1];
        }

        /// <summary>The application's code changed: it is no longer up to date, the next build gives new ids.</summary>
        public void Changed(Guid applicationGuid)
        {
            _downloadIds.Remove(applicationGuid);
        }
    }

    /// <summary>Stand-in's own: a message the compiler put on a node of a POU's code.</summary>
    public class CodeMessage
    {
        public CodeMessage(bool isError, string pou, string text)
        {
            IsError = isError;
            Pou = pou;
            Text = text;
        }

        public bool IsError { get; private set; }

        public string Pou { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>The POUs of one application: those below it, but not those of a nested application.</summary>
    public class PreCompileContext : IPreCompileContext
    {
        private readonly Dictionary<Guid, Pou> _pous = new Dictionary<Guid, Pou>();

        public PreCompileContext(IMetaObject application)
        {
            ApplicationGuid = application.ObjectGuid;
            Collect(application);
        }

        public Guid ApplicationGuid { get; private set; }

        /// <summary>The contexts here are all of the primary project's applications.</summary>
        public string LibraryPath
        {
            get { return ""; }
        }

        public bool IsEmpty()
        {
            return _pous.Count == 0;
        }

        public ISignature[] AllSignatures
        {
            get { return _pous.Select(p => (ISignature)new Signature(p.Key, p.Value.MetaObject.Name)).ToArray(); }
        }

        public ICompiledPOU GetCompiledPOU(Guid objectGuid)
        {
            Pou pou;
            return _pous.TryGetValue(objectGuid, out pou) ? new CompiledPou(pou) : null;
        }

        private void Collect(IMetaObject parent)
        {
            foreach (Guid guid in parent.SubObjectGuids)
            {
                IMetaObject meta = Services.ObjectManager.GetObjectToRead(parent.ProjectHandle, guid);
                if (meta.Object is Pou)
                    _pous[guid] = (Pou)meta.Object;
                if (!(meta.Object is IApplicationObject))
                    Collect(meta);
            }
        }

        private class Signature : ISignature
        {
            public Signature(Guid objectGuid, string orgName)
            {
                ObjectGuid = objectGuid;
                OrgName = orgName;
            }

            public Guid ObjectGuid { get; private set; }

            public string OrgName { get; private set; }
        }

        private class CompiledPou : ICompiledPOU
        {
            private readonly Pou _pou;

            public CompiledPou(Pou pou)
            {
                _pou = pou;
            }

            public string Name
            {
                get { return _pou.MetaObject.Name; }
            }

            public IStatement ParseTree
            {
                get { return _pou.ParseTree; }
            }
        }
    }
}
