using System;

namespace Example
{
    /// <summary>
    /// Plays the host's part for the plug-in parts: each command is one host action.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                default:
                    Console.Error.WriteLine("usage: Example COMMAND ARGS...");
                    return 2;
            }
        }
    }
}
