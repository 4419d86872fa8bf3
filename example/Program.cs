/*
 * Picks the command from the first argument and hands the remaining arguments, with the console as
 * output, to that command's Run; its result becomes the process exit code, and an unknown or
 * missing command prints usage and exits 2.
 */
using System;

namespace Example
{
    /// <summary>
    /// Plays the host's part for the plug-in parts: each command is one host action.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The edit command shows Windows Forms windows, which need a single-threaded apartment on
        /// the main thread.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            string[] rest = args.Length > 0 ? Rest(args) : args;
            switch (command)
            {
                case "plug": return PlugCommand.Run(rest, Console.Out);
                case "update": return UpdateCommand.Run(rest, Console.Out);
                case "edit": return EditCommand.Run(rest, Console.Out);
                case "build": return BuildCommand.Run(rest, Console.Out);
                case "run": return RunCommand.Run(rest, Console.Out);
                default:
                    Console.Error.WriteLine("usage: Example COMMAND ARGS...");
                    return 2;
            }
        }

        static string[] Rest(string[] args)
        {
            // Drops the command name, so "plug P A X" yields ["P", "A", "X"].
            string[] rest = new string[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            return rest;
        }
    }
}
