using System.Collections.Generic;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    internal static class Variables
    {
        /// <summary>
        /// Expert I/O entries (such as "I0.2") that code may use although a function of the expert
        /// I/O uses them. None is.
        /// </summary>
        public static readonly List<string> AuthorizedAddress = new List<string>();
    }
}
