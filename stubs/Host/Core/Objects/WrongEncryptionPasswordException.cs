// Stand-in for the host's API: thrown when an encrypted project is opened with a wrong password.
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public class WrongEncryptionPasswordException : Exception
    {
        public WrongEncryptionPasswordException(string message) : base(message) { }
    }
}
