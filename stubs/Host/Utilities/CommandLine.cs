// Stand-in for the host's API: the options the host program was started with ("--name=value" or
// "/name value").
using System;

namespace _3S.CoDeSys.Utilities
{
    public class CommandLine
    {
        private readonly string[] args;

        public CommandLine() : this(Environment.GetCommandLineArgs()) { }

        public CommandLine(string[] args) { this.args = args; }

        /// <summary>The value of the option, or null when it is not given.</summary>
        public string GetOptionValue(string stOption)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i].TrimStart('-', '/');
                if (arg.Length == args[i].Length)
                    continue;
                int eq = arg.IndexOfAny(new[] { '=', ':' });
                string name = eq < 0 ? arg : arg.Substring(0, eq);
                if (!string.Equals(name, stOption, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (eq >= 0)
                    return arg.Substring(eq + 1).Trim('"');
                return i + 1 < args.Length ? args[i + 1] : "";
            }
            return null;
        }
    }
}
