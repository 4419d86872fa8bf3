// Stand-in for the host's API: the host shows messages in a box; here they go to the error
// output and are kept, in order.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;

namespace _3S.CoDeSys.StandIn
{
    public class MessageService : IMessageService
    {
        public List<string> Errors { get; } = new List<string>();

        public void Error(string message)
        {
            Errors.Add(message);
            Console.Error.WriteLine("Error: " + message);
        }
    }
}
