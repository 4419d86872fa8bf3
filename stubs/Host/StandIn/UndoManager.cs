// Stand-in for the host's API: the undo manager of a project. It raises AfterEndCompoundAction
// when the outermost compound action ends, as the host's does; Undo takes back the objects the
// last compound action added.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class UndoManager : IUndoManager2
    {
        private readonly int _projectHandle;
        private int _depth;
        private List<Guid> _current = new List<Guid>();
        private List<Guid> _last = new List<Guid>();

        public UndoManager() : this(0)
        {
        }

        internal UndoManager(int projectHandle)
        {
            _projectHandle = projectHandle;
        }

        public event EventHandler AfterEndCompoundAction;

        public void BeginCompoundAction(string name)
        {
            if (_depth++ == 0)
                _current = new List<Guid>();
        }

        public void EndCompoundAction()
        {
            if (_depth > 0 && --_depth == 0)
            {
                _last = _current;
                if (AfterEndCompoundAction != null)
                    AfterEndCompoundAction(this, EventArgs.Empty);
            }
        }

        public void Undo()
        {
            for (int i = _last.Count - 1; i >= 0; i--)
                Services.ObjectManager.RemoveObject(_projectHandle, _last[i]);
            _last = new List<Guid>();
        }

        /// <summary>The object manager added an object to the project.</summary>
        internal void Added(Guid objectGuid)
        {
            if (_depth > 0)
                _current.Add(objectGuid);
        }
    }
}
