// Stand-in for the host's API: the factories that create editor views, found by their [TypeGuid].
namespace _3S.CoDeSys.Core.Views
{
    public interface IEditorViewFactory
    {
        string Name { get; }
    }

    public interface IModelessEditorViewFactory : IEditorViewFactory
    {
        IEditorView Create();
    }

    public interface IModalEditorViewFactory : IEditorViewFactory
    {
        IModalEditorView Create();
    }
}
