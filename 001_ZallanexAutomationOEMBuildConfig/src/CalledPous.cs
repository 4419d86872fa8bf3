using System.Collections.Generic;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    /// <summary>
    /// Names of the POUs a POU calls, in call order, one entry per call.
    /// </summary>
    internal class CalledPous : List<string>
    {
    }
}
