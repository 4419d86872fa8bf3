// Stand-in for the host's API: thrown when the user cancels a host action.
using System;

namespace _3S.CoDeSys.Core
{
    public class CancelledByUserException : Exception
    {
        public CancelledByUserException() : base("Cancelled by the user.") { }
        public CancelledByUserException(string message) : base(message) { }
    }
}
