// Stand-in for the host's API: static access to the host's services.
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.Core
{
    public static class SystemInstances
    {
        public static IObjectManager ObjectMgr
        {
            get { return StandIn.Services.ObjectManager; }
        }

        public static Messages.IMessageStorage MessageStorage
        {
            get { return StandIn.Services.MessageStorage; }
        }

        public static IEngine Engine
        {
            get { return StandIn.Services.Engine; }
        }

        public static TargetSettings.ITargetSettingsManager TargetSettingsMgr
        {
            get { return StandIn.Services.TargetSettingsManager; }
        }

        public static Online.IOnlineManager OnlineMgr
        {
            get { return StandIn.Services.OnlineManager; }
        }

        public static LanguageModel.ILanguageModelManager LanguageModelMgr
        {
            get { return StandIn.Services.LanguageModelManager; }
        }

        public static Options.IOptionStorage OptionStorage
        {
            get { return StandIn.Services.OptionStorage; }
        }
    }
}
