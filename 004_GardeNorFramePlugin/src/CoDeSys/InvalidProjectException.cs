using System;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// A project could not be opened, created or saved; the message says why and is shown to the
    /// user.
    /// </summary>
    public class InvalidProjectException : Exception
    {
        public InvalidProjectException(string message)
            : base(message)
        {
        }
    }
}
