// Stand-in for the host's API: the undo manager of a project; compound actions group changes.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IUndoManager
    {
        void BeginCompoundAction(string name);
        void EndCompoundAction();
        void Undo();
    }

    public interface IUndoManager2 : IUndoManager
    {
        event EventHandler AfterEndCompoundAction;
    }
}
