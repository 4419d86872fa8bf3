// Part of the maker's POU analyser: the
// I/O use check of part 001 creates it through the component manager by its type GUID.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.TaskConfig;
using Zallanex.Automation.OEM.MSDPOUsAnalyserInterfaces;

namespace Zallanex.Automation.OEM.MSDPOUsAnalyser
{
    /// <summary>
    /// The POUs an application runs are those its tasks call, each once, in task order; what they
    /// call in turn is followed by the caller.
    /// </summary>
    [TypeGuid("{7B0C5E1A-3F2D-4C8E-9A61-2D5E8F4B7C13}")]
    public class POUsAnalyserManager : IPOUsAnalyserManager
    {
        private readonly List<IAnalysingPOU> _pous = new List<IAnalysingPOU>();
        private int _index = -1;

        public void Intialize(int projectHandle, Guid application)
        {
            _pous.Clear();
            _index = -1;
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            IMetaObject app = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, application);
            if (app == null)
                return;
            foreach (Guid guid in app.SubObjectGuids)
            {
                ITaskConfigObject taskConfig = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, guid).Object as ITaskConfigObject;
                if (taskConfig == null)
                    continue;
                foreach (ITaskObject task in taskConfig.Tasks)
                    foreach (IPou pou in task.POUs)
                        if (names.Add(pou.Name))
                            _pous.Add(new AnalysingPOU(pou.Name));
            }
        }

        public bool MoveNextPOU()
        {
            return ++_index < _pous.Count;
        }

        public IAnalysingPOU Current
        {
            get { return _index >= 0 && _index < _pous.Count ? _pous[_index] : null; }
        }

        private class AnalysingPOU : IAnalysingPOU
        {
            public AnalysingPOU(string name)
            {
                POUName = name;
            }

            public string POUName { get; private set; }
        }
    }
}
