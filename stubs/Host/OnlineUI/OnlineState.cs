// Stand-in for the host's API: which application, and which instance in it, an editor is online on.
using System;

namespace _3S.CoDeSys.OnlineUI
{
    public struct OnlineState
    {
        public Guid OnlineApplication;
        public string InstancePath;
    }
}
