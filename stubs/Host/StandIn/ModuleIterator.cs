// Stand-in for the host's API: iterates over a list of modules (device objects).
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class ModuleIterator : IIoModuleIterator
    {
        private readonly List<IMetaObject> _modules;
        private int _index = -1;

        public ModuleIterator(List<IMetaObject> modules)
        {
            _modules = modules;
        }

        public bool MoveToFirstChild()
        {
            _index = 0;
            return _modules.Count > 0;
        }

        public bool MoveToNextSibling()
        {
            _index++;
            return _index < _modules.Count;
        }

        public IMetaObjectStub Current
        {
            get { return _index >= 0 && _index < _modules.Count ? (IMetaObjectStub)_modules[_index] : null; }
        }
    }
}
