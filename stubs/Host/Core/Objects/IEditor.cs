// Stand-in for the host's API: the editor of one object of a project.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IEditor
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        void SetObject(int nProjectHandle, Guid objectGuid);
        IMetaObject GetObjectToRead();
        void Reload();

        /// <summary>Stores the edited object in its project.</summary>
        void Save(bool commit);
    }
}
