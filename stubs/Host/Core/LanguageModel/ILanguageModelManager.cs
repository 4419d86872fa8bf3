// Stand-in for the host's API: the language model manager (SystemInstances.LanguageModelMgr); it
// keeps the compiler's language model of each object.
using System;

namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface ILanguageModelManager
    {
        void RemoveLanguageModelOfObject(int projectHandle, Guid objectGuid);
        void PutLanguageModel(object languageModelProvider, bool bRecompile);
        IScanner CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4);
        IConverterFromIEC GetConverterFromIEC();
        IConverterToIEC GetConverterToIEC(bool bUpperCase, bool bRadixPrefix, DisplayMode mode);
        IPreCompileContext[] AllPreCompileContexts(bool bIncludeLibraries, bool bIncludeEmpty);
        IPreCompileContext GetPrecompileContext(Guid applicationGuid);
        bool IsUpToDate(Guid applicationGuid, out bool bOnlineChangePossible);
        void GetDownloadIds(Guid applicationGuid, ref Guid codeId, ref Guid dataId);
    }

    public interface ILanguageModelManager2 : ILanguageModelManager
    {
        ICompileContext GetReferenceContextIfAvailable(Guid applicationGuid);
    }
}
