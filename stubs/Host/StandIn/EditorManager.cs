// Stand-in for the host's API: the editors that are open; saving all stores each one's object.
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public class EditorManager : IEditorManager
    {
        public List<IEditor> Editors { get; } = new List<IEditor>();

        public void AddEditor(IEditor editor)
        {
            if (!Editors.Contains(editor))
                Editors.Add(editor);
        }

        public void CloseEditor(IEditor editor)
        {
            Editors.Remove(editor);
        }

        public void SaveAllEditors(bool bForce)
        {
            foreach (IEditor editor in Editors.ToArray())
                editor.Save(bForce);
        }
    }
}
