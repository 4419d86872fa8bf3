// Stand-in for the host's API: a view showing an editor of an object, and that editor.
namespace _3S.CoDeSys.Core.Views
{
    public interface IEditorView
    {
        IEditor Editor { get; }
    }

    public interface IEditor
    {
        int ProjectHandle { get; }

        /// <summary>Stores the edited object in its project.</summary>
        void Save(bool commit);
    }
}
