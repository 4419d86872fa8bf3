// Stand-in for the host's API: an open project.
namespace _3S.CoDeSys.Core
{
    public interface IProject
    {
        int Handle { get; }

        string Path { get; set; }

        bool Primary { get; }

        /// <summary>Writes the project back to its path.</summary>
        bool Save();

        void Close();
    }
}
