// Stand-in for the host's API: a property a plug-in attaches to a meta object.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IObjectProperty : IArchivable, ICloneable
    {
    }
}
