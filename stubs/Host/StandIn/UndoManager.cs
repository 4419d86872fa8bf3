// Stand-in for the host's API: the undo manager of a project. Nothing is undone here; it raises
// AfterEndCompoundAction when the outermost compound action ends, as the host's does.
using System;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class UndoManager : IUndoManager2
    {
        private int _depth;

        public event EventHandler AfterEndCompoundAction;

        public void BeginCompoundAction(string name)
        {
            _depth++;
        }

        public void EndCompoundAction()
        {
            if (_depth > 0 && --_depth == 0 && AfterEndCompoundAction != null)
                AfterEndCompoundAction(this, EventArgs.Empty);
        }
    }
}
