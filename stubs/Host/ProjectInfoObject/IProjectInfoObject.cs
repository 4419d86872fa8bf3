// Stand-in for the host's API: the project information (title, author, custom keys) of a project.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.ProjectInfoObject
{
    public interface IProjectInfoObject : IObject
    {
        bool ContainsValue(string stKey);
        object GetValue(string stKey);
        void PutValue(string stKey, object value);
    }
}
