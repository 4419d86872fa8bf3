// Stand-in for the host's API: the compiler is not rebuilt here, so the manager only keeps which
// objects have a language model.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class LanguageModelManager : ILanguageModelManager
    {
        private readonly HashSet<Guid> _objects = new HashSet<Guid>();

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
    }
}
