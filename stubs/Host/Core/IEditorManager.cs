// Stand-in for the host's API: the editors the engine knows of.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.Core
{
    public interface IEditorManager
    {
        void AddEditor(IEditor editor);
        void CloseEditor(IEditor editor);
        void SaveAllEditors(bool bForce);
    }
}
