// Stand-in for the host's API: the compiler is not rebuilt here, so the manager keeps which
// objects have a language model, scans and converts IEC text, has no compiled contexts, and keeps
// per application the code and data ids that a build gives (new ones after Changed).
using System;
using System.Collections.Generic;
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

        public IPreCompileContext[] AllPreCompileContexts(bool bIncludeLibraries, bool bIncludeEmpty)
        {
            return new IPreCompileContext[0];
        }

        public IPreCompileContext GetPrecompileContext(Guid applicationGuid)
        {
            return null;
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
}
