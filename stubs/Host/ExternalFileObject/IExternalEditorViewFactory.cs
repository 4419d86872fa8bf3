// Stand-in for the host's API: opens an external file in the program the system gives for it.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.ExternalFileObject
{
    public interface IExternalEditorViewFactory
    {
        void Create(IMetaObjectStub metaObjectStub);
    }
}
