// Stand-in for the host's API: says which application an online event is about.
using System;

namespace _3S.CoDeSys.Core.Online
{
    public class OnlineEventArgs : EventArgs
    {
        public OnlineEventArgs(Guid guidObject) { GuidObject = guidObject; }
        public Guid GuidObject { get; private set; }
    }

    public delegate void OnlineEventHandler(object sender, OnlineEventArgs e);
}
