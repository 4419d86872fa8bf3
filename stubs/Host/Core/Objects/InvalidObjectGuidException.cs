// Stand-in for the host's API: thrown when a project holds no object of the given guid.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public class InvalidObjectGuidException : ArgumentException
    {
        public InvalidObjectGuidException(int projectHandle, Guid objectGuid)
            : base(string.Format("Project {0} has no object {1}.", projectHandle, objectGuid)) { }
    }
}
