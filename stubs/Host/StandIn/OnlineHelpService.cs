// Stand-in for the host's API: the host's online help. The host's help viewer is not rebuilt:
// the topics asked for are kept, in order ("" for the home page), and written to the standard
// output.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.OnlineHelp;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{EF0330CE-5108-4f66-BA7A-100F9D4AF87D}")]
    public class OnlineHelpService : IOnlineHelpService
    {
        private static readonly List<string> _shown = new List<string>();

        /// <summary>Stand-in's own: the topics shown so far, "" for the home page.</summary>
        public static IList<string> Shown
        {
            get { return _shown.AsReadOnly(); }
        }

        public void ShowTopic(string stTopic)
        {
            _shown.Add(stTopic);
            Console.WriteLine("Online help: " + stTopic);
        }

        public void ShowHomepage()
        {
            _shown.Add("");
            Console.WriteLine("Online help: home page");
        }
    }
}
