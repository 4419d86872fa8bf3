// Stand-in for the host's API: thrown when no loaded plug-in holds a class of the asked type GUID.
using System;

namespace _3S.CoDeSys.Core.Components
{
    public class TypeNotFoundException : Exception
    {
        public TypeNotFoundException(Guid typeGuid)
            : base("No plug-in type with the GUID " + typeGuid.ToString("B") + " is loaded.")
        {
            TypeGuid = typeGuid;
        }

        public Guid TypeGuid { get; private set; }
    }
}
