// Stand-in for the host's API: keeps the compiler's language model of each object.
using System;

namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface ILanguageModelManager
    {
        void RemoveLanguageModelOfObject(int projectHandle, Guid objectGuid);
        void PutLanguageModel(object languageModelProvider, bool bRecompile);
    }
}
