// Stand-in for the host's API: thrown when an online action fails.
using System;

namespace _3S.CoDeSys.Core.Online
{
    public class OnlineManagerException : Exception
    {
        public OnlineManagerException(string message) : base(message) { }
    }
}
