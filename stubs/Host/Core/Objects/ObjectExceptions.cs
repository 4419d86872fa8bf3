// Stand-in for the host's API: thrown when an object may not be removed because of its relations,
// or may not be changed because it is read-only.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public class DeleteObjectConstraintException : Exception
    {
        public DeleteObjectConstraintException(string message) : base(message) { }
    }

    public class ObjectReadOnlyException : Exception
    {
        public ObjectReadOnlyException(string message) : base(message) { }
    }
}
