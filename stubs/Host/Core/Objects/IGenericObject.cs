// Stand-in for the host's API: an object stored through its attributed fields.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IGenericObject : IObject, IArchivable, ICloneable, IComparable
    {
        Guid Namespace { get; }
        IUniqueIdGenerator UniqueIdGenerator { get; }
    }
}
