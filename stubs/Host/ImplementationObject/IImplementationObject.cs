// Stand-in for the host's API: the body of a POU in one language, and the factories of the
// languages (found by their [TypeGuid]).
namespace _3S.CoDeSys.ImplementationObject
{
    public interface IImplementationObject
    {
    }

    public interface IImplementationObjectFactory
    {
        string Name { get; }
        IImplementationObject Create();
    }
}
