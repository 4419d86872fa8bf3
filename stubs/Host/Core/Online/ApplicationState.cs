// Stand-in for the host's API: the run state of an application on the controller, and the
// controller's operating state flags.
using System;

namespace _3S.CoDeSys.Core.Online
{
    public enum ApplicationState { none, run, stop, halt_on_bp, debug_step, single_cycle }

    [Flags]
    public enum OperatingState { none = 0, program_loaded = 1, download = 2, exception = 4, force_active = 8 }
}
