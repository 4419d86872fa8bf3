// Typed access to the settings and defaults of Settings.settings; keep the two in step.
namespace GardeNor.Frame.Plugin.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150")]
        public int BottomPanelSize
        {
            get { return (int)this["BottomPanelSize"]; }
            set { this["BottomPanelSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public int LeftPanelSize
        {
            get { return (int)this["LeftPanelSize"]; }
            set { this["LeftPanelSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public int RightPanelSize
        {
            get { return (int)this["RightPanelSize"]; }
            set { this["RightPanelSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("768")]
        public int MainHeight
        {
            get { return (int)this["MainHeight"]; }
            set { this["MainHeight"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024")]
        public int MainWidth
        {
            get { return (int)this["MainWidth"]; }
            set { this["MainWidth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindowMaximized
        {
            get { return (bool)this["MainWindowMaximized"]; }
            set { this["MainWindowMaximized"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreferredPath
        {
            get { return (string)this["PreferredPath"]; }
            set { this["PreferredPath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSelectedPath
        {
            get { return (string)this["LastSelectedPath"]; }
            set { this["LastSelectedPath"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".project")]
        public string FileExtSelection
        {
            get { return (string)this["FileExtSelection"]; }
            set { this["FileExtSelection"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ViewSelection
        {
            get { return (int)this["ViewSelection"]; }
            set { this["ViewSelection"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public int OnlinePollingIntervall
        {
            get { return (int)this["OnlinePollingIntervall"]; }
            set { this["OnlinePollingIntervall"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int RoutingGridCellSize
        {
            get { return (int)this["RoutingGridCellSize"]; }
            set { this["RoutingGridCellSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int TimeoutForRouting
        {
            get { return (int)this["TimeoutForRouting"]; }
            set { this["TimeoutForRouting"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StopGatewayOnExit
        {
            get { return (bool)this["StopGatewayOnExit"]; }
            set { this["StopGatewayOnExit"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int RoutingHitTestsPerCellStep
        {
            get { return (int)this["RoutingHitTestsPerCellStep"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Gateway")]
        public string GatewayService
        {
            get { return (string)this["GatewayService"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NewGUI")]
        public string NewGUIFolder
        {
            get { return (string)this["NewGUIFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("NewGUI")]
        public string FirmwareConfigurationFolder
        {
            get { return (string)this["FirmwareConfigurationFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FirmwareLoaders")]
        public string FirmwareLoadersFolder
        {
            get { return (string)this["FirmwareLoadersFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TVDA")]
        public string TVDAFolder
        {
            get { return (string)this["TVDAFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Help")]
        public string HelpFolder
        {
            get { return (string)this["HelpFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("QuickOverview")]
        public string HelpQuickOverviewFolder
        {
            get { return (string)this["HelpQuickOverviewFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Examples")]
        public string HelpExamplesFolder
        {
            get { return (string)this["HelpExamplesFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ELearning")]
        public string HelpELearningFolder
        {
            get { return (string)this["HelpELearningFolder"]; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TrainingManual")]
        public string HelpTrainingManual
        {
            get { return (string)this["HelpTrainingManual"]; }
        }
    }
}
