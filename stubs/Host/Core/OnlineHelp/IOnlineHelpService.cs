// Stand-in for the host's API: shows the online help.
namespace _3S.CoDeSys.Core.OnlineHelp
{
    public interface IOnlineHelpService
    {
        void ShowTopic(string stTopic);
        void ShowHomepage();
    }
}
